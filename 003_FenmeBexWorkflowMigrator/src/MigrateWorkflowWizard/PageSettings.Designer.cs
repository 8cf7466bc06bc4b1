namespace FenmeBex.WorkflowMigrator.MigrateWorkflowWizard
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
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.comboHistoryList = new System.Windows.Forms.ComboBox();
			this.labelHistoryListText = new System.Windows.Forms.Label();
			this.comboTasksList = new System.Windows.Forms.ComboBox();
			this.labelTasksListText = new System.Windows.Forms.Label();
			this.comboAssociatedList = new System.Windows.Forms.ComboBox();
			this.labelAssociatedList = new System.Windows.Forms.Label();
			this.panelControls = new System.Windows.Forms.TableLayoutPanel();
			this.groupReusable = new System.Windows.Forms.GroupBox();
			this.buttonContentType = new System.Windows.Forms.Button();
			this.comboContentType = new System.Windows.Forms.ComboBox();
			this.radioNewContentType = new System.Windows.Forms.RadioButton();
			this.radioUseExisting = new System.Windows.Forms.RadioButton();
			this.radioCopyContentType = new System.Windows.Forms.RadioButton();
			this.checkStartOnCreate = new System.Windows.Forms.CheckBox();
			this.checkStartOnChange = new System.Windows.Forms.CheckBox();
			this.checkStartManual = new System.Windows.Forms.CheckBox();
			this.labelWorkflowName = new System.Windows.Forms.Label();
			this.textWorkflowName = new System.Windows.Forms.TextBox();
			this.labelRefreshingLists = new System.Windows.Forms.Label();
			this.panelRefreshStatus = new System.Windows.Forms.Panel();
			this.labelClickNext = new System.Windows.Forms.Label();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this._tableTaskList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._tableHistoryList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._tableAssociationList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._tableContentType)).BeginInit();
			this.panelControls.SuspendLayout();
			this.groupReusable.SuspendLayout();
			this.panelRefreshStatus.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// comboHistoryList
			// 
			this.comboHistoryList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.comboHistoryList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboHistoryList.FormattingEnabled = true;
			this.comboHistoryList.Location = new System.Drawing.Point(3, 55);
			this.comboHistoryList.Name = "comboHistoryList";
			this.comboHistoryList.Size = new System.Drawing.Size(407, 21);
			this.comboHistoryList.Sorted = true;
			this.comboHistoryList.TabIndex = 1;
			// 
			// labelHistoryListText
			// 
			this.labelHistoryListText.AutoSize = true;
			this.labelHistoryListText.Location = new System.Drawing.Point(3, 39);
			this.labelHistoryListText.Name = "labelHistoryListText";
			this.labelHistoryListText.Size = new System.Drawing.Size(103, 13);
			this.labelHistoryListText.TabIndex = 0;
			this.labelHistoryListText.Text = "Workflow history list:";
			// 
			// comboTasksList
			// 
			this.comboTasksList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.comboTasksList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboTasksList.FormattingEnabled = true;
			this.comboTasksList.Location = new System.Drawing.Point(3, 95);
			this.comboTasksList.Name = "comboTasksList";
			this.comboTasksList.Size = new System.Drawing.Size(407, 21);
			this.comboTasksList.Sorted = true;
			this.comboTasksList.TabIndex = 3;
			// 
			// labelTasksListText
			// 
			this.labelTasksListText.AutoSize = true;
			this.labelTasksListText.Location = new System.Drawing.Point(3, 79);
			this.labelTasksListText.Name = "labelTasksListText";
			this.labelTasksListText.Size = new System.Drawing.Size(49, 13);
			this.labelTasksListText.TabIndex = 2;
			this.labelTasksListText.Text = "Task list:";
			// 
			// comboAssociatedList
			// 
			this.comboAssociatedList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.comboAssociatedList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboAssociatedList.FormattingEnabled = true;
			this.comboAssociatedList.Location = new System.Drawing.Point(3, 135);
			this.comboAssociatedList.Name = "comboAssociatedList";
			this.comboAssociatedList.Size = new System.Drawing.Size(407, 21);
			this.comboAssociatedList.Sorted = true;
			this.comboAssociatedList.TabIndex = 5;
			// 
			// labelAssociatedList
			// 
			this.labelAssociatedList.AutoSize = true;
			this.labelAssociatedList.Location = new System.Drawing.Point(3, 119);
			this.labelAssociatedList.Name = "labelAssociatedList";
			this.labelAssociatedList.Size = new System.Drawing.Size(157, 13);
			this.labelAssociatedList.TabIndex = 4;
			this.labelAssociatedList.Text = "Associate workflow with this list:";
			// 
			// panelControls
			// 
			this.panelControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.panelControls.Controls.Add(this.groupReusable, 0, 8);
			this.panelControls.Controls.Add(this.comboAssociatedList, 0, 7);
			this.panelControls.Controls.Add(this.labelTasksListText, 0, 4);
			this.panelControls.Controls.Add(this.labelAssociatedList, 0, 6);
			this.panelControls.Controls.Add(this.comboTasksList, 0, 5);
			this.panelControls.Controls.Add(this.comboHistoryList, 0, 3);
			this.panelControls.Controls.Add(this.labelHistoryListText, 0, 2);
			this.panelControls.Controls.Add(this.checkStartOnCreate, 0, 10);
			this.panelControls.Controls.Add(this.checkStartOnChange, 0, 11);
			this.panelControls.Controls.Add(this.checkStartManual, 0, 9);
			this.panelControls.Controls.Add(this.labelWorkflowName, 0, 0);
			this.panelControls.Controls.Add(this.textWorkflowName, 0, 1);
			this.panelControls.Location = new System.Drawing.Point(15, 0);
			this.panelControls.Margin = new System.Windows.Forms.Padding(0);
			this.panelControls.Name = "panelControls";
			this.panelControls.Padding = new System.Windows.Forms.Padding(0, 0, 10, 5);
			this.panelControls.RowCount = 13;
			this.panelControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.panelControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.panelControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.panelControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.panelControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.panelControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.panelControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.panelControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.panelControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.panelControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.panelControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.panelControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.panelControls.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.panelControls.Size = new System.Drawing.Size(423, 344);
			this.panelControls.TabIndex = 0;
			// 
			// groupReusable
			// 
			this.groupReusable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.groupReusable.Controls.Add(this.buttonContentType);
			this.groupReusable.Controls.Add(this.comboContentType);
			this.groupReusable.Controls.Add(this.radioNewContentType);
			this.groupReusable.Controls.Add(this.radioUseExisting);
			this.groupReusable.Controls.Add(this.radioCopyContentType);
			this.groupReusable.Location = new System.Drawing.Point(3, 162);
			this.groupReusable.Name = "groupReusable";
			this.groupReusable.Size = new System.Drawing.Size(407, 116);
			this.groupReusable.TabIndex = 6;
			this.groupReusable.TabStop = false;
			this.groupReusable.Text = "Reusable Workflow Content Type";
			// 
			// buttonContentType
			// 
			this.buttonContentType.Enabled = false;
			this.buttonContentType.Location = new System.Drawing.Point(325, 86);
			this.buttonContentType.Name = "buttonContentType";
			this.buttonContentType.Size = new System.Drawing.Size(76, 23);
			this.buttonContentType.TabIndex = 4;
			this.buttonContentType.Text = "Browse...";
			this.buttonContentType.UseVisualStyleBackColor = true;
			this.buttonContentType.Click += new System.EventHandler(this.buttonContentType_Click);
			// 
			// comboContentType
			// 
			this.comboContentType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.comboContentType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboContentType.Enabled = false;
			this.comboContentType.FormattingEnabled = true;
			this.comboContentType.Location = new System.Drawing.Point(26, 87);
			this.comboContentType.Name = "comboContentType";
			this.comboContentType.Size = new System.Drawing.Size(293, 21);
			this.comboContentType.Sorted = true;
			this.comboContentType.TabIndex = 3;
			// 
			// radioNewContentType
			// 
			this.radioNewContentType.AutoSize = true;
			this.radioNewContentType.Location = new System.Drawing.Point(6, 65);
			this.radioNewContentType.Name = "radioNewContentType";
			this.radioNewContentType.Size = new System.Drawing.Size(193, 17);
			this.radioNewContentType.TabIndex = 2;
			this.radioNewContentType.TabStop = true;
			this.radioNewContentType.Text = "Specify new workflow content type:";
			this.radioNewContentType.UseVisualStyleBackColor = true;
			this.radioNewContentType.CheckedChanged += new System.EventHandler(this.radioNewContentType_CheckedChanged);
			// 
			// radioUseExisting
			// 
			this.radioUseExisting.AutoSize = true;
			this.radioUseExisting.Location = new System.Drawing.Point(6, 42);
			this.radioUseExisting.Name = "radioUseExisting";
			this.radioUseExisting.Size = new System.Drawing.Size(282, 17);
			this.radioUseExisting.TabIndex = 1;
			this.radioUseExisting.TabStop = true;
			this.radioUseExisting.Text = "Do not copy content type, report error if it doesn\'t exist.";
			this.radioUseExisting.UseVisualStyleBackColor = true;
			// 
			// radioCopyContentType
			// 
			this.radioCopyContentType.AutoSize = true;
			this.radioCopyContentType.Checked = true;
			this.radioCopyContentType.Location = new System.Drawing.Point(6, 19);
			this.radioCopyContentType.Name = "radioCopyContentType";
			this.radioCopyContentType.Size = new System.Drawing.Size(285, 17);
			this.radioCopyContentType.TabIndex = 0;
			this.radioCopyContentType.TabStop = true;
			this.radioCopyContentType.Text = "Copy workflow content type to the target site if needed.";
			this.radioCopyContentType.UseVisualStyleBackColor = true;
			// 
			// checkStartOnCreate
			// 
			this.checkStartOnCreate.AutoSize = true;
			this.checkStartOnCreate.Location = new System.Drawing.Point(3, 307);
			this.checkStartOnCreate.Name = "checkStartOnCreate";
			this.checkStartOnCreate.Size = new System.Drawing.Size(313, 17);
			this.checkStartOnCreate.TabIndex = 8;
			this.checkStartOnCreate.Text = "Allow to start workflow automatically when an item is created.";
			this.checkStartOnCreate.UseVisualStyleBackColor = true;
			this.checkStartOnCreate.CheckedChanged += new System.EventHandler(this.checkStartOnCreation_CheckedChanged);
			// 
			// checkStartOnChange
			// 
			this.checkStartOnChange.AutoSize = true;
			this.checkStartOnChange.Location = new System.Drawing.Point(3, 330);
			this.checkStartOnChange.Name = "checkStartOnChange";
			this.checkStartOnChange.Size = new System.Drawing.Size(319, 14);
			this.checkStartOnChange.TabIndex = 9;
			this.checkStartOnChange.Text = "Allow to start workflow automatically when an item is changed.";
			this.checkStartOnChange.UseVisualStyleBackColor = true;
			this.checkStartOnChange.CheckedChanged += new System.EventHandler(this.checkStartOnModified_CheckedChanged);
			// 
			// checkStartManual
			// 
			this.checkStartManual.AutoSize = true;
			this.checkStartManual.Location = new System.Drawing.Point(3, 284);
			this.checkStartManual.Name = "checkStartManual";
			this.checkStartManual.Size = new System.Drawing.Size(224, 17);
			this.checkStartManual.TabIndex = 7;
			this.checkStartManual.Text = "Allow this workflow to be manually started.";
			this.checkStartManual.UseVisualStyleBackColor = true;
			this.checkStartManual.CheckedChanged += new System.EventHandler(this.checkStartManual_CheckedChanged);
			// 
			// labelWorkflowName
			// 
			this.labelWorkflowName.AutoSize = true;
			this.labelWorkflowName.Location = new System.Drawing.Point(3, 0);
			this.labelWorkflowName.Name = "labelWorkflowName";
			this.labelWorkflowName.Size = new System.Drawing.Size(84, 13);
			this.labelWorkflowName.TabIndex = 10;
			this.labelWorkflowName.Text = "Workflow name:";
			// 
			// textWorkflowName
			// 
			this.textWorkflowName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.textWorkflowName.Location = new System.Drawing.Point(3, 16);
			this.textWorkflowName.MaxLength = 255;
			this.textWorkflowName.Name = "textWorkflowName";
			this.textWorkflowName.Size = new System.Drawing.Size(407, 20);
			this.textWorkflowName.TabIndex = 11;
			// 
			// labelRefreshingLists
			// 
			this.labelRefreshingLists.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.labelRefreshingLists.BackColor = System.Drawing.SystemColors.Info;
			this.labelRefreshingLists.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelRefreshingLists.Location = new System.Drawing.Point(0, 0);
			this.labelRefreshingLists.Name = "labelRefreshingLists";
			this.labelRefreshingLists.Size = new System.Drawing.Size(405, 20);
			this.labelRefreshingLists.TabIndex = 0;
			this.labelRefreshingLists.Text = "Downloading data from the SfenmeBex website...";
			this.labelRefreshingLists.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panelRefreshStatus
			// 
			this.panelRefreshStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.panelRefreshStatus.Controls.Add(this.labelRefreshingLists);
			this.panelRefreshStatus.Location = new System.Drawing.Point(20, 347);
			this.panelRefreshStatus.Name = "panelRefreshStatus";
			this.panelRefreshStatus.Size = new System.Drawing.Size(408, 22);
			this.panelRefreshStatus.TabIndex = 8;
			// 
			// labelClickNext
			// 
			this.labelClickNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.labelClickNext.AutoSize = true;
			this.labelClickNext.Location = new System.Drawing.Point(18, 352);
			this.labelClickNext.Name = "labelClickNext";
			this.labelClickNext.Size = new System.Drawing.Size(225, 13);
			this.labelClickNext.TabIndex = 9;
			this.labelClickNext.Text = "Click Next to copy workflows to the target site.";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// PageSettings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelRefreshStatus);
			this.Controls.Add(this.panelControls);
			this.Controls.Add(this.labelClickNext);
			this.Description = "Select lists associated with workflow.";
			this.Name = "PageSettings";
			this.Padding = new System.Windows.Forms.Padding(17, 0, 20, 0);
			this.Title = "Options";
			((System.ComponentModel.ISupportInitialize)(this._tableTaskList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._tableHistoryList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._tableAssociationList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._tableContentType)).EndInit();
			this.panelControls.ResumeLayout(false);
			this.panelControls.PerformLayout();
			this.groupReusable.ResumeLayout(false);
			this.groupReusable.PerformLayout();
			this.panelRefreshStatus.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.ComboBox comboHistoryList;
        private System.Windows.Forms.Label labelHistoryListText;
        private System.Windows.Forms.ComboBox comboTasksList;
        private System.Windows.Forms.Label labelTasksListText;
        private System.Windows.Forms.ComboBox comboAssociatedList;
        private System.Windows.Forms.Label labelAssociatedList;
		private System.Windows.Forms.TableLayoutPanel panelControls;
		private System.Windows.Forms.Label labelRefreshingLists;
		private System.Windows.Forms.Panel panelRefreshStatus;
		private System.Windows.Forms.GroupBox groupReusable;
		private System.Windows.Forms.ComboBox comboContentType;
		private System.Windows.Forms.RadioButton radioNewContentType;
		private System.Windows.Forms.RadioButton radioUseExisting;
		private System.Windows.Forms.RadioButton radioCopyContentType;
		private System.Windows.Forms.Label labelClickNext;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.Button buttonContentType;
		private System.Windows.Forms.CheckBox checkStartOnCreate;
		private System.Windows.Forms.CheckBox checkStartOnChange;
		private System.Windows.Forms.CheckBox checkStartManual;
		private System.Windows.Forms.Label labelWorkflowName;
		private System.Windows.Forms.TextBox textWorkflowName;
	}
}
