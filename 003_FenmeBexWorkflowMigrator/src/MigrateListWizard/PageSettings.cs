/*
 * Options page of the list migration wizard, built around the first selected list. On activation a
 * background worker creates ListItemUploadOptions for the wizard's target context, or keeps the
 * existing ones if the URL is unchanged. The completion handler then copies those options into the
 * title box and checkboxes. On leaving, the controls are written back. Moving forward then
 * replaces the wizard's initial actions with either the list action or a content-type action that
 * chains to it. The page is valid only with options, a non-empty title and an idle worker.
 */
namespace FenmeBex.WorkflowMigrator.MigrateListWizard {
	using FenmeBex.WorkflowManagement;
	using FenmeBex.WorkflowManagement.ContentTypes;
	using FenmeBex.WorkflowManagement.Lists;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;

	using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
	using FenmeBex.WorkflowMigrator.MigrateWorkflowWizard;
	using PelriRia.ExchangeSearch.Controls;
	using _Resources = FenmeBex.WorkflowMigrator.Properties.Resources;

	public class PageSettings : PageBase {

		private IContainer components;
		private Panel panelRefreshStatus;
		private Label labelRefreshingLists;
		private BackgroundWorker backgroundWorkerRefresh;
		private Panel panelControls;
		private CheckBox checkCopyAttachments;
		private CheckBox checkCopyReusableWorkflows;
		private CheckBox checkCopyListWorkflows;
		private CheckBox checkCopyContentTypes;
		private CheckBox checkCopyListItems;
		private TextBox textListTitle;
		private Label labelListTitle;

		public PageSettings() {
			this.InitializeComponent();
		}

		public PageSettings(Wizard wizard)
			: base(wizard) {
			this.InitializeComponent();
		}

		/// <summary>
		/// Because the worker's busy state counts here, ValidatePage is called again once the
		/// refresh completes.
		/// </summary>
		public override bool IsDataValid {
			get {
				if (this.Options == null) return false;
				if (String.IsNullOrEmpty(this.textListTitle.Text)) return false;
				if (this.backgroundWorkerRefresh.IsBusy) return false;
				return base.IsDataValid;
			}
		}

		public ListItemUploadOptions Options { get; private set; }

		protected ListItem Item {
			// Only the first entry of the wizard's list selection is migrated by this page.
			get { return this.Wizard.ListItems[0]; }
		}

		public override void Activated() {
			base.Activated();
			this.BeginRefreshData();
		}

		public override bool Deactivated() {
			// Runs on every deactivation, backward as well as forward, so edits survive stepping
			// back; with null options nothing is saved.
			this.UpdateOptions();
			if (this.Wizard.MoveForward) {
				// Clear any previously added migration actions (for user to step backwards and change target site)
				this.Wizard.PageActions.ClearInitialActions();
				// One keeper instance is handed to the content-type action, the list action and
				// through it to the workflow actions, so they share one place for overwrite
				// choices.
				OverwriteOptionKeeper fenmeBexContentTypeKeeper = new OverwriteOptionKeeper(this.Wizard, true);
				// Build a migration action for the current list
				ActionMigrateList actionMigrateList = new ActionMigrateList(
					this.Item,
					fenmeBexContentTypeKeeper,
					this.Options,
					this.Wizard.IsLicensed
				);
				// Content types go first with existing ones skipped and the list action queued
				// after them, so the list is uploaded only once that action has run.
				if (this.Options.IsCopyContentTypes) {
						ContentTypeUploadOptions ctOptions = new ContentTypeUploadOptions(this.Options.TargetSiteContext, this.Options.LogFile);
						ctOptions.IsCloneContextNeeded = true;
						ctOptions.AlreadyExistsAction = MigrationItemAlreadyExists.Skip;
						MigrateContentTypeWizard.ActionMigrateContentType actionMigrateContentType = new MigrateContentTypeWizard.ActionMigrateContentType(this.Item, ctOptions, this.Wizard.IsLicensed);
						actionMigrateContentType.Keeper = fenmeBexContentTypeKeeper;
						// List is the next action to perform
						actionMigrateContentType.NextActions = new PageActionBase[] { actionMigrateList };
						this.Wizard.PageActions.AddInitialAction(actionMigrateContentType);
				} else {
					this.Wizard.PageActions.AddInitialAction(actionMigrateList);
				}
			}
			return base.Deactivated();
		}

		private void backgroundWorkerRefresh_DoWork(object sender, DoWorkEventArgs e) {
			// Runs off the UI thread; options are rebuilt only when none exist or the target URL
			// changed, so settings edited earlier for the same site are kept.
			if (this.Options == null || this.Options.TargetSiteContext.Url != this.Wizard.TargetClientContext.Url) {
				this.Options = new ListItemUploadOptions(this.Wizard.TargetClientContext.Clone() as ClientContextEx, this.Item.Title, this.Wizard.LogFile);
			}
		}

