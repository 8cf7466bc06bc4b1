/*
 * Shows the wizard's first page: a single label, plus a description built from a resource format
 * string and the wizard's title.
 */
using System.Windows.Forms;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator.MigrateListWizard
{
    public class PageWelcome : PageBase
    {
        public PageWelcome()
        {
            InitializeComponent();
        }

        public PageWelcome(Wizard wizard)
            : base(wizard)
        {
            InitializeComponent();

            // Wizard.Text is already set when this runs, because the list Wizard constructor
            // assigns Text before it creates this page.
            Description = string.Format(Resources.StrWelcomeMessage, Wizard.Text);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
        	this.labelWelcome = new System.Windows.Forms.Label();
        	this.SuspendLayout();
        	// 
        	// labelWelcome
        	// 
        	this.labelWelcome.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
        	this.labelWelcome.Location = new System.Drawing.Point(14, 4);
        	this.labelWelcome.Name = "labelWelcome";
        	this.labelWelcome.Size = new System.Drawing.Size(403, 237);
        	this.labelWelcome.TabIndex = 1;
        	this.labelWelcome.Text = "This Wizard will help you to copy your lists to different site.";
        	// 
        	// PageWelcome
        	// 
        	this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        	this.Controls.Add(this.labelWelcome);
        	this.Name = "PageWelcome";
        	this.Title = "Welcome";
        	this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Label labelWelcome;
    }
}
