/*
 * Lists a site node's subsites in a details list and keeps the console tree in step with that
 * list. UpdateSubsites rebuilds every row from the given subsites and adds a child NodeSite for
 * each subsite whose display name has no child node yet, reusing the parent's credentials.
 * Double-clicking a row finds the child node by that same display name, then connects and selects
 * it.
 */
using System.Windows.Forms;
using FenmeBex.DesktopConsole;
using FenmeBex.WorkflowManagement;
using FenmeBex.WorkflowMigrator.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace FenmeBex.WorkflowMigrator
{
    public class NodeSubsitesControl : NodeSiteChildControl
    {
        public NodeSubsitesControl(NodeSubsites node)
            : base(node)
        {
            InitializeComponent();

            // Only Windows versions with a major number of 6 or higher get the Explorer visual
            // style; older systems keep the default list look.
            if (Environment.OSVersion.Version.Major >= 6)
                ConsoleInterop.SetExplorerTheme(listView);

            listView.Shaded = false;
            // This is the only image, so it sits at index 0, the index UpdateSubsites gives every
            // row.
            imageListIcons.Images.Add(Resources.ImgSite16);
        }

        /// <summary>
        /// The as cast yields null instead of throwing when the base node is some other type.
        /// </summary>
        protected NodeSubsites Node { get { return base.Node as NodeSubsites; } }

        public override void ShowControls(bool show)
        {
            base.ShowControls(show);
            listView.Visible = show;
        }

        public void UpdateHeader(string nodeTitle, FenmeBex.WorkflowMigrator.Common.ClaimsAuth.ClientContextEx ctx)
        {
            header.UpdateHeader(nodeTitle, ctx);
        }

        public void UpdateSubsites(IEnumerable<Subsite> items)
        {
            try
            {
                // BeginUpdate and ResumeLayout are undone in the finally block, so a failure while
                // filling still ends the batch update.
                Node.Console.BeginUpdate();
                listView.SuspendLayout();
                listView.Items.Clear();

                foreach (Subsite item in items)
                {
                    ListViewItem li = new ListViewItem(item.DisplayName);
                    // Sub-items follow the column order: URL, then the modified time converted to
                    // local time and formatted with the current culture.
                    li.SubItems.AddRange(new string[] { item.Url, item.TimeLastModified.ToLocalTime().ToString() });
                    li.Tag = item;
                    li.ImageIndex = 0;
                    listView.Items.Add(li);

                    // Child nodes are matched by display name, so repeated refreshes reuse
                    // existing nodes, and two subsites sharing a name map to one node.
                    NodeSite node = Node.GetFirstChild<NodeSite>(item.DisplayName);
                    if (node == null)
                    {
                        // Add subsite to the tree
                        node = new NodeSite(item.DisplayName, item.Url, Node.Parent.CurrentUsername, Node.Parent.CurrentPassword);
                        Node.AddChildNode(node);
                    }
                }

                ShowNoItems(listView.Items.Count == 0);
            }
            finally
            {
                listView.ResumeLayout(true);
                Node.Console.EndUpdate();
            }
        }

        public void OnSelectionChanged()
        {
            if (Node != null && Node.IsSelected)
            {
            }
        }

        private void listView_ItemDrag(object sender, ItemDragEventArgs e)
        {
        }

        private void listView_DoubleClick(object sender, EventArgs e)
        {
            if (listView.SelectedItems.Count != 1)
                return;
            // The row's Text is the display name, the same key UpdateSubsites used when it created
            // the child node.
            NodeSite node = Node.GetFirstChild<NodeSite>(listView.SelectedItems[0].Text);
            if (node != null)
            {
                node.Connect();
                node.Select();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;

        private PelriRia.ExchangeUtils.SnapInLib.ListViewFilter listView;
        private ColumnHeader columnSiteTitle;
        private ColumnHeader columnSiteUrl;
        private ColumnHeader columnModifiedDate;
        private ImageList imageListIcons;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ListViewGroup listViewGroup10 = new System.Windows.Forms.ListViewGroup("List", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroup11 = new System.Windows.Forms.ListViewGroup("Document Library", System.Windows.Forms.HorizontalAlignment.Left);
            this.listView = new PelriRia.ExchangeUtils.SnapInLib.ListViewFilter();
            this.columnSiteTitle = new System.Windows.Forms.ColumnHeader();
            this.columnSiteUrl = new System.Windows.Forms.ColumnHeader();
            this.columnModifiedDate = new System.Windows.Forms.ColumnHeader();
            this.imageListIcons = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // listView
            // 
            this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnSiteTitle,
            this.columnSiteUrl,
            this.columnModifiedDate});
            this.listView.FullRowSelect = true;
            listViewGroup10.Header = "List";
            listViewGroup10.Name = "groupList";
            listViewGroup11.Header = "Document Library";
            listViewGroup11.Name = "groupDocumentLibrary";
            this.listView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup10,
            listViewGroup11});
            this.listView.HideSelection = false;
            this.listView.Location = new System.Drawing.Point(0, 62);
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.ShadeColor = System.Drawing.Color.WhiteSmoke;
            this.listView.Size = new System.Drawing.Size(449, 288);
            this.listView.SmallImageList = this.imageListIcons;
            this.listView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listView.SortOrder = true;
            this.listView.SortType = PelriRia.ExchangeUtils.SnapInLib.LVFDataType.String;
            this.listView.TabIndex = 9;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listView_ItemDrag);
            this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
            // 
            // columnSiteTitle
            // 
            this.columnSiteTitle.Text = "Site Name";
            this.columnSiteTitle.Width = 150;
            // 
            // columnSiteUrl
            // 
            this.columnSiteUrl.Text = "Url";
            this.columnSiteUrl.Width = 200;
            // 
            // columnModifiedDate
            // 
            this.columnModifiedDate.Text = "Modified Date";
            this.columnModifiedDate.Width = 120;
            // 
            // imageListIcons
            // 
            this.imageListIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageListIcons.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListIcons.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // NodeSubsitesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.listView);
            this.Name = "NodeSubsitesControl";
            this.Controls.SetChildIndex(this.header, 0);
            this.Controls.SetChildIndex(this.listView, 0);
            this.ResumeLayout(false);
        }
    }
}
