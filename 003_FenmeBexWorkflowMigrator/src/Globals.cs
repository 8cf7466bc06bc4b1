using System;
using System.IO;

namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// Product name and the folders and files the program keeps its data in.
    /// </summary>
    public static class Globals
    {
        private static readonly string CompanyName = "PelriRia Ltd";
        public static readonly string ProductName = "SfenmeBex Designer Workflow Migrator";

        /// <summary>
        /// Per-user folder holding the saved tree.
        /// </summary>
        public static readonly string ConfigFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CompanyName, ProductName);

        public static readonly string SavedTreeFile = Path.Combine(ConfigFolder, "Tree.xml");

        /// <summary>
        /// Folder shared by all users that holds the logs.
        /// </summary>
        public static readonly string CommonAppDataFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyName, ProductName);

        public static readonly string MigratorWizardLogFileName = "MigratorWizard.log";
    }
}
