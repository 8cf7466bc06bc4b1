namespace FenmeBex.WorkflowMigrator.Common.Logging
{
    using System;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// File names and line layout of LogFile.
    /// </summary>
    public static class LogFormat
    {
        /// <summary>
        /// "Migrator.log" rotated by day on 13 Dec 2026 gives "Migrator_20261213.log".
        /// </summary>
        public static string GetFileName(string fileName, LogRotation rotation, DateTime now)
        {
            if (rotation != LogRotation.ByDay)
            {
                return fileName;
            }
            return Path.GetFileNameWithoutExtension(fileName) + now.ToString("_yyyyMMdd", CultureInfo.InvariantCulture) + Path.GetExtension(fileName);
        }

        public static string GetLine(DateTime now, LogLevel level, string text)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", now, level, text, Environment.NewLine);
        }
    }
}
