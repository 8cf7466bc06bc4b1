/*
 * Orders tree nodes through the non-generic IComparer by mapping each TreeNode through the console
 * to its Node and using Node.CompareTo; nulls sort first.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace FenmeBex.DesktopConsole
{
    internal class NodeComparer : IComparer
    {
        private FenmeBexDesktopConsole _console;

        public NodeComparer(FenmeBexDesktopConsole console)
        {
            _console = console;
        }

        public int Compare(object x, object y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null)
                return -1;
            if (y == null)
                return 1;

            // Objects that are not TreeNodes throw InvalidOperationException rather than being
            // ordered.
            if (!(x is TreeNode) || !(y is TreeNode))
                throw new InvalidOperationException("You can compare only Node objects.");

            var node1 = _console.GetNode((TreeNode)x);
            var node2 = _console.GetNode((TreeNode)y);

            return node1.CompareTo(node2);
        }
    }
}
