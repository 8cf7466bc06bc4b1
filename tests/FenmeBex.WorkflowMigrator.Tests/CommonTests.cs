using System;
using System.IO;
using FenmeBex.WorkflowMigrator.Common;
using Xunit;

namespace FenmeBex.WorkflowMigrator.Tests
{
    public class CommonTests
    {
        [Fact]
        public void LogFileWritesOnlyMessagesAtOrAboveItsLevelToTodaysFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            LogFile log = new LogFile(folder, "Wizard.log", LogLevel.Detailed, LogRotation.ByDay);
            log.Write(LogLevel.Verbose, "hidden {0}", 1);
            log.Write(LogLevel.Detailed, "shown {0}", 2);
            log.Write(LogLevel.Detailed, "{not a format}");

            Assert.Equal(Path.Combine(folder, "Wizard_" + DateTime.Now.ToString("yyyyMMdd") + ".log"), log.LogFilePath);
            string text = File.ReadAllText(log.LogFilePath);
            Assert.DoesNotContain("hidden", text);
            Assert.Contains("shown 2", text);
            Assert.Contains("{not a format}", text);
            Directory.Delete(folder, true);
        }
    }
}
