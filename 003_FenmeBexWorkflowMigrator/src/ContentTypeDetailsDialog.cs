using System;

using FenmeBex.WorkflowManagement.ContentTypes;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// Shows a content type's columns from the content types view, then its ID and whether it is
    /// hidden.
    /// </summary>
    public class ContentTypeDetailsDialog : ItemDetailsDialog
    {
        public ContentTypeDetailsDialog(ContentTypeItem item)
            : base(Resources.StrContentTypeInformation, Resources.ImgContentTypeInformation32, item.Title)
        {
            AddRow("Name", item.Title);
            AddRow("Group", item.Group);
            AddRow("Parent", item.Parent != null ? item.Parent.Title : Resources.StrNA);
            AddRow("Source", item.Scope);
            AddRow("Description", item.Description);
            AddRow("ID", item.ContentTypeId);
            AddRow("Hidden", YesNo(item.Hidden));
        }
    }
}
