/*
 * Wraps a delegate and its argument as a named, logged page action, so plain code can run as a
 * deployment step; RunInternal calls the delegate with the stored argument.
 */
using System;
using System.Threading;
using FenmeBex.WorkflowMigrator.Common;

namespace FenmeBex.WorkflowMigrator
{
    public class DeploymentActionDelegate : PageActionBase
    {
        ParameterizedThreadStart _delegateToRun;
        object _parameter;

        public DeploymentActionDelegate(string displayName, ParameterizedThreadStart delegateToRun, object parameter, LogFile logFile)
            : base(displayName,  logFile)
        {
            // A null delegate is rejected here, at construction, rather than failing later when
            // the action runs.
            if (delegateToRun == null)
            {
                throw new ArgumentNullException("delegateToRun");
            }

            _delegateToRun = delegateToRun;
            _parameter = parameter;           
        }

        protected override void RunInternal()
        {
            _delegateToRun(_parameter);
        }

    }
}
