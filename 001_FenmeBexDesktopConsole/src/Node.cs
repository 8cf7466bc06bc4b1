/*
 * Base class for items in the console tree. Each node has a new Guid Id, a title, an icon index
 * and an optional Control. While Console is null, the title and icon live only in fields. Once
 * Console is set, most members read or change the matching TreeNode through Console.GetTreeNode,
 * and members that need the console call ThrowIfConsoleIsNull first. MainForm's tree events call
 * the virtual OnActivated, OnDeactivated, OnExpand and OnCollapse hooks. Invoke and BeginInvoke
 * run work on the thread that owns Control, and CompareTo orders nodes by title.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace FenmeBex.DesktopConsole
{
    [DebuggerDisplay("Title = {Title}")]
    public abstract class Node : IComparable<Node>
    {
        private static readonly Color HighlightColor = SystemColors.Highlight;
        private int _iconIndex;
        private bool _isHightlighted;
        private string _title;

        public Node(string title)
        {
            Id = Guid.NewGuid();
            Title = title;
        }

        public FenmeBexDesktopConsole Console { get; internal set; }

        public Control Control { get; protected set; }

        /// <summary>
        /// Before attachment the value is kept in _iconIndex. Afterwards the getter returns the
        /// tree node's ImageIndex, and the setter writes the same index to all three image indexes,
        /// so the icon does not change when the node is selected.
        /// </summary>
        public int IconIndex
        {
            get
            {
                if (Console != null)
                    return Console.GetTreeNode(this).ImageIndex;
                else
                    return _iconIndex;

            }
            set
            {
                if (Console == null)
                    _iconIndex = value;
                else
                {
                    Console.GetTreeNode(this).ImageIndex = value;
                    Console.GetTreeNode(this).SelectedImageIndex = value;
                    Console.GetTreeNode(this).StateImageIndex = value;
                }
            }
        }


        public Guid Id { get; private set; }

        public bool IsExpanded
        {
            get
            {
                ThrowIfConsoleIsNull();
                var node = Console.GetTreeNode(this);
                if (node == null)
                    return false;

                // A node with no children reports false even if its tree node is marked expanded.
                return this.Nodes.Count() > 0 && Console.GetTreeNode(this).IsExpanded;
            }
        }

        /// <summary>
        /// The getter only returns the field; the setter needs the console and switches the tree
        /// node's back color between the system Highlight and Window colors.
        /// </summary>
        public bool IsHightlighted
        {
            get
            {
                return _isHightlighted;
            }
            set
            {
                ThrowIfConsoleIsNull();

                var node = Console.GetTreeNode(Id);
                _isHightlighted = value;
                node.BackColor = value ? HighlightColor : SystemColors.Window;
            }
        }

        public bool IsSelected
        {
            get
            {
                ThrowIfConsoleIsNull();
                var node = Console.GetTreeNode(this);
                if (node == null)
                    return false;

                return node.IsSelected;
            }
        }

        public IEnumerable<Node> Nodes
        {
            get
            {
                ThrowIfConsoleIsNull();
                return Console.GetChildNodes(this);
            }
        }

        public Node Parent { get; internal set; }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                // Before attachment, or while the console has no tree node for it, only the field
                // changes.
                if (Console != null && Console.GetTreeNode(this) != null)
                    Console.GetTreeNode(this).Text = _title;
            }
        }

        /// <summary>
        /// Requires this node to be attached. A node whose Id the console already knows is rejected
        /// with InvalidOperationException, so the same node cannot be added twice.
        /// </summary>
        public void AddChildNode(Node node)
        {
            ThrowIfConsoleIsNull();

            if (Console.GetNode(node.Id) != null)
                throw new InvalidOperationException("Node has been already added to the console.");

            Console.AddNode(node, this);
        }

        public void Expand()
        {
            ThrowIfConsoleIsNull();
            var node = Console.GetTreeNode(this);
            if (node != null)
                Console.GetTreeNode(this).Expand();
        }

        public void ExpandAll()
        {
            ThrowIfConsoleIsNull();
            var node = Console.GetTreeNode(this);
            if (node != null)
                Console.GetTreeNode(this).ExpandAll();
        }

        public virtual ContextMenuStrip GetContextMenu()
        {
            return Console.GetNodeContextMenu(this);
        }

        /// <summary>
        /// Searches direct children only, in the order Console.GetChildNodes returns them, and
        /// gives null when nothing matches.
        /// </summary>
        public T GetFirstChild<T>() where T : Node
        {
            return this.Nodes.OfType<T>().FirstOrDefault();
        }

        public T GetFirstChild<T>(string title) where T : Node
        {
            return this.Nodes.OfType<T>().FirstOrDefault(n => n.Title == title);
        }

        public T GetFirstParent<T>() where T : Node
        {
            return this.GetFirstParent<T>(null);
        }

        /// <summary>
        /// Walks up from Parent, so the node itself is never matched; a null or empty title accepts
        /// the nearest ancestor of type T. Example: with C under B "y" under A "x", both of type T,
        /// C.GetFirstParent&lt;T&gt;("x") passes B and returns A, while GetFirstParent&lt;T&gt;()
        /// returns B.
        /// </summary>
        public T GetFirstParent<T>(string title) where T : Node
        {
            var w = this.Parent;

            while (w != null)
            {
                if (w is T)
                {
                    if (!string.IsNullOrEmpty(title))
                    {
                        if (w.Title == title)
                        {
                            return w as T;
                        }
                    }
                    else
                    {
                        return w as T;
                    }
                }

                w = w.Parent;
            }

            return null;
        }

        /// <summary>
        /// A node with no Control leaves the right panel empty.
        /// </summary>
        public virtual void OnActivated()
        {
            Console.SetNodeControl(Control);
        }

        public virtual void OnAddedToConsole()
        {
            // Reassigning IconIndex now that Console is set copies the icon stored before
            // attachment onto the tree node.
            IconIndex = _iconIndex;
   
            // The control is added to and removed from the form so it can get a window handle,
            // which Invoke and BeginInvoke need before they do any work.
            if (Control != null)
                Console.CreateControlHandle(Control);
        }

        public virtual void OnCollapse()
        {
        }
  
        public virtual void OnDeactivated()
        {
        }

        public virtual void OnExpand()
        {
        }

        public void Remove()
        {
            ThrowIfConsoleIsNull();
            Console.RemoveNode(this);
        }

        public void Select()
        {
            ThrowIfConsoleIsNull();
            var node = Console.GetTreeNode(this);

            if (node != null)
                Console.TreeView.SelectedNode = Console.GetTreeNode(this);
        }

        protected void ThrowIfConsoleIsNull()
        {
            if (Console == null)
                throw new Exception("You must add node into FenmeBex Desktop Console tree before using this property.");
        }

        /// <summary>
        /// Runs method synchronously on the control's thread and does nothing if the control is
        /// disposed or has no handle. The check is repeated inside the delegate because the control
        /// can be disposed before it runs. An exception from method is caught there and rethrown on
        /// the calling thread.
        /// </summary>
        protected void Invoke(Action method)
        {
            if (Control == null)
                throw new InvalidOperationException("Control cannot be null.");

            if(Control.IsDisposed || !Control.IsHandleCreated)
                return;

            Exception exception = null;

            Control.Invoke(new Action(() =>
            {
                if (Control.IsDisposed || !Control.IsHandleCreated)
                    return;
                
                try
                {
                    method.Invoke();
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }));
            
            Thread.Sleep(0);
            
            if (exception != null)
                throw exception;
        }

        /// <summary>
        /// Queues method without waiting and returns null instead of an IAsyncResult when the
        /// control is disposed or has no handle, so callers must allow for null. Exceptions from
        /// method are not caught here.
        /// </summary>
        protected IAsyncResult BeginInvoke(Action method)
        {
            if (Control == null)
                throw new InvalidOperationException("Control cannot be null.");

            if (Control.IsDisposed || !Control.IsHandleCreated)
                return null;
    
            return Control.BeginInvoke(new Action(() =>
            {
                if (Control.IsDisposed || !Control.IsHandleCreated)
                    return;

                method.Invoke();
            }));
        }

        /// <summary>
        /// The default order is string.CompareTo on titles, which is culture-sensitive; subclasses
        /// can override it.
        /// </summary>
        protected virtual int Compare(Node other)
        {
            return Title.CompareTo(other.Title);
        }
        
        /// <summary>
        /// A null other returns 1, so this node sorts after it; otherwise the virtual Compare
        /// decides.
        /// </summary>
        public int CompareTo(Node other)
        {
            if (other == null)
                return 1;

            return Compare(other);
        }
    }
}
