/*
 * Signals that page actions were aborted, using the ActionCancelled resource as its message.
 */
using System;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator
{
    public class PageActionsAbortException : Exception
    {
        public PageActionsAbortException() : base(Resources.ActionCancelled)
        {

        }
    }
}
