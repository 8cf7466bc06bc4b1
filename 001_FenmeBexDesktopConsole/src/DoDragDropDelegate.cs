using System.Windows.Forms;

namespace FenmeBex.DesktopConsole
{
    /// <summary>
    /// Starts a drag from the tree, as Control.DoDragDrop does.
    /// </summary>
    public delegate DragDropEffects DoDragDropDelegate(object data, DragDropEffects allowedEffects);
}
