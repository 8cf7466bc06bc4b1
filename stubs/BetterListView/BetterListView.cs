// Stand-in for ComponentOwl's BetterListView (not available here): the list control and its
// items, on the plain Windows Forms ListView and ListViewItem.
using System.Windows.Forms;

namespace ComponentOwl.BetterListView
{
    public class BetterListView : ListView
    {
        public BetterListView()
        {
            View = View.Details;
            FullRowSelect = true;
            HideSelection = false;
        }
    }

    public class BetterListViewItem : ListViewItem
    {
        public BetterListViewItem(string[] items)
            : base(items)
        {
        }
    }
}
