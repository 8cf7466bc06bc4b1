/*
 * Builds a zip package of workflow, list and content-type items and reads one back. Reading opens
 * the caller's stream as a read-only zip and parses package.xml as UTF-8. Each Item element in it
 * becomes an item bound to its folder. The zip stays in _zip so those items can read their files
 * later, until Dispose. Saving writes each item into its own folder of a new zip, then writes the
 * manifest and raises SaveProgress after each item.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using FenmeBex.WorkflowManagement.ContentTypes;
using FenmeBex.WorkflowManagement.Lists;
using FenmeBex.WorkflowManagement.Workflows;

namespace FenmeBex.WorkflowManagement.ZipPackage
{
    /// <summary>
    /// A package file: one zip holding workflows, lists and content types with everything needed
    /// to upload them later. package.xml names each item's kind and folder.
    /// </summary>
    public class Package : IDisposable
    {
        const string ManifestFileName = "package.xml";
        ZipArchive _zip;

        public Package()
        {
            Workflows = new WorkflowItemCollection();
            Lists = new ListItemCollection();
            ContentTypes = new ContentTypeItemCollection();
        }

        /// <summary>
        /// Reads a package. Its items read their files from the stream while they upload, so the
        /// package and the stream must stay open until then.
        /// </summary>
        public Package(Stream stream)
            : this()
        {
            // leaveOpen is true, so disposing the package leaves the caller's stream open; the
            // caller owns it.
            _zip = new ZipArchive(stream, ZipArchiveMode.Read, true);
            PackageFolder root = new PackageFolder(_zip, "");
            XElement manifest = XElement.Parse(System.Text.Encoding.UTF8.GetString(root.ReadFile(ManifestFileName)));
            foreach (XElement e in manifest.Elements("Item"))
            {
                PackageFolder folder = root.GetFolder((string)e.Attribute("Folder"));
                // An Item whose Kind is none of the three is skipped without error.
                switch ((string)e.Attribute("Kind"))
                {
                    case "Workflow":
                        Workflows.Add(new WorkflowItem(folder));
                        break;
                    case "List":
                        Lists.Add(new ListItem(folder));
                        break;
                    case "ContentType":
                        ContentTypes.Add(new ContentTypeItem(folder));
                        break;
                }
            }
        }

        public event EventHandler<UpdateProgressEventArgs> SaveProgress;

        public WorkflowItemCollection Workflows { get; private set; }
        public ListItemCollection Lists { get; private set; }
        public ContentTypeItemCollection ContentTypes { get; private set; }

        public void Save(string path)
        {
            // Folder numbers follow this order: all workflows, then lists, then content types.
            MigrationItem[] items = Workflows.Cast<MigrationItem>().Concat(Lists).Concat(ContentTypes).ToArray();
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
            using (ZipArchive zip = new ZipArchive(fs, ZipArchiveMode.Create))
            {
                PackageFolder root = new PackageFolder(zip, "");
                XElement manifest = new XElement("Package");
                for (int i = 0; i < items.Length; i++)
                {
                    string folder = "item" + i;
                    items[i].SaveToPackage(root.GetFolder(folder));
                    // Any item that is neither a WorkflowItem nor a ListItem is recorded as
                    // ContentType.
                    manifest.Add(new XElement("Item",
                        new XAttribute("Kind", items[i] is WorkflowItem ? "Workflow" : items[i] is ListItem ? "List" : "ContentType"),
                        new XAttribute("Folder", folder)));
                    // With three items the handlers see 33, 66 and 100; with no items the loop
                    // never runs, so there is no division by zero.
                    if (SaveProgress != null)
                        SaveProgress(this, new UpdateProgressEventArgs((i + 1) * 100 / items.Length));
                }
                // The manifest goes in after every item has been written, so each folder it names
                // is already filled.
                root.AddFile(ManifestFileName, System.Text.Encoding.UTF8.GetBytes(manifest.ToString()));
            }
        }

        public void Dispose()
        {
            // A second call does nothing, since _zip is set to null.
            if (_zip != null)
                _zip.Dispose();
            _zip = null;
        }
    }
}
