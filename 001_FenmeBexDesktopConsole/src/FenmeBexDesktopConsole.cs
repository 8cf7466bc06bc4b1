using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FenmeBex.DesktopConsole
{
    /// <summary>
    /// The console: a main window with a ribbon above a tree of Nodes, each tree node named by its
    /// node's Id. Subclasses fill the ribbon and the tree and react to the On... handlers.
    /// </summary>
    public abstract class FenmeBexDesktopConsole
    {
        private readonly MainForm _form;
        private readonly Dictionary<Guid, TreeNode> _treeNodes = new Dictionary<Guid, TreeNode>();

        protected FenmeBexDesktopConsole()
        {
            _form = new MainForm(this);
            TreeView.TreeViewNodeSorter = new NodeComparer(this);
        }

        /// <summary>
        /// The main window, also the owner of the console's message boxes and dialogs.
        /// </summary>
        public MainForm Window
        {
            get { return _form; }
        }

        public string Title
        {
            get { return _form.Text; }
            set { _form.Text = value; }
        }

        protected Icon Icon
        {
            get { return _form.Icon; }
            set { _form.Icon = value; }
        }

        /// <summary>
        /// The tree's images; node IconIndex values refer into it.
        /// </summary>
        public ImageList ImageList
        {
            get { return TreeView.ImageList; }
        }

        public Ribbon Ribbon
        {
            get { return _form.ribbon; }
        }

        internal TreeView TreeView
        {
            get { return _form.treeView; }
        }

        /// <summary>
        /// The top-level nodes, in tree order.
        /// </summary>
        public IEnumerable<Node> Nodes
        {
            get { return TreeView.Nodes.Cast<TreeNode>().Select(t => GetNode(t)).ToList(); }
        }

        /// <summary>
        /// The node of the tree's selection, or null when nothing is selected.
        /// </summary>
        public Node ActiveNode
        {
            get { return GetNode(TreeView.SelectedNode); }
        }

        protected bool HasFocus
        {
            get { return Form.ActiveForm == _form; }
        }

        protected void AddNode(Node node)
        {
            AddNode(node, null);
        }

        /// <summary>
        /// Adds the node under parent, or at the top when parent is null. The tree keeps its
        /// sorted order, and the node is told it was added once it can reach its tree node.
        /// </summary>
        internal void AddNode(Node node, Node parent)
        {
            if (GetNode(node.Id) != null)
                throw new InvalidOperationException(Resources.StrErrorNodeAlreadyExist);

            var treeNode = new TreeNode(node.Title) { Name = node.Id.ToString(), Tag = node };
            _treeNodes.Add(node.Id, treeNode);
            node.Console = this;
            node.Parent = parent;

            if (parent == null)
                TreeView.Nodes.Add(treeNode);
            else
                GetTreeNode(parent).Nodes.Add(treeNode);

            node.OnAddedToConsole();
        }

        /// <summary>
        /// Takes the node and its whole subtree out of the console. The nodes keep their Parent,
        /// so a moved branch can be added back node by node. A selection inside the subtree moves
        /// to the parent first, so the removed node is deactivated and the parent activated.
        /// </summary>
        protected internal void RemoveNode(Node node)
        {
            var treeNode = GetTreeNode(node);
            if (treeNode == null)
                return;

            for (var selected = TreeView.SelectedNode; selected != null; selected = selected.Parent)
            {
                if (selected == treeNode)
                {
                    if (treeNode.Parent != null)
                        TreeView.SelectedNode = treeNode.Parent;
                    break;
                }
            }

            treeNode.Remove();
            Unregister(treeNode);
        }

        private void Unregister(TreeNode treeNode)
        {
            _treeNodes.Remove(new Guid(treeNode.Name));
            foreach (TreeNode child in treeNode.Nodes)
                Unregister(child);
        }

        public Node GetNode(Guid id)
        {
            TreeNode treeNode;
            return _treeNodes.TryGetValue(id, out treeNode) ? (Node)treeNode.Tag : null;
        }

        internal Node GetNode(TreeNode treeNode)
        {
            return treeNode == null ? null : GetNode(new Guid(treeNode.Name));
        }

        internal TreeNode GetTreeNode(Node node)
        {
            return GetTreeNode(node.Id);
        }

        internal TreeNode GetTreeNode(Guid id)
        {
            TreeNode treeNode;
            return _treeNodes.TryGetValue(id, out treeNode) ? treeNode : null;
        }

        internal IEnumerable<Node> GetChildNodes(Node node)
        {
            var treeNode = GetTreeNode(node);
            if (treeNode == null)
                return Enumerable.Empty<Node>();

            return treeNode.Nodes.Cast<TreeNode>().Select(t => GetNode(t)).ToList();
        }

        internal void SetNodeControl(Control control)
        {
            _form.SetNodeControl(control);
        }

        internal void CreateControlHandle(Control control)
        {
            _form.CreateControlHandle(control);
        }

        /// <summary>
        /// Calls nest; the tree is redrawn when the last EndUpdate is called.
        /// </summary>
        public void BeginUpdate()
        {
            TreeView.BeginUpdate();
        }

        public void EndUpdate()
        {
            TreeView.EndUpdate();
        }

        protected void Invoke(Action method)
        {
            _form.Invoke(method);
        }

        protected IAsyncResult BeginInvoke(Action method)
        {
            return _form.BeginInvoke(method);
        }

        protected void Close()
        {
            _form.Close();
        }

        public virtual ContextMenuStrip GetNodeContextMenu(Node node)
        {
            return null;
        }

        public virtual void OnStartup()
        {
        }

        public virtual void OnFormClosing(FormClosingEventArgs e)
        {
        }

        public virtual void OnTreeItemDrag(Node node, ItemDragEventArgs e, DoDragDropDelegate doDragDrop)
        {
        }

        public virtual void OnTreeViewDragDrop(Node node, DragEventArgs e)
        {
        }

        public virtual void OnTreeViewDragEnter(Node node, DragEventArgs e)
        {
        }

        public virtual void OnTreeViewDragLeave()
        {
        }

        public virtual void OnTreeViewDragOver(Node node, DragEventArgs e)
        {
        }

        public virtual void OnTreeViewDoubleClick()
        {
        }

        /// <summary>
        /// One menu item per panel item, in order. Each item carries its RibbonButton in Tag,
        /// takes the button's current Visible and Enabled state (disabled too when the panel is)
        /// and clicks the button when clicked.
        /// </summary>
        public static ContextMenuStrip CreateContextMenuFromRibbonPanel(RibbonPanel panel)
        {
            var menu = new ContextMenuStrip();

            foreach (var item in panel.Items)
            {
                var button = item as RibbonButton;
                if (button == null)
                {
                    menu.Items.Add(new ToolStripSeparator());
                    continue;
                }

                var menuItem = new ToolStripMenuItem(button.Text, button.SmallImage);
                menuItem.Tag = button;
                menuItem.Visible = button.Visible;
                menuItem.Enabled = button.Enabled && panel.Enabled;
                menuItem.Checked = button.Checked;
                menuItem.ToolTipText = button.ToolTip;
                menuItem.Click += (s, e) => button.PerformClick();
                menu.Items.Add(menuItem);
            }

            return menu;
        }
    }
}
