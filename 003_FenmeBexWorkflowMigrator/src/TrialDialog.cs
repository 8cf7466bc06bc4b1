/*
 * Trial notice shown as a modal dialog. The constructor sets the days-left text and relabels the
 * Cancel button according to whether the trial has expired. Register opens RegisterDialog on the
 * shared license file manager. This dialog closes with OK only when a fresh license check
 * afterwards reports more than a trial.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// Shows the days left of the trial or its expiry. Register closes it with OK once a key
    /// verifies; Continue (Exit once expired) closes it with Cancel.
    /// </summary>
    public class TrialDialog : Form
    {
        /// <summary>
        /// Handed both to RegisterDialog and to the license check that runs after it.
        /// </summary>
        private MigratorLicenseFileManager _manager;
        private PictureBox pictureIcon;
        private Label labelProduct;
        private Label labelDaysLeft;
        private Label labelPurchase;
        private Button buttonRegister;
        private Button buttonContinue;

        public TrialDialog(bool isExpired, int daysLeft, MigratorLicenseFileManager manager)
        {
            _manager = manager;
            InitializeComponent();
            this.Icon = Resources.MainIcon;
            this.pictureIcon.Image = new Icon(Resources.MainIcon, 32, 32).ToBitmap();
            // The days-left resource is a format string that takes daysLeft as its first argument.
            this.labelDaysLeft.Text = isExpired ? Resources.StrExpired : string.Format(Resources.StrDaysLeft, daysLeft);
            this.buttonContinue.Text = isExpired ? Resources.StrExit : "&Continue";
        }

        private void buttonRegister_Click(object sender, EventArgs e)
        {
            using (var dlg = new RegisterDialog(_manager))
            {
                // An OK from RegisterDialog is not enough on its own. The license is read again
                // and must rank above License.Trial; otherwise this dialog stays open.
                if (dlg.ShowDialog(this) == DialogResult.OK && new MigratorLicenseChecker().GetLicense(_manager) > License.Trial)
                {
                    DialogResult = DialogResult.OK;
                }
            }
        }

        private void InitializeComponent()
        {
            this.pictureIcon = new PictureBox();
            this.labelProduct = new Label();
            this.labelDaysLeft = new Label();
            this.labelPurchase = new Label();
            this.buttonRegister = new Button();
            this.buttonContinue = new Button();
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
            this.labelProduct.Text = Resources.StrLicenseTrial;
            // 
            // labelDaysLeft
            // 
            this.labelDaysLeft.AutoSize = true;
            this.labelDaysLeft.Location = new Point(56, 34);
            this.labelDaysLeft.Name = "labelDaysLeft";
            // 
            // labelPurchase
            // 
            this.labelPurchase.Location = new Point(56, 58);
            this.labelPurchase.Name = "labelPurchase";
            this.labelPurchase.Size = new Size(330, 32);
            this.labelPurchase.Text = Resources.StrPurchaseAndRegistration;
            // 
            // buttonRegister
            // 
            this.buttonRegister.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonRegister.Location = new Point(230, 98);
            this.buttonRegister.Name = "buttonRegister";
            this.buttonRegister.Size = new Size(75, 23);
            this.buttonRegister.TabIndex = 0;
            this.buttonRegister.Text = Resources.StrRegister;
            this.buttonRegister.UseVisualStyleBackColor = true;
            this.buttonRegister.Click += new EventHandler(this.buttonRegister_Click);
            // 
            // buttonContinue
            // 
            this.buttonContinue.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonContinue.DialogResult = DialogResult.Cancel;
            this.buttonContinue.Location = new Point(311, 98);
            this.buttonContinue.Name = "buttonContinue";
            this.buttonContinue.Size = new Size(75, 23);
            this.buttonContinue.TabIndex = 1;
            this.buttonContinue.UseVisualStyleBackColor = true;
            // 
            // TrialDialog
            // 
            this.CancelButton = this.buttonContinue;
            this.ClientSize = new Size(398, 133);
            this.Controls.Add(this.pictureIcon);
            this.Controls.Add(this.labelProduct);
            this.Controls.Add(this.labelDaysLeft);
            this.Controls.Add(this.labelPurchase);
            this.Controls.Add(this.buttonRegister);
            this.Controls.Add(this.buttonContinue);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrialDialog";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = Globals.ProductName;
            ((System.ComponentModel.ISupportInitialize)(this.pictureIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
