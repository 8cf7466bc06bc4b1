using System;
using System.Collections.Generic;
using FenmeBex.WorkflowMigrator.Common;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;

namespace FenmeBex.WorkflowManagement.Workflows
{
    public class WorkflowItemUploadOptions : UploadOptions
    {
        /// <summary>
        /// Guid.Empty for a task or history list asks for the source's list of that title on the
        /// target, created when missing.
        /// </summary>
        public WorkflowItemUploadOptions(ClientContextEx targetSiteContext, LogFile logFile, Guid taskListId, Guid historyListId)
            : base(targetSiteContext, logFile)
        {
            TaskListId = taskListId;
            HistoryListId = historyListId;
            UnavailableFieldList = new List<UnavailableField>();
            UnavailableListList = new List<UnavailableList>();
        }

        internal Guid TaskListId { get; private set; }
        internal Guid HistoryListId { get; private set; }

        /// <summary>
        /// The target list a list workflow is associated with.
        /// </summary>
        public Guid AssociatedListId { get; set; }

        /// <summary>
        /// Title on the target; null keeps the workflow's own title.
        /// </summary>
        public string WorkflowTitle { get; set; }

        /// <summary>
        /// Copy the reusable workflow's content type to the target when the target lacks it.
        /// </summary>
        public bool IsCopyContentType { get; set; }

        /// <summary>
        /// Id of a target content type to use instead of the workflow's own; empty keeps its own,
        /// which must then exist on the target.
        /// </summary>
        public string NewContentTypeId { get; set; }

        /// <summary>
        /// Start options; null keeps the source's setting.
        /// </summary>
        public bool? IsStartManually { get; set; }
        public bool? IsStartOnCreate { get; set; }
        public bool? IsStartOnChange { get; set; }

        internal List<UnavailableField> UnavailableFieldList { get; private set; }
        internal List<UnavailableList> UnavailableListList { get; private set; }

        /// <summary>
        /// Fields the workflow uses that the target's lists lack.
        /// </summary>
        public IEnumerable<UnavailableField> UnavailableFields
        {
            get { return UnavailableFieldList; }
        }

        /// <summary>
        /// Lists the workflow uses that the target lacks.
        /// </summary>
        public IEnumerable<UnavailableList> UnavailableLists
        {
            get { return UnavailableListList; }
        }

        public class UnavailableField
        {
            public string InternalName { get; internal set; }
            public string Title { get; internal set; }
            public Guid ParentListId { get; internal set; }
            public string ParentListTitle { get; internal set; }
        }

        public class UnavailableList
        {
            public Guid Id { get; internal set; }
            public string Title { get; internal set; }
        }
    }
}
