using System;
using FenmeBex.DesktopConsole.Licensing;

namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// Reads and stores the licence key and the trial start of the product.
    /// </summary>
    public class MigratorLicenseFileManager
    {
        private readonly string _productName;
        private readonly ILicenseStorage _storage;

        public MigratorLicenseFileManager()
            : this(Globals.ProductName)
        {
        }

        internal MigratorLicenseFileManager(string productName)
        {
            _productName = productName;
            _storage = new RegistryLicenseStorage(productName);
        }

        /// <summary>
        /// The stored key as last loaded or set; null when none is stored.
        /// </summary>
        public string LicenseKey { get; private set; }

        /// <summary>
        /// Starts the trial on first use, when the product has no registry key yet. A stored trial
        /// that no longer verifies is not started again; it counts as run out.
        /// </summary>
        public void LoadLicenses()
        {
            using (var productKey = RegistryLicenseStorage.Hive.OpenSubKey(RegistryLicenseStorage.CompanyPath + "\\" + _productName))
            {
                if (productKey == null)
                    _storage.CreateTrial(DateTime.Now);
            }

            LicenseKey = _storage.GetLicenseKey();
        }

        public void SetLicenseKey(string key)
        {
            _storage.SetLicenseKey(key);
            LicenseKey = key;
        }
    }
}
