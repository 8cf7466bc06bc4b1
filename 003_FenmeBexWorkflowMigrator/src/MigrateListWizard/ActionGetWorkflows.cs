/*
 * Reads the workflows of the target site through the options' site context and logs how many there
 * are; the list itself is not kept.
 */
using System;
using FenmeBex.WorkflowManagement;
using FenmeBex.WorkflowManagement.Lists;
using FenmeBex.WorkflowManagement.Workflows;
using FenmeBex.WorkflowMigrator.Common;
using System.Collections.Generic;

namespace FenmeBex.WorkflowMigrator.MigrateListWizard
{
    /// <summary>
    /// Get existing workflows from target site
    /// </summary>
    public class ActionGetWorkflows : PageActionBase
    {
        /// <summary>
        /// The action's display name is a resource format filled with the list title.
        /// </summary>
        public ActionGetWorkflows(ListItem list, ListItemUploadOptions options, LogFile logFile)
            : base(string.Format(Properties.Resources.StrActionGetWorkflows, list.Title), logFile)
        {
            List = list;
            Options = options;
        }

        public ListItem List
        { get; private set; }

        public ListItemUploadOptions Options
        { get; private set; }

        protected override void RunInternal()
        {
            WriteLog("Get workflows list from the target server.");
            // Options is read as UploadOptions to reach the target site context; the second
            // argument is passed as null.
            var workflows = WorkflowManager.GetWorkflows((Options as UploadOptions).TargetSiteContext, null);
            WriteLog("Workflows: {0}", workflows.Count);
        }
    }
}
