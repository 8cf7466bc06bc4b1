using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FenmeBex.DesktopConsole;
using FenmeBex.WorkflowMigrator.Properties;
using FenmeBex.WorkflowManagement.Lists;
using PelriRia.ExchangeUtils.SnapInLib;

namespace FenmeBex.WorkflowMigrator
{
	/// <summary>
	/// Represents a control that displays lists.
	/// </summary>
	public class NodeListsControl : NodeSiteChildControl
	{
		#region Fields (3) 

		private bool selectionChangedInProgress = false;
		private System.ComponentModel.IContainer components;
		private ListViewFilter listView;
		private ColumnHeader columnListTitle;
		private ColumnHeader columnType;
		private ColumnHeader columnModifiedDate;
		private ColumnHeader columnItemsCount;
		private ColumnHeader columnDescription;
		private ImageList imageListType;
		private Timer timerOnSelectionChanged;

		#endregion

		#region Properties (2) 

		/// <summary>
		/// Gets a collection of selected lists in the listview.
		/// </summary>
		public IEnumerable<ListItem> SelectedLists
		{
			// Lazy query: each enumeration reads the list view again, so it must run on the UI
			// thread.
			get { return from ListViewItem lvi in listView.SelectedItems select lvi.Tag as ListItem; }
		}

		/// <summary>
		/// Gets the control's <see cref="NodeLists" /> object. This property is read-only.
		/// </summary>
		protected new NodeLists Node
		{
			get { return base.Node as NodeLists; }
		}

		#endregion

		#region Constructors (1) 

		/// <summary>
		/// Initializes a new instance of <see cref="NodeListsControl" /> class.
		/// </summary>
		/// <param name="node"><see cref="NodeLists" /> parent the control associate with. Must not be null.</param>
		public NodeListsControl(NodeLists node)
			: base(node)
		{
			InitializeComponent();
			// Set Vista theme for the list view in Vista, but not in XP.
			if (Environment.OSVersion.Version.Major >= 6)
				ConsoleInterop.SetExplorerTheme(listView);
			listView.Shaded = false;
			imageListType.Images.Add("List", Resources.ImgList16);
			imageListType.Images.Add("DocumentLibrary", Resources.ImgDocumentLibrary16);
		}

		#endregion

		#region Methods (13) 

		// Public Methods (5) 

		/// <summary>
		/// Call this method when console selection changed.
		/// </summary>
		public void OnSelectionChanged()
		{
			if (Node == null || !Node.IsSelected)
				return;
			// Each ribbon property is written only when its value differs, which avoids extra
			// ribbon updates while the selection changes often.
			if (Node.Console.ButtonListOpenInDesigner.Enabled != (listView.SelectedItems.Count == 1 && Node.Console.IsDesignerInstalled))
				Node.Console.ButtonListOpenInDesigner.Enabled = listView.SelectedItems.Count == 1 && Node.Console.IsDesignerInstalled;
			// The tooltip explains why the designer button is off when the designer is not
			// installed, and is empty otherwise.
			if (Node.Console.ButtonListOpenInDesigner.ToolTip != (Node.Console.IsDesignerInstalled ? string.Empty : Resources.StrSfenmeBexDesignerNotAvailable))
				Node.Console.ButtonListOpenInDesigner.ToolTip = Node.Console.IsDesignerInstalled ? string.Empty : Resources.StrSfenmeBexDesignerNotAvailable;

			if (Node.Console.ButtonListMigrate.Enabled != listView.SelectedItems.Count > 0)
				Node.Console.ButtonListMigrate.Enabled = listView.SelectedItems.Count > 0;
			if (Node.Console.ButtonListInformation.Enabled != (listView.SelectedItems.Count == 1))
				Node.Console.ButtonListInformation.Enabled = listView.SelectedItems.Count == 1;
			if (Node.Console.ButtonListDelete.Enabled != listView.SelectedItems.Count > 0)
				Node.Console.ButtonListDelete.Enabled = listView.SelectedItems.Count > 0;
			if (Node.Console.ButtonListDownload.Enabled != (listView.SelectedItems.Count == 1))
				Node.Console.ButtonListDownload.Enabled = listView.SelectedItems.Count == 1;
		}

		/// <summary>
		/// Event generated when control is shown or hidden.
		/// </summary>
		/// <param name="show">True if control is to be shown.</param>
		public override void ShowControls(bool show)
		{
			base.ShowControls(show);
			listView.Visible = show;
		}

		/// <summary>
		/// Updates control's header with site's title and context data.
		/// </summary>
		/// <param name="nodeTitle"></param>
		/// <param name="ctx">Client context with credentials to display. Can be null which means there is not connection to SfenmeBex.</param>
		public void UpdateHeader(string nodeTitle, Common.ClaimsAuth.ClientContextEx ctx)
		{
			header.UpdateHeader(nodeTitle, ctx);
		}

