/*
 * Upload settings for copying a list: the constructor switches on all five copy options and starts
 * an empty list of fields not created. Cloning keeps the settings and the target but gives the
 * copy its own empty FieldsNotCreated list, so one upload's failures never show up in another's.
 */
using System.Collections.Generic;
using FenmeBex.WorkflowMigrator.Common;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;

namespace FenmeBex.WorkflowManagement.Lists
{
    public class ListItemUploadOptions : UploadOptions
    {
        public ListItemUploadOptions(ClientContextEx targetSiteContext, string listTitle, LogFile logFile)
            : base(targetSiteContext, logFile)
        {
            NewListTitle = listTitle;
            IsCopyListItems = true;
            IsCopyAttachments = true;
            IsCopyContentTypes = true;
            IsCopyListWorkflows = true;
            IsCopyReusableWorkflows = true;
            FieldsNotCreated = new List<string>();
        }

        public string NewListTitle { get; set; }
        public bool IsCopyListItems { get; set; }
        public bool IsCopyAttachments { get; set; }
        public bool IsCopyContentTypes { get; set; }
        public bool IsCopyListWorkflows { get; set; }
        public bool IsCopyReusableWorkflows { get; set; }

        /// <summary>
        /// Display names of the fields that could not be created on the target list.
        /// </summary>
        public List<string> FieldsNotCreated { get; private set; }

        public override object Clone()
        {
            ListItemUploadOptions o = (ListItemUploadOptions)base.Clone();
            // The base Clone uses MemberwiseClone, which copies the list reference, so without
            // this line the clone and the original would add to the same list.
            o.FieldsNotCreated = new List<string>();
            return o;
        }
    }
}
