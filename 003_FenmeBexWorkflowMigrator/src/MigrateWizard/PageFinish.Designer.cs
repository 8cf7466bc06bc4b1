namespace FenmeBex.WorkflowMigrator.MigrateWizard
{
    partial class PageFinish
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelFinishText = new System.Windows.Forms.Label();
            this.checkOpenLogFile = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // labelFinishText
            // 
            this.labelFinishText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelFinishText.Location = new System.Drawing.Point(14, 4);
            this.labelFinishText.Name = "labelFinishText";
            this.labelFinishText.Size = new System.Drawing.Size(413, 191);
            this.labelFinishText.TabIndex = 0;
            this.labelFinishText.Text = "label1";
            // 
            // checkOpenLogFile
            // 
            this.checkOpenLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkOpenLogFile.AutoSize = true;
            this.checkOpenLogFile.Location = new System.Drawing.Point(23, 352);
            this.checkOpenLogFile.Name = "checkOpenLogFile";
            this.checkOpenLogFile.Size = new System.Drawing.Size(82, 17);
            this.checkOpenLogFile.TabIndex = 1;
            this.checkOpenLogFile.Text = "View log file";
            this.checkOpenLogFile.UseVisualStyleBackColor = true;
            // 
            // PageFinish
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkOpenLogFile);
            this.Controls.Add(this.labelFinishText);
            this.Name = "PageFinish";
            this.Size = new System.Drawing.Size(450, 372);
            this.Title = "Completion";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelFinishText;
        private System.Windows.Forms.CheckBox checkOpenLogFile;
    }
}
