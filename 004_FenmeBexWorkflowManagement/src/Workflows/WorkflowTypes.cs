/*
 * Declares the workflow kind enum, the collection type GetWorkflows fills, and the two exceptions
 * raised when migrating workflows.
 */
using System;
using System.Collections.Generic;

namespace FenmeBex.WorkflowManagement.Workflows
{
    /// <summary>
    /// The four kinds of SharePoint Designer workflow. The other names are aliases the wizards use.
    /// </summary>
    public enum WorkflowTemplateType
    {
        /// <summary>
        /// Aliases share their main member's value and compare equal to it. GetTemplateType only
        /// returns the four main names, and GetWorkflows stores the kind as this integer.
        /// </summary>
        List = 0,
        ListWorkflow = List,
        SiteContent = List,
        ReusableWorkflow = 1,
        SiteWorkflow = ReusableWorkflow,
        ListTemplateSubscription = ReusableWorkflow,
        Globalized = ReusableWorkflow,
        GloballyReusableWorkflow = 2,
        Universal = GloballyReusableWorkflow,
        GlobalSubscription = GloballyReusableWorkflow,
        SharePointHostedGlobal = GloballyReusableWorkflow,
        Site = 3,
        DeclarativeTypeSite = Site,
        Manual = Site,
    }

    /// <summary>
    /// GetWorkflows fills it in folder order, skipping folders without a configuration file.
    /// </summary>
    public class WorkflowItemCollection : List<WorkflowItem>
    {
    }

    public class WorkflowAlreadyExistsException : MigrationItemAlreadyExistsException
    {
        public WorkflowAlreadyExistsException(string title, WorkflowItem item)
            : base(title, item)
        {
        }
    }

    /// <summary>
    /// Wraps the underlying cause as innerException, so the original failure stays available to
    /// callers.
    /// </summary>
    public class WorkflowPublishException : Exception
    {
        public WorkflowPublishException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