		private void backgroundWorkerRefresh_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
			// A failed refresh is shown and drops the options, so the page stays invalid until a
			// later refresh succeeds.
			if (e.Error != null) {
				this.Options = null;
				MessageBox.Show(this, e.Error.Message, this.Wizard.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			this.UpdateControls();
			this.panelControls.Enabled = true;
			this.panelRefreshStatus.Visible = false;
			this.Wizard.ValidatePage(this);
		}

		private void BeginRefreshData() {
			// A second activation during a refresh is ignored and relies on the running refresh to
			// finish.
			if (this.backgroundWorkerRefresh.IsBusy) return;
			this.panelControls.Enabled = false;
			this.panelRefreshStatus.Visible = true;
			// This validation runs before the worker starts, so it sees the old options and title;
			// the completion handler validates again.
			this.Wizard.ValidatePage(this);
			this.backgroundWorkerRefresh.RunWorkerAsync();
		}

		private void checkCopyListItems_CheckedChanged(object sender, EventArgs e) {
			// Attachments follow list items: unchecking list items disables and clears
			// attachments, and checking re-enables and checks it.
			this.checkCopyAttachments.Enabled = this.checkCopyListItems.Checked;
			this.checkCopyAttachments.Checked = this.checkCopyAttachments.Enabled;
		}

		private void textListTitle_TextChanged(object sender, EventArgs e) {
			this.Wizard.ValidatePage(this);
		}

		private void UpdateControls() {
			if (this.Options == null) return;
			this.textListTitle.Text = this.Options.NewListTitle;
			// List items are set before attachments because changing list items fires the handler
			// that resets attachments; the next line then restores the stored value.
			this.checkCopyListItems.Checked = this.Options.IsCopyListItems;
			this.checkCopyAttachments.Checked = this.Options.IsCopyAttachments;
			this.checkCopyContentTypes.Checked = this.Options.IsCopyContentTypes;
			this.checkCopyListWorkflows.Checked = this.Options.IsCopyListWorkflows;
			this.checkCopyReusableWorkflows.Checked = this.Options.IsCopyReusableWorkflows;
		}

		private void UpdateOptions() {
			if (this.Options == null) return;
			this.Options.NewListTitle = this.textListTitle.Text;
			this.Options.IsCopyListItems = this.checkCopyListItems.Checked;
			this.Options.IsCopyAttachments = this.checkCopyAttachments.Checked;
			this.Options.IsCopyContentTypes = this.checkCopyContentTypes.Checked;
			this.Options.IsCopyListWorkflows = this.checkCopyListWorkflows.Checked;
			this.Options.IsCopyReusableWorkflows = this.checkCopyReusableWorkflows.Checked;
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (this.components != null)) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout; it also attaches the worker's DoWork and RunWorkerCompleted handlers
		/// and the title and list-item change handlers, and starts the refresh panel hidden.
		/// </summary>
		private void InitializeComponent() {
			this.panelRefreshStatus = new Panel();
			this.labelRefreshingLists = new Label();
			this.backgroundWorkerRefresh = new BackgroundWorker();
			this.panelControls = new Panel();
			this.checkCopyAttachments = new CheckBox();
			this.checkCopyReusableWorkflows = new CheckBox();
			this.checkCopyListWorkflows = new CheckBox();
			this.checkCopyContentTypes = new CheckBox();
			this.checkCopyListItems = new CheckBox();
			this.textListTitle = new TextBox();
			this.labelListTitle = new Label();
			this.panelRefreshStatus.SuspendLayout();
			this.panelControls.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelRefreshStatus
			// 
			this.panelRefreshStatus.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
			this.panelRefreshStatus.Controls.Add(this.labelRefreshingLists);
			this.panelRefreshStatus.Location = new Point(23, 347);
			this.panelRefreshStatus.Name = "panelRefreshStatus";
			this.panelRefreshStatus.Size = new Size(404, 22);
			this.panelRefreshStatus.TabIndex = 9;
			this.panelRefreshStatus.Visible = false;
			// 
			// labelRefreshingLists
			// 
			this.labelRefreshingLists.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
			this.labelRefreshingLists.BackColor = SystemColors.Info;
			this.labelRefreshingLists.BorderStyle = BorderStyle.FixedSingle;
			this.labelRefreshingLists.Location = new Point(0, 0);
			this.labelRefreshingLists.Name = "labelRefreshingLists";
			this.labelRefreshingLists.Size = new Size(401, 20);
			this.labelRefreshingLists.TabIndex = 0;
			this.labelRefreshingLists.Text = "Downloading data from the SfenmeBex website...";
			this.labelRefreshingLists.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// backgroundWorkerRefresh
			// 
			this.backgroundWorkerRefresh.DoWork += new DoWorkEventHandler(this.backgroundWorkerRefresh_DoWork);
			this.backgroundWorkerRefresh.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.backgroundWorkerRefresh_RunWorkerCompleted);
			// 
			// panelControls
			// 
			this.panelControls.Controls.Add(this.checkCopyAttachments);
			this.panelControls.Controls.Add(this.checkCopyReusableWorkflows);
			this.panelControls.Controls.Add(this.checkCopyListWorkflows);
			this.panelControls.Controls.Add(this.checkCopyContentTypes);
			this.panelControls.Controls.Add(this.checkCopyListItems);
			this.panelControls.Controls.Add(this.textListTitle);
			this.panelControls.Controls.Add(this.labelListTitle);
			this.panelControls.Location = new Point(15, 0);
			this.panelControls.Name = "panelControls";
			this.panelControls.Size = new Size(430, 338);
			this.panelControls.TabIndex = 10;
			// 
			// checkCopyAttachments
			// 
			this.checkCopyAttachments.AutoSize = true;
			this.checkCopyAttachments.Location = new Point(25, 64);
			this.checkCopyAttachments.Name = "checkCopyAttachments";
			this.checkCopyAttachments.Size = new Size(148, 17);
			this.checkCopyAttachments.TabIndex = 3;
			this.checkCopyAttachments.Text = "Copy list item attachments";
			this.checkCopyAttachments.UseVisualStyleBackColor = true;
			// 
			// checkCopyReusableWorkflows
			// 
			this.checkCopyReusableWorkflows.AutoSize = true;
			this.checkCopyReusableWorkflows.Location = new Point(6, 133);
			this.checkCopyReusableWorkflows.Name = "checkCopyReusableWorkflows";
			this.checkCopyReusableWorkflows.Size = new Size(197, 17);
			this.checkCopyReusableWorkflows.TabIndex = 6;
			this.checkCopyReusableWorkflows.Text = "Copy associated reusable workflows";
			this.checkCopyReusableWorkflows.UseVisualStyleBackColor = true;
			// 
			// checkCopyListWorkflows
			// 
			this.checkCopyListWorkflows.AutoSize = true;
			this.checkCopyListWorkflows.Location = new Point(6, 110);
			this.checkCopyListWorkflows.Name = "checkCopyListWorkflows";
			this.checkCopyListWorkflows.Size = new Size(169, 17);
			this.checkCopyListWorkflows.TabIndex = 5;
			this.checkCopyListWorkflows.Text = "Copy associated list workflows";
			this.checkCopyListWorkflows.UseVisualStyleBackColor = true;
			// 
			// checkCopyContentTypes
			// 
			this.checkCopyContentTypes.AutoSize = true;
			this.checkCopyContentTypes.Location = new Point(6, 87);
			this.checkCopyContentTypes.Name = "checkCopyContentTypes";
			this.checkCopyContentTypes.Size = new Size(171, 17);
			this.checkCopyContentTypes.TabIndex = 4;
			this.checkCopyContentTypes.Text = "Copy associated content types";
			this.checkCopyContentTypes.UseVisualStyleBackColor = true;
			// 
			// checkCopyListItems
			// 
			this.checkCopyListItems.AutoSize = true;
			this.checkCopyListItems.Location = new Point(6, 41);
			this.checkCopyListItems.Name = "checkCopyListItems";
			this.checkCopyListItems.Size = new Size(92, 17);
			this.checkCopyListItems.TabIndex = 2;
			this.checkCopyListItems.Text = "Copy list items";
			this.checkCopyListItems.UseVisualStyleBackColor = true;
			this.checkCopyListItems.CheckedChanged += new EventHandler(this.checkCopyListItems_CheckedChanged);
			// 
			// textListTitle
			// 
			this.textListTitle.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
			this.textListTitle.Location = new Point(54, 0);
			this.textListTitle.MaxLength = 255;
			this.textListTitle.Name = "textListTitle";
			this.textListTitle.Size = new Size(362, 20);
			this.textListTitle.TabIndex = 1;
			this.textListTitle.TextChanged += new EventHandler(this.textListTitle_TextChanged);
			// 
			// labelListTitle
			// 
			this.labelListTitle.AutoSize = true;
			this.labelListTitle.Location = new Point(3, 3);
			this.labelListTitle.Name = "labelListTitle";
			this.labelListTitle.Size = new Size(45, 13);
			this.labelListTitle.TabIndex = 0;
			this.labelListTitle.Text = "List title:";
			// 
			// PageSettings
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.panelControls);
			this.Controls.Add(this.panelRefreshStatus);
			this.Description = "Select list migration options.";
			this.Name = "PageSettings";
			this.Title = "Options";
			this.panelRefreshStatus.ResumeLayout(false);
			this.panelControls.ResumeLayout(false);
			this.panelControls.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
