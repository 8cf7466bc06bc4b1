using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace FenmeBex.WorkflowManagement.ZipPackage
{
    /// <summary>
    /// One item's folder inside a package zip: its files and its settings (item.xml). See
    /// MigrationItem for how items use it.
    /// </summary>
    public class PackageFolder
    {
        const string SettingsFileName = "item.xml";
        ZipArchive _zip;
        string _path;
        XElement _settings;

        internal PackageFolder(ZipArchive zip, string path)
        {
            _zip = zip;
            _path = path.Length == 0 ? "" : path.TrimEnd('/') + "/";
        }

        /// <summary>
        /// Setting it writes item.xml at once (saving); reading it loads item.xml (loading).
        /// </summary>
        public XElement Settings
        {
            get
            {
                if (_settings == null)
                    _settings = XElement.Parse(System.Text.Encoding.UTF8.GetString(ReadFile(SettingsFileName)));
                return _settings;
            }
            set
            {
                _settings = value;
                AddFile(SettingsFileName, System.Text.Encoding.UTF8.GetBytes(value.ToString()));
            }
        }

        public PackageFolder GetFolder(string name)
        {
            return new PackageFolder(_zip, _path + name);
        }

        public void AddFile(string name, byte[] data)
        {
            lock (_zip)
            {
                using (Stream s = _zip.CreateEntry(_path + name).Open())
                    s.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Uploads may run on several threads at once, so reads are serialised.
        /// </summary>
        public byte[] ReadFile(string name)
        {
            lock (_zip)
            {
                ZipArchiveEntry entry = _zip.GetEntry(_path + name);
                if (entry == null)
                    throw new FileNotFoundException("The package has no file " + _path + name);
                using (Stream s = entry.Open())
                using (MemoryStream ms = new MemoryStream())
                {
                    s.CopyTo(ms);
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Names of the files directly in this folder, without item.xml.
        /// </summary>
        public IEnumerable<string> FileNames
        {
            get
            {
                lock (_zip)
                {
                    return _zip.Entries.Select(e => e.FullName)
                        .Where(n => n.StartsWith(_path) && n.IndexOf('/', _path.Length) < 0 && n != _path + SettingsFileName)
                        .Select(n => n.Substring(_path.Length)).ToArray();
                }
            }
        }
    }
}
