/*
 * Hosts the console window: a tree view on the left and, in the right panel, the control of the
 * active node. Tree view events go to the FenmeBexDesktopConsole given to the constructor, which
 * maps each TreeNode back to its Node. The selection and expand handlers parse TreeNode.Name as a
 * Guid, so each tree node's Name must hold its Node's Id. A selection change runs BeforeSelect,
 * which deactivates the old node, then AfterSelect, which activates the new one.
 */
using System;
using System.Windows.Forms;

namespace FenmeBex.DesktopConsole
{
    public partial class MainForm : Form
    {
        private TreeNode _oldSelectedNode;

        public MainForm(FenmeBexDesktopConsole console)
        {
            InitializeComponent();

            Console = console;

            // The Explorer theme is applied only when the OS major version is 6 or higher; older
            // versions keep the default tree look.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                ConsoleInterop.SetExplorerTheme(this.treeView);
            }

            // Starts empty; the icon indexes set through Node.IconIndex refer into this list.
            this.treeView.ImageList = new ImageList();
        }

        private FenmeBexDesktopConsole Console { get; set; }

        /// <summary>
        /// Puts back the selection saved by a right-click in treeView_MouseUp, then clears it so a
        /// second call does nothing.
        /// </summary>
        public void RestoreSelection()
        {
            if (_oldSelectedNode != null)
            {
                this.treeView.SelectedNode = _oldSelectedNode;
                _oldSelectedNode = null;
            }
        }

        /// <summary>
        /// Layout is suspended while the panel is emptied and refilled, so it is laid out once. A
        /// null control leaves Panel2 empty, and controls removed by Clear are not disposed.
        /// </summary>
        public void SetNodeControl(Control control)
        {
            splitContainer.Panel2.SuspendLayout();
            splitContainer.Panel2.Controls.Clear();

            if (control != null)
            {
                splitContainer.Panel2.Controls.Add(control);
                control.Dock = DockStyle.Fill;
                control.Visible = true;
            }

            splitContainer.Panel2.ResumeLayout(true);
        }

        /// <summary>
        /// The brief add and remove can give the control a window handle without leaving it on the
        /// form. Node.OnAddedToConsole calls this, and Node.Invoke and BeginInvoke skip their work
        /// while the control has no handle.
        /// </summary>
        public void CreateControlHandle(Control control)
        {
            this.Controls.Add(control);
            this.Controls.Remove(control);
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Console.OnFormClosing(e);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Console start-up runs on Load, after InitializeComponent has built the tree view.
            Console.OnStartup();
        }

        /// <summary>
        /// Runs after BeforeSelect has deactivated the old node; OnActivated by default shows the
        /// new node's control in the right panel.
        /// </summary>
        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            var node = Console.GetNode(new Guid(e.Node.Name));
            node.OnActivated();
        }

        private void treeView_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            var node = Console.GetNode(new Guid(e.Node.Name));
            node.OnCollapse();
        }

        private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            var node = Console.GetNode(new Guid(e.Node.Name));
            node.OnExpand();
        }

        private void treeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // On the first selection nothing is selected, so there is nothing to deactivate;
            // e.Cancel is never set, so a selection change is not stopped here.
            if (treeView.SelectedNode != null)
            {
                var node = Console.GetNode(new Guid(treeView.SelectedNode.Name));
                node.OnDeactivated();
            }
        }

        private void treeView_DragDrop(object sender, DragEventArgs e)
        {
            // DragEventArgs X and Y are screen coordinates, so they go through PointToClient
            // before hit testing; dropping on empty space passes a null node.
            var point = new System.Drawing.Point(e.X, e.Y);
            var treeNode = treeView.GetNodeAt(treeView.PointToClient(point));
            var node = treeNode == null ? null : Console.GetNode(treeNode);
            Console.OnTreeViewDragDrop(node, e);
        }

        private void treeView_DragEnter(object sender, DragEventArgs e)
        {
            var point = new System.Drawing.Point(e.X, e.Y);
            var treeNode = treeView.GetNodeAt(treeView.PointToClient(point));
            var node = treeNode == null ? null : Console.GetNode(treeNode);
            Console.OnTreeViewDragEnter(node, e);
        }

        private void treeView_DragLeave(object sender, EventArgs e)
        {
            Console.OnTreeViewDragLeave();
        }

        private void treeView_DragOver(object sender, DragEventArgs e)
        {
            var point = new System.Drawing.Point(e.X, e.Y);
            var treeNode = treeView.GetNodeAt(treeView.PointToClient(point));
            var node = treeNode == null ? null : Console.GetNode(treeNode);
            Console.OnTreeViewDragOver(node, e);
        }

        private void treeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Items that are not TreeNodes give a null node; the form's DoDragDrop is passed so
            // the console can start the drag itself.
            var node = !(e.Item is TreeNode) ? null : Console.GetNode(e.Item as TreeNode);
            Console.OnTreeItemDrag(node, e, DoDragDrop);
        }

        private void treeView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // MouseEventArgs coordinates are already client-relative, so unlike the drag
                // handlers no conversion is needed.
                var point = new System.Drawing.Point(e.X, e.Y);
                var treeNode = treeView.GetNodeAt(point);
                if (treeNode != null)
                {
                    // The old selection is saved before SelectedNode changes; that change raises
                    // the select events, so the clicked node is activated before its menu is
                    // requested.
                    _oldSelectedNode = treeView.SelectedNode;
                    treeView.SelectedNode = treeNode;

                    // The menu comes from Console.ActiveNode rather than from treeNode directly;
                    // with no menu the method returns and the saved selection stays pending for
                    // RestoreSelection.
                    var contextMenu = Console.ActiveNode.GetContextMenu();
                    if (contextMenu == null)
                        return;

                    contextMenu.Show(treeView, point);
                }
            }
        }

        private void treeView_DoubleClick(object sender, EventArgs e)
        {
            Console.OnTreeViewDoubleClick();
        }
    }
}