		/// <summary>
		/// Updates the listview to represent specified items.
		/// </summary>
		/// <param name="items">Collection of list items. Can be empty collection not null.</param>
		public void UpdateLists(IEnumerable<ListItem> items)
		{
			listView.SuspendLayout();
			listView.Items.Clear();
			foreach (var item in items)
			{
				var lvi = new ListViewItem(item.Title);
				switch (item.Type)
				{
					case ListItemType.DocumentLibrary:
						lvi.Group = listView.Groups["groupDocumentLibrary"];
						lvi.ImageKey = "DocumentLibrary";
						break;
					case ListItemType.GenericList:
						lvi.Group = listView.Groups["groupList"];
						lvi.ImageKey = "List";
						break;
					// Only document libraries and generic lists are shown; items of other types
					// are skipped without a row.
					default:
						continue;
				}
				// Subitem order must match the column order set in InitializeComponent: Type,
				// Items, Modified Date, Description.
				lvi.SubItems.AddRange(new string[] 
				{ 
					lvi.Group.Header,
					item.ItemCount.ToString(), 
					item.TimeLastModified.ToLocalTime().ToString(),
					item.Description != null ? item.Description : string.Empty
				});
				lvi.Tag = item;
				listView.Items.Add(lvi);
			}
			// The empty-state view is based on the rows actually added, so a source holding only
			// skipped types also counts as empty.
			ShowNoItems(listView.Items.Count == 0);
			listView.ResumeLayout(true);
		}

		// Protected Methods (1) 

		/// <summary>
		/// Called when the control's controls must be enabled or disabled.
		/// </summary>
		/// <param name="enable"></param>
		/// <remarks>
		/// 1. Enable/disable child controls here
		/// 2. Call the base method to set Enabled and Visible properties.
		/// </remarks>
		protected override void EnableControls(bool enable)
		{
			base.EnableControls(enable);
			Node.Console.PanelList.Enabled = enable;
			listView.Enabled = enable;
		}

		// Event Handlers (4) 

		private void listView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			var lvi = from ListViewItem item in listView.SelectedItems select item.Tag as ListItem;
			var lics = new ListItemCollection();
			lics.AddRange(lvi);
			DoDragDrop(lics, DragDropEffects.Copy);
		}

		private void listView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			// Console.ActiveNode is not used since it is iffy: if Console haven't happened to notify us about a selection change it points to a wrong node.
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

			// Restarting the 250 ms timer debounces selection changes, so a range selection
			// updates the ribbon once after it settles.
			timerOnSelectionChanged.Stop();
			timerOnSelectionChanged.Start();
		}

		private void listView_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				// The ribbon states are brought up to date first, because the context menu is
				// built from the ribbon panel's current buttons.
				OnSelectionChanged();
				var cms = FenmeBexDesktopConsole.CreateContextMenuFromRibbonPanel(Node.Console.PanelList);
				cms.Show(listView, e.Location);
			}
		}

		private void timerOnSelectionChanged_Tick(object sender, EventArgs e)
		{
			// The tick returns early only when the control is both disposed and has no handle.
			if (IsDisposed && !IsHandleCreated)
				return;

			this.BeginInvoke((MethodInvoker)(() =>
			{
				// Stopping makes the timer one-shot: each burst of selection changes produces a
				// single OnSelectionChanged.
				timerOnSelectionChanged.Stop();
				OnSelectionChanged();
			}));
		}

		#endregion

		#region IDisposable Members

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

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
            this.columnType = new System.Windows.Forms.ColumnHeader();
            this.columnItemsCount = new System.Windows.Forms.ColumnHeader();
            this.columnModifiedDate = new System.Windows.Forms.ColumnHeader();
            this.columnDescription = new System.Windows.Forms.ColumnHeader();
            this.imageListType = new System.Windows.Forms.ImageList(this.components);
            this.timerOnSelectionChanged = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // listView
            // 
            this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnListTitle,
            this.columnType,
            this.columnItemsCount,
            this.columnModifiedDate,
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
            this.listView.SmallImageList = this.imageListType;
            this.listView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listView.SortOrder = true;
            this.listView.SortType = PelriRia.ExchangeUtils.SnapInLib.LVFDataType.String;
            this.listView.TabIndex = 8;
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
            // columnType
            // 
            this.columnType.Text = "Type";
            this.columnType.Width = 100;
            // 
            // columnItemsCount
            // 
            this.columnItemsCount.Text = "Items";
            // 
            // columnModifiedDate
            // 
            this.columnModifiedDate.Text = "Modified Date";
            this.columnModifiedDate.Width = 120;
            // 
            // columnDescription
            // 
            this.columnDescription.Text = "Description";
            this.columnDescription.Width = 250;
            // 
            // imageListType
            // 
            this.imageListType.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageListType.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListType.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // timerOnSelectionChanged
            // 
            this.timerOnSelectionChanged.Interval = 250;
            this.timerOnSelectionChanged.Tick += new System.EventHandler(this.timerOnSelectionChanged_Tick);
            // 
            // NodeListsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.listView);
            this.Name = "NodeListsControl";
            this.Controls.SetChildIndex(this.header, 0);
            this.Controls.SetChildIndex(this.listView, 0);
            this.ResumeLayout(false);

		}

		#endregion 
	}
}
