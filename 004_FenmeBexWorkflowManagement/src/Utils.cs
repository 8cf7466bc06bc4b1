/*
 * Names the kind of a migration item for the overwrite question. It tests the three known item
 * types in turn and falls back to "item" for any other kind.
 */
using FenmeBex.WorkflowManagement.ContentTypes;
using FenmeBex.WorkflowManagement.Lists;
using FenmeBex.WorkflowManagement.Workflows;

namespace FenmeBex.WorkflowManagement
{
    public static class Utils
    {
        /// <summary>
        /// The item kind as the overwrite question names it.
        /// </summary>
        public static string GetMigrationItemTypeString(MigrationItem item)
        {
            if (item is WorkflowItem)
                return "workflow";
            if (item is ListItem)
                return "list";
            if (item is ContentTypeItem)
                return "content type";
            return "item";
        }
    }
}
