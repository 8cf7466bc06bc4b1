namespace FenmeBex.WorkflowMigrator.Common
{
    using System;
    using System.IO;
    using System.Text;
    using FenmeBex.WorkflowMigrator.Common.Logging;

    /// <summary>
    /// Levels from the most to the least inclusive; a log file keeps messages at or above its own
    /// level.
    /// </summary>
    public enum LogLevel
    {
        Verbose,
        Detailed
    }

    public enum LogRotation
    {
        ByDay
    }

    /// <summary>
    /// A text log in the given folder. Writes may come from any thread; each line is appended at
    /// once, so the file can be opened while the log is in use.
    /// </summary>
    public class LogFile
    {
        private static readonly object _sync = new object();

        private readonly string _folder;
        private readonly string _fileName;
        private readonly LogLevel _level;
        private readonly LogRotation _rotation;

        public LogFile(string folder, string fileName, LogLevel level, LogRotation rotation)
        {
            _folder = folder;
            _fileName = fileName;
            _level = level;
            _rotation = rotation;
        }

        /// <summary>
        /// The file written today.
        /// </summary>
        public string LogFilePath
        {
            get { return Path.Combine(_folder, LogFormat.GetFileName(_fileName, _rotation, DateTime.Now)); }
        }

        public void Write(LogLevel level, string format, params object[] args)
        {
            Write(level, string.Format(format, args));
        }

        public void Write(LogLevel level, string text)
        {
            if (level < _level)
            {
                return;
            }

            lock (_sync)
            {
                File.AppendAllText(LogFilePath, LogFormat.GetLine(DateTime.Now, level, text), Encoding.UTF8);
            }
        }
    }
}
