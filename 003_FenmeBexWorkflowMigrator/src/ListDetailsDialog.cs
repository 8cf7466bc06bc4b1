using System;

using FenmeBex.WorkflowManagement.Lists;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// Shows a list's columns from the lists view, then its ID and source.
    /// </summary>
    public class ListDetailsDialog : ItemDetailsDialog
    {
        public ListDetailsDialog(ListItem item)
            : base(Resources.StrListInformation, Resources.ImgListInformation32, item.Title)
        {
            AddRow("Name", item.Title);
            AddRow("Type", item.Type == ListItemType.DocumentLibrary ? "Document Library" : item.Type == ListItemType.GenericList ? Resources.StrList : item.Type.ToString());
            AddRow("Items", item.ItemCount.ToString());
            AddRow("Modified Date", item.TimeLastModified.ToLocalTime().ToString());
            AddRow("Description", item.Description);
            AddRow("ID", item.Id.ToString("B").ToUpper());
            AddRow("Source", item.ItemSourceDisplayName);
        }
    }
}
