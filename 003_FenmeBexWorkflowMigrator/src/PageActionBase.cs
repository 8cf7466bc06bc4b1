/*
 * Base for one unit of wizard work: a subclass supplies RunInternal, and Run wraps it to record
 * the outcome in RunResult, log it under the action's id, and raise RunActionCompleted. An
 * exception whose Data marks it as a warning gives SuccessWithWarning, and any other gives Failed.
 * Neither escapes Run, except a PageActionsAbortException, which is rethrown before the completion
 * log and event. Ids come from a static counter shared by all actions. Handlers are added and
 * removed with a compare-and-swap loop on one delegate field.
 */
using System;
using System.Text;
using System.Threading;
using FenmeBex.WorkflowMigrator.Common;

namespace FenmeBex.WorkflowMigrator
{
    public abstract class PageActionBase
    {
        /// <summary>
        /// Data key and value that Run checks; an exception carrying this pair counts as a warning,
        /// not a failure.
        /// </summary>
        public static string ExceptionType = "ExceptionType";
        public static string ExceptionTypeValue = "Warning";

        /// <summary>
        /// Holds the next id to hand out; the first action gets 0, the next 1, and so on.
        /// </summary>
        private static int _actionIdNext = 0;

        public delegate void DeploymentActionRunActionComplete(object sender, PageActionCompletedEventArgs e);

        private readonly int _actionId;
        private readonly StringBuilder _detailedMessage = new StringBuilder();
        private readonly string _displayName;

        protected Exception _error;

        protected LogFile _logFile;
        private ComponentOwl.BetterListView.BetterListViewItem _lvi;
        private PageActionState _state;

        public PageActionBase(string displayName, LogFile logFile)
        {
            _displayName = displayName;
            _logFile = logFile;
            RunResult = PageActionState.Waiting;

            // The id is taken and the counter moved on in one step, so each action has its own id.
            _actionId = Interlocked.Increment(ref _actionIdNext) - 1;

            // Logged after _actionId is set, since WriteLog prefixes each line with it; the
            // display name is printed first, then the type name.
            WriteLog("Action created: '{1}', '{0}'", GetType().FullName, _displayName);
        }

        public int ActionId
        {
            get
            {
                return _actionId;
            }
        }

        public string DetailedMessage
        {
            get
            {
                return _detailedMessage.ToString();
            }
        }

        public Exception Error
        {
            get
            {
                return _error;
            }
        }

        public bool IsDetailedMessageEmpty
        {
            get
            {
                return _detailedMessage.Length == 0;
            }
        }

        public ComponentOwl.BetterListView.BetterListViewItem ListViewItem
        {
            get
            {
                return _lvi;
            }
            set
            {
                _lvi = value;
            }
        }

        public string Name
        {
            get
            {
                return _displayName;
            }
        }

        public PageActionBase[] NextActions { get; set; }

        public PageActionState RunResult { get; private set; }

        public PageActionState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        public virtual string GetLockName()
        {
            return null;
        }


