using System;
using FenmeBex.WorkflowMigrator.Common;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;

namespace FenmeBex.WorkflowManagement.ContentTypes
{
    public class ContentTypeUploadOptions : UploadOptions
    {
        public ContentTypeUploadOptions(ClientContextEx targetSiteContext, LogFile logFile)
            : base(targetSiteContext, logFile)
        {
        }

        /// <summary>
        /// Title on the target; null keeps the item's own title.
        /// </summary>
        public string NewContentTypeTitle { get; set; }

        /// <summary>
        /// Creates the content type on the target with the source's id.
        /// </summary>
        public bool IsCopyOnSameId { get; set; }
    }
}
