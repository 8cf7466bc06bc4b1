using System.IO;
using System.IO.Compression;
using System.Xml.Linq;

namespace FenmeBex.WorkflowManagement.ZipPackage
{
    /// <summary>
    /// One item's folder inside a package zip: its files and its settings (item.xml). See
    /// MigrationItem for how items use it.
    /// </summary>
    internal class PackageFolder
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
        internal XElement Settings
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

        internal PackageFolder GetFolder(string name)
        {
            return new PackageFolder(_zip, _path + name);
        }

        internal void AddFile(string name, byte[] data)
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
        internal byte[] ReadFile(string name)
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
    }
}
