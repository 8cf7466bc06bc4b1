namespace FenmeBex.WorkflowMigrator.MigrateContentTypeWizard
{
    partial class PageSettings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.textListTitle = new System.Windows.Forms.TextBox();
            this.labelListTitle = new System.Windows.Forms.Label();
            this.panelRefreshStatus = new System.Windows.Forms.Panel();
            this.labelRefreshingLists = new System.Windows.Forms.Label();
            this.backgroundWorkerRefresh = new System.ComponentModel.BackgroundWorker();
            this.panelControls = new System.Windows.Forms.Panel();
            this.panelRefreshStatus.SuspendLayout();
            this.panelControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // textListTitle
            // 
            this.textListTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textListTitle.Location = new System.Drawing.Point(95, 0);
            this.textListTitle.MaxLength = 255;
            this.textListTitle.Name = "textListTitle";
            this.textListTitle.Size = new System.Drawing.Size(352, 20);
            this.textListTitle.TabIndex = 7;
            this.textListTitle.TextChanged += new System.EventHandler(this.textListTitle_TextChanged);
            // 
            // labelListTitle
            // 
            this.labelListTitle.AutoSize = true;
            this.labelListTitle.Location = new System.Drawing.Point(3, 3);
            this.labelListTitle.Name = "labelListTitle";
            this.labelListTitle.Size = new System.Drawing.Size(89, 13);
            this.labelListTitle.TabIndex = 6;
            this.labelListTitle.Text = "Content type title:";
            // 
            // panelRefreshStatus
            // 
            this.panelRefreshStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelRefreshStatus.Controls.Add(this.labelRefreshingLists);
            this.panelRefreshStatus.Location = new System.Drawing.Point(23, 344);
            this.panelRefreshStatus.Name = "panelRefreshStatus";
            this.panelRefreshStatus.Size = new System.Drawing.Size(404, 22);
            this.panelRefreshStatus.TabIndex = 10;
            this.panelRefreshStatus.Visible = false;
            // 
            // labelRefreshingLists
            // 
            this.labelRefreshingLists.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelRefreshingLists.BackColor = System.Drawing.SystemColors.Info;
            this.labelRefreshingLists.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelRefreshingLists.Location = new System.Drawing.Point(0, 0);
            this.labelRefreshingLists.Name = "labelRefreshingLists";
            this.labelRefreshingLists.Size = new System.Drawing.Size(401, 20);
            this.labelRefreshingLists.TabIndex = 0;
            this.labelRefreshingLists.Text = "Downloading data from the SfenmeBex website...";
            this.labelRefreshingLists.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // backgroundWorkerRefresh
            // 
            this.backgroundWorkerRefresh.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerRefresh_DoWork);
            this.backgroundWorkerRefresh.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorkerRefresh_RunWorkerCompleted);
            // 
            // panelControls
            // 
            this.panelControls.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panelControls.Controls.Add(this.labelListTitle);
            this.panelControls.Controls.Add(this.textListTitle);
            this.panelControls.Location = new System.Drawing.Point(0, 0);
            this.panelControls.Name = "panelControls";
            this.panelControls.Size = new System.Drawing.Size(450, 369);
            this.panelControls.TabIndex = 11;
            // 
            // PageSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelRefreshStatus);
            this.Controls.Add(this.panelControls);
            this.Description = "Select content type migration options.";
            this.Name = "PageSettings";
            this.Title = "Options";
            this.panelRefreshStatus.ResumeLayout(false);
            this.panelControls.ResumeLayout(false);
            this.panelControls.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.TextBox textListTitle;
        private System.Windows.Forms.Label labelListTitle;
        private System.Windows.Forms.Panel panelRefreshStatus;
        private System.Windows.Forms.Label labelRefreshingLists;
        private System.ComponentModel.BackgroundWorker backgroundWorkerRefresh;
        private System.Windows.Forms.Panel panelControls;
    }
}
