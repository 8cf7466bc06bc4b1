/*
 * Shows a web's content types in a grouped, sortable list and keeps the content-type ribbon
 * buttons in step with the selection. UpdateContentTypes fills the rows, and each row's Tag holds
 * its ContentTypeItem, which SelectedContentTypes, dragging and the button logic read back. A
 * selection change restarts a 200 ms timer, and only its tick calls OnSelectionChanged, so a burst
 * of changes refreshes the buttons once. A right-click refreshes them at once, before the panel's
 * context menu is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenmeBex.DesktopConsole;
using FenmeBex.WorkflowManagement.ContentTypes;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;

namespace FenmeBex.WorkflowMigrator
{
	public class NodeContentTypesControl : NodeSiteChildControl
	{
		private bool selectionChangedInProgress = false;

		/// <summary>
		/// Yields null when the base node is not a NodeContentTypes, which is why
		/// OnSelectionChanged checks for null.
		/// </summary>
		protected NodeContentTypes Node { get { return base.Node as NodeContentTypes; } }

		public NodeContentTypesControl(NodeContentTypes node)
			: base(node)
		{
			InitializeComponent();
			// The Explorer theme is applied only when the OS major version is 6 or higher.
			if (Environment.OSVersion.Version.Major >= 6)
				ConsoleInterop.SetExplorerTheme(this.listView);
			listView.Shaded = false;
			this.listViewImageList.Images.Add(Properties.Resources.ImgContentType16);
		}

		protected override void EnableControls(bool enable)
		{
			base.EnableControls(enable);
			Node.Console.PanelContentType.Enabled = enable;
			this.listView.Enabled = enable;
		}

		public override void ShowControls(bool show)
		{
			base.ShowControls(show);
			this.listView.Visible = show;
		}

		public void UpdateHeader(string nodeTitle, ClientContextEx ctx)
		{
			header.UpdateHeader(nodeTitle, ctx);
		}

		public IEnumerable<ContentTypeItem> SelectedContentTypes
		{
			get
			{
				// Lazy iterator over the current selection; a row whose Tag is not a
				// ContentTypeItem yields null.
				foreach (ListViewItem lvi in this.listView.SelectedItems)
					yield return lvi.Tag as ContentTypeItem;
				yield break;
			}
		}

		public void UpdateContentTypes(IEnumerable<ContentTypeItem> items)
		{
			this.listView.SuspendLayout();
			this.listView.Items.Clear();
			foreach (ContentTypeItem item in items)
			{
				ListViewItem lvi = new ListViewItem(new string[] {
					item.Title,
					item.Group,
					item.Parent != null ? item.Parent.Title : Properties.Resources.StrNA,
					item.Scope,
					item.Description 
					}, 0);
				// Rows are grouped by their Group text, so items with equal group strings share
				// one ListViewGroup.
				lvi.Group = EnsureGroup(item.Group);
				lvi.Tag = item;
				this.listView.Items.Add(lvi);
			}
			// The count is read after the refill, so an empty input switches the control to its
			// no-items state.
			ShowNoItems(listView.Items.Count == 0);
			this.listView.ResumeLayout(true);
		}

		private ListViewGroup EnsureGroup(string groupName)
		{
			// Groups are matched on Name. When no match exists, a group is added whose name and
			// header both equal groupName.
			ListViewGroup group = this.listView.Groups.Cast<ListViewGroup>().Where(g => g.Name == groupName).FirstOrDefault();
			if (group == null)
				group = this.listView.Groups.Add(groupName, groupName);
			return group;
		}

		private void listView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (selectionChangedInProgress)
				return;
			try
			{
				selectionChangedInProgress = true;
			}
			finally
			{
				selectionChangedInProgress = false;
			}

			// Restarting the timer debounces selection changes: OnSelectionChanged runs once, 200
			// ms after the last change in a burst.
			timerOnSelectionChanged.Stop();
			timerOnSelectionChanged.Start();
		}

		private void timerOnSelectionChanged_Tick(object sender, EventArgs e)
		{
			if (IsDisposed && !IsHandleCreated)
				return;
			// The timer is stopped inside the posted call, so one burst of changes gives a single
			// refresh.
			BeginInvoke(new MethodInvoker(() =>
			{
				this.timerOnSelectionChanged.Stop();
				OnSelectionChanged();
			}));
		}

		public void OnSelectionChanged()
		{
			if (this.Node == null || !Node.IsSelected)
				return;

			// Each button is assigned only when its state would change. Example: one row selected
			// with the designer installed enables all five buttons, while two rows enable only
			// Migrate and Delete.
			if (Node.Console.ButtonContentTypeOpenInDesigner.Enabled != (listView.SelectedItems.Count == 1 && Node.Console.IsDesignerInstalled))
				Node.Console.ButtonContentTypeOpenInDesigner.Enabled = listView.SelectedItems.Count == 1 && Node.Console.IsDesignerInstalled;
			if (Node.Console.ButtonContentTypeOpenInDesigner.ToolTip != (Node.Console.IsDesignerInstalled ? "" : Properties.Resources.StrSfenmeBexDesignerNotAvailable))
				Node.Console.ButtonContentTypeOpenInDesigner.ToolTip = Node.Console.IsDesignerInstalled ? "" : Properties.Resources.StrSfenmeBexDesignerNotAvailable;

			if (Node.Console.ButtonContentTypeMigrate.Enabled != listView.SelectedItems.Count > 0)
				Node.Console.ButtonContentTypeMigrate.Enabled = listView.SelectedItems.Count > 0;
			if (Node.Console.ButtonContentTypeInformation.Enabled != (listView.SelectedItems.Count == 1))
				Node.Console.ButtonContentTypeInformation.Enabled = listView.SelectedItems.Count == 1;
			if (Node.Console.ButtonContentTypeDelete.Enabled != listView.SelectedItems.Count > 0)
				Node.Console.ButtonContentTypeDelete.Enabled = listView.SelectedItems.Count > 0;
			if (Node.Console.ButtonContentTypeDownload.Enabled != (listView.SelectedItems.Count == 1))
				Node.Console.ButtonContentTypeDownload.Enabled = listView.SelectedItems.Count == 1;
		}

		private void listView_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				// Button states are refreshed before the menu is built from the panel, so its
				// entries match the current selection.
				OnSelectionChanged();
				ContextMenuStrip contextMenu = FenmeBexDesktopConsole.CreateContextMenuFromRibbonPanel(Node.Console.PanelContentType);
				contextMenu.Show(listView, e.Location);
			}
		}

		private void listView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// Every selected row's item is packed into a ContentTypeItemCollection and offered as
			// a copy-only drag.
			IEnumerable<ContentTypeItem> selectedTypes = from ListViewItem lvi in listView.SelectedItems select lvi.Tag as ContentTypeItem;
			ContentTypeItemCollection items = new ContentTypeItemCollection();
			items.AddRange(selectedTypes);
			DoDragDrop(items, DragDropEffects.Copy);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.ListViewGroup listViewGroup1 = new System.Windows.Forms.ListViewGroup("List", System.Windows.Forms.HorizontalAlignment.Left);
			System.Windows.Forms.ListViewGroup listViewGroup2 = new System.Windows.Forms.ListViewGroup("Document Library", System.Windows.Forms.HorizontalAlignment.Left);
			this.listView = new PelriRia.ExchangeUtils.SnapInLib.ListViewFilter();
			this.columnListTitle = new System.Windows.Forms.ColumnHeader();
			this.columnGroup = new System.Windows.Forms.ColumnHeader();
			this.columnParent = new System.Windows.Forms.ColumnHeader();
			this.columnSource = new System.Windows.Forms.ColumnHeader();
			this.columnDescription = new System.Windows.Forms.ColumnHeader();
			this.listViewImageList = new System.Windows.Forms.ImageList(this.components);
			this.timerOnSelectionChanged = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// listView
			// 
			this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnListTitle,
            this.columnGroup,
            this.columnParent,
            this.columnSource,
            this.columnDescription});
			this.listView.FullRowSelect = true;
			listViewGroup1.Header = "List";
			listViewGroup1.Name = "groupList";
			listViewGroup2.Header = "Document Library";
			listViewGroup2.Name = "groupDocumentLibrary";
			this.listView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup1,
            listViewGroup2});
			this.listView.HideSelection = false;
			this.listView.Location = new System.Drawing.Point(0, 62);
			this.listView.Name = "listView";
			this.listView.ShadeColor = System.Drawing.Color.WhiteSmoke;
			this.listView.Size = new System.Drawing.Size(449, 288);
			this.listView.SmallImageList = this.listViewImageList;
			this.listView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listView.SortOrder = true;
			this.listView.SortType = PelriRia.ExchangeUtils.SnapInLib.LVFDataType.String;
			this.listView.TabIndex = 9;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listView_ItemDrag);
			this.listView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listView_ItemSelectionChanged);
			this.listView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listView_MouseClick);
			// 
			// columnListTitle
			// 
			this.columnListTitle.Text = "Name";
			this.columnListTitle.Width = 200;
			// 
			// columnGroup
			// 
			this.columnGroup.Text = "Group";
			this.columnGroup.Width = 120;
			// 
			// columnParent
			// 
			this.columnParent.Text = "Parent";
			this.columnParent.Width = 120;
			// 
			// columnSource
			// 
			this.columnSource.Text = "Source";
			this.columnSource.Width = 120;
			// 
			// columnDescription
			// 
			this.columnDescription.Text = "Description";
			this.columnDescription.Width = 200;
			// 
			// listViewImageList
			// 
			this.listViewImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.listViewImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.listViewImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// timerOnSelectionChanged
			// 
			this.timerOnSelectionChanged.Interval = 200;
			this.timerOnSelectionChanged.Tick += new System.EventHandler(this.timerOnSelectionChanged_Tick);
			// 
			// NodeContentTypesControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.listView);
			this.Name = "NodeContentTypesControl";
			this.Controls.SetChildIndex(this.header, 0);
			this.Controls.SetChildIndex(this.listView, 0);
			this.ResumeLayout(false);

		}

		#endregion

		private PelriRia.ExchangeUtils.SnapInLib.ListViewFilter listView;
		private ColumnHeader columnListTitle;
		private Timer timerOnSelectionChanged;
		private ColumnHeader columnGroup;
		private ColumnHeader columnParent;
		private ColumnHeader columnSource;
		private ColumnHeader columnDescription;
		private ImageList listViewImageList;
		private System.ComponentModel.IContainer components;
	}
}
