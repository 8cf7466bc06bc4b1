/*
 * Shows a fixed-size about box with the product icon, the version of the running assembly and the
 * licence edition. A verified licence shows only its edition. Any other result shows the trial
 * label and either the expired text or the days left.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// Shows the product with its edition, the version and, during the trial, the days left.
    /// </summary>
    public class AboutDialog : Form
    {
        private PictureBox pictureIcon;
        private Label labelProduct;
        private Label labelVersion;
        private Label labelLicense;
        private Button buttonOk;

        public AboutDialog(MigratorLicenseFileManager manager)
        {
            InitializeComponent();
            this.Icon = Resources.MainIcon;
            this.pictureIcon.Image = new Icon(Resources.MainIcon, 32, 32).ToBitmap();
            this.labelVersion.Text = Resources.StrVersion + " " + Assembly.GetExecutingAssembly().GetName().Version;

            var checker = new MigratorLicenseChecker();
            // The licence label is set only in the trial branch, so it stays blank for the
            // licensed editions.
            switch (checker.GetLicense(manager))
            {
                case License.N1:
                    labelProduct.Text = Resources.StrLicenseN1;
                    break;
                case License.N5:
                    labelProduct.Text = Resources.StrLicenseN5;
                    break;
                case License.N10:
                    labelProduct.Text = Resources.StrLicenseN10;
                    break;
                case License.Corporate:
                    labelProduct.Text = Resources.StrLicenseCorporate;
                    break;
                default:
                    // A stored key that does not verify leaves the program in its trial.
                    int daysLeft;
                    labelProduct.Text = Resources.StrLicenseTrial;
                    // daysLeft is read only when the trial has not expired, giving text such as
                    // the StrDaysLeft format filled with 12.
                    labelLicense.Text = checker.IsTrialExpired(out daysLeft) ? Resources.StrExpired : string.Format(Resources.StrDaysLeft, daysLeft);
                    break;
            }
        }

        /// <summary>
        /// Sets up the layout by hand: labels start at x 56, beside the 32-pixel icon, and OK
        /// serves as both the accept and the cancel button.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureIcon = new PictureBox();
            this.labelProduct = new Label();
            this.labelVersion = new Label();
            this.labelLicense = new Label();
            this.buttonOk = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureIcon
            // 
            this.pictureIcon.Location = new Point(12, 12);
            this.pictureIcon.Name = "pictureIcon";
            this.pictureIcon.Size = new Size(32, 32);
            // 
            // labelProduct
            // 
            this.labelProduct.AutoSize = true;
            this.labelProduct.Font = new Font(this.Font, FontStyle.Bold);
            this.labelProduct.Location = new Point(56, 12);
            this.labelProduct.Name = "labelProduct";
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new Point(56, 34);
            this.labelVersion.Name = "labelVersion";
            // 
            // labelLicense
            // 
            this.labelLicense.AutoSize = true;
            this.labelLicense.Location = new Point(56, 56);
            this.labelLicense.Name = "labelLicense";
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(311, 86);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 0;
            this.buttonOk.Text = Resources.StrOK;
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // AboutDialog
            // 
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonOk;
            this.ClientSize = new Size(398, 121);
            this.Controls.Add(this.pictureIcon);
            this.Controls.Add(this.labelProduct);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelLicense);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Resources.StrAbout;
            ((System.ComponentModel.ISupportInitialize)(this.pictureIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
