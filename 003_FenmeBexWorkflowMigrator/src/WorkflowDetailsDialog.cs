/*
 * Read-only details dialog for one workflow. The constructor passes a heading, an image and the
 * workflow's title to ItemDetailsDialog. It then adds one labelled row per property in a fixed
 * order, using the not-available text where there is no associated list, content type or content
 * type id.
 */
using System;

using FenmeBex.WorkflowManagement.Workflows;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// Shows a workflow's columns from the workflow list, then its ID, association, start options
    /// and files.
    /// </summary>
    public class WorkflowDetailsDialog : ItemDetailsDialog
    {
        public WorkflowDetailsDialog(WorkflowItem item)
            : base(Resources.StrWorkflowInformation.Trim(), Resources.ImgWorkflowInformation32, item.Title)
        {
            AddRow("Name", item.Title);
            AddRow("Type", GetTypeText(item.WorkflowType));
            AddRow("Modified By", item.ModifiedBy.DisplayName);
            // Both times are converted to local time and formatted with the current culture's
            // default pattern.
            AddRow("Created Date", item.TimeCreated.ToLocalTime().ToString());
            AddRow("Modified Date", item.TimeLastModified.ToLocalTime().ToString());
            // Format "B" gives the GUID in braces with hyphens, here upper-cased, e.g.
            // {0F8FAD5B-D9CB-469F-A165-70867728950E}.
            AddRow("ID", item.Id.ToString("B").ToUpper());
            AddRow("Associated List", item.AssociatedListTitle ?? Resources.StrNA);
            AddRow("Content Type", item.ReusableContentType != null ? item.ReusableContentType.Title : Resources.StrNA);
            // A null and an empty id both show the not-available text.
            AddRow("Content Type ID", string.IsNullOrEmpty(item.ContentTypeId) ? Resources.StrNA : item.ContentTypeId);
            AddRow("Start Manually", YesNo(item.IsStartManually));
            AddRow("Start On Create", YesNo(item.IsStartOnCreate));
            AddRow("Start On Change", YesNo(item.IsStartOnChange));
            AddRow("Source", item.SourceUrl);
            AddRow("Folder", item.OnlineFolderSiteRelativeUrl);
            AddRow("Xoml File", item.XomlFileName);
        }

        /// <summary>
        /// The same names the workflow list uses for its groups.
        /// </summary>
        private static string GetTypeText(WorkflowTemplateType type)
        {
            switch (type)
            {
                case WorkflowTemplateType.List:
                    return Resources.StrListWorkflow;
                case WorkflowTemplateType.ReusableWorkflow:
                    return Resources.StrReusableWorkflow;
                case WorkflowTemplateType.Site:
                    return Resources.StrSiteWorkflow;
                case WorkflowTemplateType.GloballyReusableWorkflow:
                    return Resources.StrGloballyReusableWorkflow;
                // Any other enum value shows its member name.
                default:
                    return type.ToString();
            }
        }
    }
}
