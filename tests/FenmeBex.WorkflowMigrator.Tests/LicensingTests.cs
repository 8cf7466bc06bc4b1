/*
 * Checks trial and key handling: a first load starts a full trial, a trial begun more than
 * TrialDays ago is expired with zero days left, and a key that doesn't verify is reported Invalid
 * and refused by the register dialog. In each test MigratorLicenseFileManager.LoadLicenses runs
 * before MigratorLicenseChecker reads the state.
 */
using System;
using System.Text;
using System.Windows.Forms;
using FenmeBex.DesktopConsole.Licensing;
using Xunit;

namespace FenmeBex.WorkflowMigrator.Tests
{
    /// <summary>
    /// Each test keeps its trial and key under a product key of its own, deleted afterwards, so
    /// the tests leave each other and the user's trial alone.
    /// </summary>
    public class LicensingTests : IDisposable
    {
        private readonly string _product = "LicensingTests " + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            // The false argument lets cleanup pass when a test wrote nothing under its key.
            RegistryLicenseStorage.Hive.DeleteSubKeyTree(RegistryLicenseStorage.CompanyPath + "\\" + _product, false);
        }

        [Fact]
        public void FirstLoadStartsTheFullTrial()
        {
            var manager = new MigratorLicenseFileManager(_product);
            manager.LoadLicenses();

            int daysLeft;
            var checker = new MigratorLicenseChecker(_product);
            Assert.False(checker.IsTrialExpired(out daysLeft));
            // A fresh trial reports the full TrialDays as days left.
            Assert.Equal(HashUtils.TrialDays, daysLeft);
            Assert.Equal(License.Trial, checker.GetLicense(manager));
        }

        [Fact]
        public void TrialStartedLongerAgoThanItsLengthIsExpired()
        {
            // Starting the trial one day beyond its length puts it past expiry, and days left
            // comes back as 0 rather than a negative count.
            new RegistryLicenseStorage(_product).CreateTrial(DateTime.Now.AddDays(-HashUtils.TrialDays - 1));
            new MigratorLicenseFileManager(_product).LoadLicenses();

            int daysLeft;
            Assert.True(new MigratorLicenseChecker(_product).IsTrialExpired(out daysLeft));
            Assert.Equal(0, daysLeft);
        }

        [Fact]
        public void UnsignedKeyIsInvalidAndRegisterRefusesIt()
        {
            // Two base64 parts joined by a dot, the second made of random bytes; the checker
            // reports such a key as Invalid.
            var key = Convert.ToBase64String(Encoding.UTF8.GetBytes("N1;Tester")) + "." + Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            var storage = new RegistryLicenseStorage(_product);
            storage.SetLicenseKey(key);
            var manager = new MigratorLicenseFileManager(_product);
            manager.LoadLicenses();
            Assert.Equal(License.Invalid, new MigratorLicenseChecker(_product).GetLicense(manager));

            using (var dlg = new RegisterDialog(manager))
            {
                dlg.Show();
                // A second made-up key typed into the dialog is refused as well: no OK result, the
                // error string is shown, and the key stored earlier stays in storage.
                dlg.Controls["textKey"].Text = "TjEwO1Rlc3Rlcg==." + Convert.ToBase64String(new byte[256]);
                ((Button)dlg.Controls["buttonRegister"]).PerformClick();

                Assert.NotEqual(DialogResult.OK, dlg.DialogResult);
                Assert.Equal(Properties.Resources.StrRegisterError, dlg.Controls["labelMessage"].Text);
            }
            Assert.Equal(key, storage.GetLicenseKey());
        }
    }
}
