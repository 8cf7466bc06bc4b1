/*
 * Keeps a product's trial start and license key under a per-product subkey of a fixed company key
 * in the current user's registry hive. CreateTrial writes a fresh random salt plus the salted hash
 * of the given date. GetDaysLeft reads both values back and hands them to HashUtils to work out
 * the remaining days. SetLicenseKey stores the key as the Base64 text of its ASCII bytes, and
 * GetLicenseKey reverses that. Every method opens and closes its own registry keys, so an instance
 * holds no handles; its only state is the product name fixed at construction.
 */
using System;
using System.Text;
using Microsoft.Win32;

namespace FenmeBex.DesktopConsole.Licensing
{
    public class RegistryLicenseStorage : ILicenseStorage
    {
        public static readonly string CompanyPath = @"SOFTWARE\PelriRia Ltd";
        /// <summary>
        /// Registry.CurrentUser, so trial and license values are kept separately for each Windows
        /// user account.
        /// </summary>
        public static readonly RegistryKey Hive = Registry.CurrentUser;
        /// <summary>
        /// The hash and salt value names: CreateTrial writes both and GetDaysLeft reads both, so
        /// these names must stay in step between them.
        /// </summary>
        private static readonly string productHashKeyName = "V1";
        private static readonly string productSaltKeyName = "V2";
        private static readonly string KeyName = "ProductVersion";
        /// <summary>
        /// Every method builds its product subkey path as CompanyPath + "\\" + this name.
        /// </summary>
        private string _productName;

        public RegistryLicenseStorage(string productName)
        {
            _productName = productName;
        }

        /// <summary>
        /// Each call replaces both salt and hash with a new pair, so a second call overwrites the
        /// earlier trial date rather than keeping it. The date is hashed as passed, with no
        /// conversion to UTC here.
        /// </summary>
        public void CreateTrial(DateTime now)
        {
            var timeUtc = now;

            // Any failure, such as missing registry access, is swallowed by the empty catch, so
            // the caller cannot tell whether the trial was recorded.
            try
            {
                // Opened read-only because it only checks that the company key exists; the finally
                // closes whichever handle was obtained.
                RegistryKey companyKey = Hive.OpenSubKey(CompanyPath);
                try
                {
                    //If Company registry key doesn't exist on this machine - create it.
                    if (companyKey == null)
                        companyKey = Hive.CreateSubKey(CompanyPath);
                }
                finally
                {
                    if (companyKey != null)
                        companyKey.Close();
                }

                // Opened writable because SetValue below needs write access; a key returned by
                // CreateSubKey is already writable.
                RegistryKey productKey = Hive.OpenSubKey(CompanyPath + "\\" + _productName, true);
                try
                {
                    //If Product registry key doesn't exist on this machine - create it.
                    if (productKey == null)
                        productKey = Hive.CreateSubKey(CompanyPath + "\\" + _productName);

                    //Get salt to hash date.
                    var salt = HashUtils.CreateSalt();

                    //Set value to registry.
                    productKey.SetValue(productSaltKeyName, salt);
                    // The hash is made with the same salt just stored, so GetDaysLeft reads back a
                    // matching pair.
                    productKey.SetValue(productHashKeyName, HashUtils.HashDate(timeUtc, salt));
                }
                finally
                {
                    if (productKey != null)
                        productKey.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns -1 when the registry read throws; otherwise the result is whatever
        /// HashUtils.GetDaysLeft makes of the hash and salt it is given.
        /// </summary>
        public int GetDaysLeft()
        {
            string hash = string.Empty;
            byte[] salt = null;

            try
            {
                // OpenSubKey returns null when the product key is missing; the GetValue call then
                // throws and the catch returns -1.
                using (var productKey = Hive.OpenSubKey(CompanyPath + "\\" + _productName))
                {
                    hash = productKey.GetValue(productHashKeyName, null) as string;
                    // The default string.Empty is not a byte[], so a missing salt becomes null
                    // through as, as does one stored with another type; likewise hash is null
                    // unless stored as a string.
                    salt = productKey.GetValue(productSaltKeyName, string.Empty) as byte[];
                }
            }
            catch
            {
                //Couldn't get trial date to check
                return -1;
            }

            //Calculate days left and return.
            return HashUtils.GetDaysLeft(hash, salt);
        }

        /// <summary>
        /// Returns null when the product key or value is absent, empty, not a string, or not valid
        /// Base64. Example: a stored "QUJD" decodes to bytes 65, 66, 67 and returns "ABC".
        /// </summary>
        public string GetLicenseKey()
        {
            using (RegistryKey productKey = Hive.OpenSubKey(CompanyPath + "\\" + _productName))
            {
                if (productKey == null)
                    return null;

                var key = productKey.GetValue(KeyName) as string;

                if (!string.IsNullOrEmpty(key))
                {
                    try
                    {
                        //Convert from Base64 to the plain license.
                        key = Encoding.ASCII.GetString(Convert.FromBase64String(key));
                    }
                    catch
                    {
                        // Convert.FromBase64String throws FormatException on malformed text; that
                        // case yields null, as if no key were stored.
                        key = null;
                    }

                    return key;
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike CreateTrial there is no catch, so registry errors reach the caller, and a null
        /// key makes Encoding.ASCII.GetBytes throw. Example: "ABC" is stored as "QUJD".
        /// </summary>
        public void SetLicenseKey(string key)
        {
            RegistryKey companyKey = Hive.OpenSubKey(CompanyPath);
            try
            {
                if (companyKey == null)
                    companyKey = Hive.CreateSubKey(CompanyPath);
            }
            finally
            {
                if (companyKey != null)
                    companyKey.Close();
            }

            RegistryKey productKey = Hive.OpenSubKey(CompanyPath + "\\" + _productName, true);
            try
            {
                //If Product registry key doesn't exist on this machine - create it.
                if (productKey == null)
                    productKey = Hive.CreateSubKey(CompanyPath + "\\" + _productName);

                //Convert plain license to Base64.
                var encrypted_key = Convert.ToBase64String(Encoding.ASCII.GetBytes(key));
                // ASCII encoding turns each non-ASCII character into '?', so only ASCII keys come
                // back unchanged from GetLicenseKey.
                productKey.SetValue(KeyName, encrypted_key);
            }
            finally
            {
                if (productKey != null)
                    productKey.Close();
            }
        }
    }
}
