using System.Windows.Forms;
using FenmeBex.WorkflowMigrator.Common.Logging;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator.MigrateWorkflowWizard
{
	/// <summary>
	/// First wizard page. It only shows a greeting and the wizard description.
	/// </summary>
	public class PageWelcome : PageBase
	{
		private System.ComponentModel.IContainer components = null;

		private Label labelWelcome;

		/// <summary>
		/// Parameterless constructor for the designer. It leaves Description unset because no
		/// wizard is available.
		/// </summary>
		public PageWelcome()
		{
			InitializeComponent();
		}

		public PageWelcome(Wizard wizard) : base(wizard)
		{
			InitializeComponent();
			// The welcome resource is a format string whose placeholder receives the wizard name.
			Description = string.Format(Resources.StrWelcomeMessage, Resources.StrMigratorWizard);
		}

		#region Component Designer generated code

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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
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
			this.labelWelcome.TabIndex = 0;
			this.labelWelcome.Text = "This Wizard will help you to copy your workflows to different site.";
			// 
			// PageWelcome
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.labelWelcome);
			this.Name = "PageWelcome";
			this.Size = new System.Drawing.Size(450, 372);
			this.Title = "Welcome";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
