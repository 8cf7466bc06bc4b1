using System;
using System.Security.Cryptography;
using System.Text;
using FenmeBex.DesktopConsole.Licensing;

namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// Tells the licence state from the stored key and the days left of the trial.
    /// </summary>
    public class MigratorLicenseChecker
    {
        /// <summary>
        /// Public half of the key that signs licence keys; the private half is not part of the
        /// program.
        /// </summary>
        private static readonly string PublicKey = "<RSAKeyValue><Modulus>j12R2I6+qTm3/HMwMXbVUi0cR0SeqLZZzNIgnzVDgIkWlwwQ1PKVlnXIE5B9dXp/dOaSvyWb5vBHOtrm0dNQIRdhRp7ogtgLDSUOdOq6XJ/PV5djCztt3MwdNIKgYjP1ElRDgjK6SsruAVcA9Ofw4w9zKMls8dDtlEjb1deh9lNVb33el1ghVRix8KhjpVB4itb0MDphJrwZLkzVx7iosBIuYkSExiYV/E4WHs1hEL6au0KrQarT+Xpt+DWNtUkG1TMKAtwOyDiQJxDoxLH6Iyu0WMTwYNEmkHdSh6CFC6iQV570Z3FY348l+5aLstjGgZxa7vBtKSHVDYMRurZfzQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        private readonly ILicenseStorage _storage;

        public MigratorLicenseChecker()
            : this(Globals.ProductName)
        {
        }

        internal MigratorLicenseChecker(string productName)
        {
            _storage = new RegistryLicenseStorage(productName);
        }

        public License GetLicense(MigratorLicenseFileManager manager)
        {
            if (string.IsNullOrEmpty(manager.LicenseKey))
                return License.Trial;

            return Verify(manager.LicenseKey);
        }

        /// <summary>
        /// A trial that is missing or no longer verifies counts as expired, with no days left.
        /// </summary>
        public bool IsTrialExpired(out int daysLeft)
        {
            daysLeft = Math.Max(0, _storage.GetDaysLeft());
            return daysLeft == 0;
        }

        /// <summary>
        /// A key is "payload.signature", both Base64. The payload starts with the edition name,
        /// followed by ';' and the licensee; the signature over it must check with PublicKey.
        /// </summary>
        internal static License Verify(string key)
        {
            var parts = key.Trim().Split('.');
            if (parts.Length != 2)
                return License.Invalid;

            try
            {
                var payload = Convert.FromBase64String(parts[0]);
                var signature = Convert.FromBase64String(parts[1]);
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.PersistKeyInCsp = false;
                    rsa.FromXmlString(PublicKey);
                    if (!rsa.VerifyData(payload, "SHA256", signature))
                        return License.Invalid;
                }

                var edition = Encoding.UTF8.GetString(payload).Split(';')[0];
                if (Enum.IsDefined(typeof(License), edition))
                {
                    var license = (License)Enum.Parse(typeof(License), edition);
                    if (license > License.Trial)
                        return license;
                }
            }
            catch (FormatException)
            {
            }
            catch (CryptographicException)
            {
            }

            return License.Invalid;
        }
    }
}
