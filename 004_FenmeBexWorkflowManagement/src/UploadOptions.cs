using System;
using System.Collections.Generic;
using FenmeBex.WorkflowMigrator.Common;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;

namespace FenmeBex.WorkflowManagement
{
    /// <summary>
    /// Settings of one upload and what it reports back (progress, messages). Disposing the options
    /// disposes the target context.
    /// </summary>
    public abstract class UploadOptions : IDisposable, ICloneable
    {
        List<string> _messages = new List<string>();

        protected UploadOptions(ClientContextEx targetSiteContext, LogFile logFile)
        {
            TargetSiteContext = targetSiteContext;
            LogFile = logFile;
        }

        public ClientContextEx TargetSiteContext { get; private set; }
        public LogFile LogFile { get; private set; }
        public MigrationItemAlreadyExists AlreadyExistsAction { get; set; }

        /// <summary>
        /// The target context is shared with others, so each upload works on its own clone.
        /// </summary>
        public bool IsCloneContextNeeded { get; set; }

        public IEnumerable<string> Messages
        {
            get { return _messages; }
        }

        public event EventHandler<UpdateProgressEventArgs> UpdateProgress;

        /// <summary>
        /// The context an upload works on: the target itself, or a new clone of it. Hand it back
        /// with ReleaseContext.
        /// </summary>
        internal ClientContextEx GetContext()
        {
            if (!IsCloneContextNeeded)
                return TargetSiteContext;
            lock (TargetSiteContext)
                return (ClientContextEx)TargetSiteContext.Clone();
        }

        internal void ReleaseContext(ClientContextEx ctx)
        {
            if (ctx != null && ctx != TargetSiteContext)
                ctx.Dispose();
        }

        internal void OnUpdateProgress(int percentDone)
        {
            if (UpdateProgress != null)
                UpdateProgress(this, new UpdateProgressEventArgs(Math.Max(0, Math.Min(100, percentDone))));
        }

        /// <summary>
        /// A note for the user, also written to the log.
        /// </summary>
        internal void AddMessage(string message)
        {
            lock (_messages)
                _messages.Add(message);
            WriteLog(message);
        }

        internal void WriteLog(string text)
        {
            if (LogFile != null)
                LogFile.Write(LogLevel.Verbose, text);
        }

        /// <summary>
        /// A copy with the same settings and target, but its own messages.
        /// </summary>
        public virtual object Clone()
        {
            UploadOptions o = (UploadOptions)MemberwiseClone();
            o._messages = new List<string>();
            return o;
        }

        public virtual void Dispose()
        {
            if (TargetSiteContext != null)
                TargetSiteContext.Dispose();
        }
    }
}
