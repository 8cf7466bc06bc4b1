/*
 * Shows a site node's workflows in a grouped, sortable list and keeps the console's workflow
 * ribbon buttons in step with the selection. UpdateWorkflowsList rebuilds the list, putting each
 * item in a group by workflow type and storing its WorkflowItem in Tag. SelectedWorkflows, drag
 * and drop and the selection filter all read that Tag back. Selecting an item deselects items of
 * other types and restarts a 200 ms timer. The timer's tick marshals OnSelectionChanged onto the
 * UI thread to set button states. A right click runs OnSelectionChanged at once, then shows a
 * context menu built from the workflow panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using FenmeBex.WorkflowManagement.Workflows;
using PelriRia.ExchangeUtils.SnapInLib;
using FenmeBex.WorkflowMigrator.Common.Utilities;


namespace FenmeBex.WorkflowMigrator
{
    public class NodeWorkflowsControl : NodeSiteChildControl
    {
        /// <summary>
        /// Reentry guard: setting item.Selected = false inside the selection handler raises
        /// ItemSelectionChanged again, and this flag makes those nested calls return early.
        /// </summary>
        private bool selectionChangedInProgress = false;

        private System.ComponentModel.IContainer components = null;
        private ListViewFilter listView;
        private ColumnHeader columnWorkflowTitle;
        private ColumnHeader columnType;
        private ColumnHeader columnModifiedBy;
        private ColumnHeader columnCreatedDate;
        private ColumnHeader columnModifiedDate;
        private ImageList workflowTypeImages;
        private Timer timerOnSelectionChanged;

        public NodeWorkflowsControl(NodeWorkflows node)
            : base(node)
        {
            InitializeComponent();
            // The Explorer theme is applied only when the OS major version is 6 or higher.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                DesktopConsole.ConsoleInterop.SetExplorerTheme(listView);
            }
            
            listView.Shaded = false;
            this.Node = node;
        }

        protected NodeWorkflows Node
        {
            get;
            private set;
        }

        public void UpdateWorkflowsList(IEnumerable<WorkflowItem> items)
        {
            // Layout is suspended while the list is cleared and refilled, and resumed once at the
            // end.
            listView.SuspendLayout();

            listView.Items.Clear();
            foreach (WorkflowItem w in items)
            {
                ListViewItem li = new ListViewItem(w.Title);

                // Each case's group name must match a group Name set in InitializeComponent, and
                // each ImageKey must match a key given to workflowTypeImages. Globally reusable
                // workflows reuse the "Reusable" image. Any other type hits continue and is never
                // added to the list.
                switch (w.WorkflowType)
                {
                    case WorkflowTemplateType.GloballyReusableWorkflow:
                        li.Group = listView.Groups["groupGloballyReusable"];
                        li.ImageKey = "Reusable";
                        break;

                    case WorkflowTemplateType.List:
                        li.Group = listView.Groups["groupListWorkflow"];
                        li.ImageKey = "List";
                        break;

                    case WorkflowTemplateType.ReusableWorkflow:
                        li.Group = listView.Groups["groupReusableWorkflow"];
                        li.ImageKey = "Reusable";
                        break;

                    case WorkflowTemplateType.Site:
                        li.Group = listView.Groups["groupSiteWorkflow"];
                        li.ImageKey = "Site";
                        break;

                    default:
                        continue;
                }

                // The sub-items follow the column order after Name: the group header fills the
                // Type column, then the modifier's display name, then the created and modified
                // times converted to local time.
                li.SubItems.AddRange(
                    new string[] {
                    li.Group.Header,
                    w.ModifiedBy.DisplayName,
                    w.TimeCreated.ToLocalTime().ToString(),                    
                    w.TimeLastModified.ToLocalTime().ToString()
                    });
                // The Tag is where SelectedWorkflows, drag and drop and the type filter recover
                // the WorkflowItem.
                li.Tag = w;
                listView.Items.Add(li);
            }
            // ShowNoItems receives true when nothing was added, including when every item had an
            // unhandled type.
            ShowNoItems(listView.Items.Count == 0);
            listView.ResumeLayout(true);
        }

        private void listView_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Button states are refreshed immediately, without waiting for the timer, so they
                // are current before the menu is built from the panel.
                OnSelectionChanged();
                ContextMenuStrip cm = DesktopConsole.FenmeBexDesktopConsole.CreateContextMenuFromRibbonPanel(Node.Console.PanelWorkflow);

                cm.Show(listView, e.Location);
            }
        }

        private void listView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // The drag payload is a WorkflowItemCollection of the selected items' Tags, offered
            // only as a copy.
            WorkflowItemCollection items = new WorkflowItemCollection();
            items.AddRange(
                listView.SelectedItems.Cast<ListViewItem>().Select(lvi => lvi.Tag as WorkflowItem)
                );
            DoDragDrop(items, DragDropEffects.Copy);
        }

        public IEnumerable<WorkflowItem> SelectedWorkflows
        {
            get
            {
                // The query is deferred, so each enumeration reads the selection as it is at that
                // moment.
                return
                    listView.SelectedItems.Cast<ListViewItem>().Select(lvi => lvi.Tag as WorkflowItem);
            }
        }

        private void listView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            if (this.selectionChangedInProgress)
                return;
            try
            {
                this.selectionChangedInProgress = true;
                // Filtering runs only when an item becomes selected. For example, selecting a Site
                // workflow while two List workflows are selected deselects both List workflows.
                if (e.IsSelected)
                {
                    WorkflowItem itemType = e.Item.Tag as WorkflowItem;
                    foreach (ListViewItem item in this.listView.SelectedItems)
                    {
                        if ((item.Tag as WorkflowItem).WorkflowType != itemType.WorkflowType)
                            item.Selected = false;
                    }
                }
            }
            finally
            {
                this.selectionChangedInProgress = false;
            }
            // Stop then Start restarts the interval, so a burst of selection events less than 200
            // ms apart produces one OnSelectionChanged call, after the last event.
            timerOnSelectionChanged.Stop();
            timerOnSelectionChanged.Start();
        }
        public void OnSelectionChanged()
        {
            // Nothing is changed unless this node is the one selected in the console.
            if (!this.Node.IsSelected)
                return;

            Node.Console.PanelWorkflow.Enabled = Node.IsConnected && !Node.IsRefreshInProgress;

            // Each button is compared before it is assigned, so a property is set only when its
            // value changes. Download and Information need exactly one selected item, while
            // Migrate and Delete need one or more. Open in designer also needs the designer to be
            // installed, and its tooltip is empty only when the designer is installed.
            if (Node.Console.ButtonWorkflowDownload.Enabled != (listView.SelectedItems.Count == 1))
            {
                Node.Console.ButtonWorkflowDownload.Enabled = listView.SelectedItems.Count == 1;
            }
            if (Node.Console.ButtonWorkflowMigrate.Enabled != listView.SelectedItems.Count > 0)
            {
                Node.Console.ButtonWorkflowMigrate.Enabled = listView.SelectedItems.Count > 0;
            }
            if (Node.Console.ButtonWorkflowInformation.Enabled != (listView.SelectedItems.Count == 1))
            {
                Node.Console.ButtonWorkflowInformation.Enabled = listView.SelectedItems.Count == 1;
            } 
            if (Node.Console.ButtonWorkflowOpenInDesigner.Enabled != ((listView.SelectedItems.Count == 1) && Node.Console.IsDesignerInstalled))
            {
                Node.Console.ButtonWorkflowOpenInDesigner.Enabled = (listView.SelectedItems.Count == 1) && Node.Console.IsDesignerInstalled;
            }
            if (Node.Console.ButtonWorkflowOpenInDesigner.ToolTip != (Node.Console.IsDesignerInstalled ? "" : Properties.Resources.StrSfenmeBexDesignerNotAvailable))
            {
                Node.Console.ButtonWorkflowOpenInDesigner.ToolTip = (Node.Console.IsDesignerInstalled ? "" : Properties.Resources.StrSfenmeBexDesignerNotAvailable);
            }
            if (Node.Console.ButtonWorkflowDelete.Enabled != listView.SelectedItems.Count > 0)
            {
                Node.Console.ButtonWorkflowDelete.Enabled = listView.SelectedItems.Count > 0;
            } 
        }
        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
             
        }

        private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Clicking either date column makes ListViewFilter compare as dates, and clicking any
            // other column makes it compare as strings.
            if (e.Column == this.columnCreatedDate.Index || e.Column == this.columnModifiedDate.Index)
                listView.SortType = LVFDataType.Date;
            else
                listView.SortType = LVFDataType.String;
        }

        /// <summary>
        /// Disabling also disables the shared workflow panel and the list itself.
        /// </summary>
        protected override void EnableControls(bool enable)
        {
            base.EnableControls(enable);
            Node.Console.PanelWorkflow.Enabled = enable;
            listView.Enabled = enable;
        }        

        public void UpdateHeader(string nodeTitle, Common.ClaimsAuth.ClientContextEx ctx)
        {
            header.UpdateHeader(nodeTitle, ctx);
        }

        public override void ShowControls(bool show)
        {
            base.ShowControls(show);
            listView.Visible = show;
        }

        private void timerOnSelectionChanged_Tick(object sender, EventArgs e)
        {
            // BeginInvoke needs a live window handle, so the tick is skipped once the control is
            // disposed or before its handle exists.
            if (IsDisposed || !IsHandleCreated)
                return;

            BeginInvoke(new MethodInvoker(() => {
                // Stopping the timer inside the invoked delegate makes each restart produce a
                // single call.
                timerOnSelectionChanged.Stop();
                this.OnSelectionChanged();
            }
            ));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The group Names set here are the keys UpdateWorkflowsList looks up, and the image keys
        /// List, Reusable and Site are the ones it assigns. ListView column indices 0 to 4 follow
        /// the order in which the columns are added.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ListViewGroup groupListWorkflow = new ListViewGroup("List Workflow", HorizontalAlignment.Left);
            ListViewGroup groupReusableWorkflow = new ListViewGroup("Reusable Workflow", HorizontalAlignment.Left);
            ListViewGroup groupSiteWorkflow = new ListViewGroup("Site Workflow", HorizontalAlignment.Left);
            ListViewGroup groupGloballyReusable = new ListViewGroup("Globally Reusable Workflow", HorizontalAlignment.Left);
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NodeWorkflowsControl));
            this.listView = new ListViewFilter();
            this.columnWorkflowTitle = new ColumnHeader();
            this.columnType = new ColumnHeader();
            this.columnModifiedBy = new ColumnHeader();
            this.columnCreatedDate = new ColumnHeader();
            this.columnModifiedDate = new ColumnHeader();
            this.workflowTypeImages = new ImageList(this.components);
            this.timerOnSelectionChanged = new Timer(this.components);
            this.SuspendLayout();
            // 
            // listView
            // 
            this.listView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listView.Columns.AddRange(new ColumnHeader[] {
                this.columnWorkflowTitle,
                this.columnType,
                this.columnModifiedBy,
                this.columnCreatedDate,
                this.columnModifiedDate});
            this.listView.FullRowSelect = true;
            groupListWorkflow.Header = "List Workflow";
            groupListWorkflow.Name = "groupListWorkflow";
            groupReusableWorkflow.Header = "Reusable Workflow";
            groupReusableWorkflow.Name = "groupReusableWorkflow";
            groupSiteWorkflow.Header = "Site Workflow";
            groupSiteWorkflow.Name = "groupSiteWorkflow";
            groupGloballyReusable.Header = "Globally Reusable Workflow";
            groupGloballyReusable.Name = "groupGloballyReusable";
            this.listView.Groups.AddRange(new ListViewGroup[] {
                groupListWorkflow,
                groupReusableWorkflow,
                groupSiteWorkflow,
                groupGloballyReusable});
            this.listView.HideSelection = false;
            this.listView.Location = new Point(0, 62);
            this.listView.Name = "listView";
            this.listView.ShadeColor = Color.WhiteSmoke;
            this.listView.Size = new Size(449, 288);
            this.listView.SmallImageList = this.workflowTypeImages;
            this.listView.Sorting = SortOrder.Ascending;
            this.listView.SortOrder = true;
            this.listView.SortType = LVFDataType.String;
            this.listView.TabIndex = 6;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = View.Details;
            this.listView.ColumnClick += new ColumnClickEventHandler(this.listView_ColumnClick);
            this.listView.ItemDrag += new ItemDragEventHandler(this.listView_ItemDrag);
            this.listView.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.listView_ItemSelectionChanged);
            this.listView.MouseClick += new MouseEventHandler(this.listView_MouseClick);
            // 
            // columnWorkflowTitle
            // 
            this.columnWorkflowTitle.Text = "Name";
            this.columnWorkflowTitle.Width = 200;
            // 
            // columnType
            // 
            this.columnType.Text = "Type";
            this.columnType.Width = 120;
            // 
            // columnModifiedBy
            // 
            this.columnModifiedBy.Text = "Modified By";
            this.columnModifiedBy.Width = 120;
            // 
            // columnCreatedDate
            // 
            this.columnCreatedDate.Text = "Created Date";
            this.columnCreatedDate.Width = 120;
            // 
            // columnModifiedDate
            // 
            this.columnModifiedDate.Text = "Modified Date";
            this.columnModifiedDate.Width = 120;
            // 
            // workflowTypeImages
            // 
            this.workflowTypeImages.ImageStream = (ImageListStreamer)resources.GetObject("workflowTypeImages.ImageStream");
            this.workflowTypeImages.TransparentColor = Color.Transparent;
            this.workflowTypeImages.Images.SetKeyName(0, "List");
            this.workflowTypeImages.Images.SetKeyName(1, "Reusable");
            this.workflowTypeImages.Images.SetKeyName(2, "Site");
            // 
            // timerOnSelectionChanged
            // 
            this.timerOnSelectionChanged.Interval = 200;
            this.timerOnSelectionChanged.Tick += new EventHandler(this.timerOnSelectionChanged_Tick);
            // 
            // NodeWorkflowsControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.listView);
            this.Name = "NodeWorkflowsControl";
            this.Controls.SetChildIndex(this.header, 0);
            this.Controls.SetChildIndex(this.listView, 0);
            this.ResumeLayout(false);
        }
    }
}