        public void Run()
        {
            WriteLog("Action started");
            // State is set here but not changed again by Run; the outcome is kept in RunResult.
            State = PageActionState.Running;

            try
            {
                RunInternal();
                RunResult = PageActionState.Success;
            }
            catch (Exception ex)
            {
                _error = ex;

                string resultStr = "";
                // The value is compared as a string, so any object whose ToString gives the same
                // text counts as a warning.
                if (ex.Data.Contains(ExceptionType) && Convert.ToString(ex.Data[ExceptionType]) == ExceptionTypeValue)
                {
                    resultStr = "warning";
                    RunResult = PageActionState.SuccessWithWarning;
                }
                else
                {
                    resultStr = "failed";
                    RunResult = PageActionState.Failed;
                }

                WriteLog
                    (
                    "[ERROR] Action {0}: {1}, {2}, {3}, {4}",
                    resultStr,
                    GetType().FullName,
                    ex.GetType().FullName,
                    ex.Message,
                    ex.StackTrace
                    );

                // Logs at most 20 inner exceptions, numbered from 1: i is 0 at the first test, so
                // the first line shows 1, and deeper nesting is cut off. After the loop ex is the
                // last exception logged, or the caught one if it has no inner exception.
                for (int i = 0; ex.InnerException != null && i++ < 20; )
                {
                    ex = ex.InnerException;

                    WriteLog
                        (
                        "[INNER EXCEPTION-{3}] {0}, {1}, {2}",
                        ex.GetType().FullName,
                        ex.Message,
                        ex.StackTrace,
                        i
                        );
                }

                // The type test uses that last ex, while throw rethrows the exception first
                // caught; the completion log and event below are then skipped.
                if (ex is PageActionsAbortException)
                {
                    throw;
                }
            }

            // Waiting never reaches this switch, since both paths above set another state.
            switch (RunResult)
            {
                case PageActionState.Success:
                    WriteLog("Action completed successfully");
                    break;
                case PageActionState.SuccessWithWarning:
                    WriteLog("Action completed successfully with warning(s)");
                    break;
                case PageActionState.Failed:
                    WriteLog("Action completed with errors");
                    break;
            }

            // Read once, so a handler removed meanwhile on another thread leaves a usable copy.
            DeploymentActionRunActionComplete handler = ch;
            if (handler != null)
            {
                handler(this, new PageActionCompletedEventArgs(RunResult));
            }
        }

        public void WriteDetailedMessage(string message)
        {
            // Each message becomes its own line in DetailedMessage.
            _detailedMessage.Append(message);
            _detailedMessage.AppendLine();
        }

        public void WriteDetailedMessage(string format, params object[] args)
        {
            _detailedMessage.AppendFormat(format, args);
            _detailedMessage.AppendLine();
        }

        protected abstract void RunInternal();

        protected void WriteLog(string format, params object[] args)
        {
            if (_logFile != null)
            {
                // Every line carries the action id, so action 3 logs as "[A3] Action started".
                _logFile.Write(LogLevel.Detailed, "[A" + ActionId + "] " + format, args);
            }
        }

        protected void WriteLog(string text)
        {
            if (_logFile != null)
            {
                _logFile.Write(LogLevel.Detailed, "[A" + ActionId + "] " + text);
            }
        }

        #region Migration Report Related

        public int PercentDone { get; protected set; }

        public virtual string GetDetailedMessage(string message)
        {
            return string.Empty;
        }

        #endregion

        #region IGuiElement Members

        public virtual System.Drawing.Image GetImage()
        {
            return null;
        }

        #endregion

        #region ActionComplete event and related methods

        /// <summary>
        /// Backing delegate for RunActionCompleted, read once by Run and changed only through the
        /// accessors below.
        /// </summary>
        DeploymentActionRunActionComplete ch;
        public event DeploymentActionRunActionComplete RunActionCompleted
        {
            add
            {
                DeploymentActionRunActionComplete initial;
                DeploymentActionRunActionComplete desired;
                do
                {
                    // If another thread changed ch after this read, CompareExchange returns the
                    // new value, the test fails, and the combine is redone on that value.
                    initial = ch;
                    desired = (DeploymentActionRunActionComplete)Delegate.Combine(initial, value);
                }
                while (initial != System.Threading.Interlocked.CompareExchange(ref ch, desired, initial));
            }
            remove
            {
                DeploymentActionRunActionComplete initial;
                DeploymentActionRunActionComplete desired;
                do
                {
                    initial = ch;
                    // Removing a handler that was never added leaves the chain as it was, and the
                    // loop still ends after one successful exchange.
                    desired = (DeploymentActionRunActionComplete)Delegate.Remove(initial, value);
                }
                while (initial != Interlocked.CompareExchange(ref ch, desired, initial));
            }
        }

        #endregion
    }
}
