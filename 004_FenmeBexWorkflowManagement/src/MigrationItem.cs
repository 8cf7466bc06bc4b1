using System;
using System.Collections.Generic;
using FenmeBex.WorkflowManagement.ZipPackage;

namespace FenmeBex.WorkflowManagement
{
    /// <summary>
    /// Base of the items the migrator lists, saves and uploads (workflows, lists, content types).
    /// Package contract: Package.Save gives each item its own folder of the zip and calls
    /// SaveToPackage(folder); the item first fetches from its live source site whatever it does not
    /// hold yet, then writes its files with folder.AddFile(name, bytes) and its settings into
    /// folder.Settings (an XElement kept as the folder's item.xml). Nested items (a list's content
    /// types or workflows) go into folder.GetFolder(name) the same way. Reading back, Package(stream)
    /// calls the item's internal constructor taking a PackageFolder (WorkflowItem(folder),
    /// ListItem(folder), ContentTypeItem(folder)): it reads folder.Settings at once and the files
    /// (folder.ReadFile(name)) when uploading, while the package stays open.
    /// </summary>
    public abstract class MigrationItem
    {
        internal abstract void SaveToPackage(PackageFolder folder);

        /// <summary>
        /// The name with the first " (n)" suffix that none of the taken names has.
        /// </summary>
        internal static string UniqueName(string name, IEnumerable<string> taken)
        {
            HashSet<string> set = new HashSet<string>(taken, StringComparer.OrdinalIgnoreCase);
            int i = 1;
            while (set.Contains(name + " (" + i + ")"))
                i++;
            return name + " (" + i + ")";
        }
    }

    /// <summary>
    /// What an upload does with an item that already exists on the target. The default (Ask)
    /// throws the already-exists exception so the caller can ask the user.
    /// </summary>
    public enum MigrationItemAlreadyExists
    {
        Ask,
        Skip,
        Overwrite,
        Rename,
        AddSuffix,
    }

    public class MigrationItemAlreadyExistsException : Exception
    {
        public MigrationItemAlreadyExistsException(string title, MigrationItem item)
            : base(String.Format("'{0}' already exists on the target site.", title))
        {
            Title = title;
            Item = item;
        }

        public string Title { get; private set; }
        public MigrationItem Item { get; private set; }
    }

    public class UpdateProgressEventArgs : EventArgs
    {
        public UpdateProgressEventArgs(int percentDone)
        {
            PercentDone = percentDone;
        }

        public int PercentDone { get; private set; }
    }
}
