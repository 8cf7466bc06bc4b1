/*
 * Uploads one list to the target site as a page action, reporting upload progress into
 * PercentDone. The first attempt keeps the options' existing already-exists action. If that
 * attempt throws MigrationItemAlreadyExistsException, the choice from the shared keeper decides
 * the outcome: retry with overwrite or rename, abort the run, or fail. After an upload, associated
 * workflows of the selected kinds become ActionMigrateWorkflow entries in NextActions, each bound
 * to the new list id. Any messages gathered in the options are written out and make the action
 * fail.
 */
namespace FenmeBex.WorkflowMigrator.MigrateListWizard {

	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using System.Text;

	using FenmeBex.WorkflowManagement;
	using FenmeBex.WorkflowManagement.Lists;
	using FenmeBex.WorkflowManagement.Workflows;

	using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
	using FenmeBex.WorkflowMigrator.MigrateWorkflowWizard;
	using _Resources = FenmeBex.WorkflowMigrator.Properties.Resources;

	internal class ActionMigrateList : PageActionBase {

		/// <summary>
		/// Url is captured from the target context here, so GetDetailedMessage reports the site the
		/// action was built for.
		/// </summary>
		public ActionMigrateList(ListItem listItem, OverwriteOptionKeeper keeper, ListItemUploadOptions options, bool isLicensed)
			: base(listItem.Title, options.LogFile) {
			this.Item = listItem;
			this.Options = options;
			this.IsLicensed = isLicensed;
			this.Url = options.TargetSiteContext.Url;
			this.Keeper = keeper;
		}

		public ListItem Item { get; private set; }
		public ListItemUploadOptions Options { get; private set; }
		public bool IsLicensed { get; private set; }
		public string Url { get; private set; }

		/// <summary>
		/// The constructor leaves this null, and then every matching workflow is queued; when it is
		/// set, the check and add run under a lock on the set itself, so actions sharing it queue
		/// each workflow id at most once.
		/// </summary>
		public HashSet<Guid> WorkflowsAlreadyCopied { get; set; }
		public OverwriteOptionKeeper Keeper { get; private set; }

		protected override void RunInternal() {
			// The options are disposed when the run ends, whether it succeeds or throws.
			using (this.Options) {
				this.Options.UpdateProgress += (object sender, UpdateProgressEventArgs e) => { this.PercentDone = e.PercentDone; };
				try {
					try {
						// Skip is not mapped in UploadListImpl, so this first attempt uses
						// whatever AlreadyExistsAction the options already hold.
						this.UploadListImpl(OverwriteDialog.Choice.Skip);
					} catch (MigrationItemAlreadyExistsException ex) {
						this.WriteLog("List exists on target site: {0}, asking user to overwrite...", ex.Title);
						OverwriteDialog.Choice c = this.Keeper.GetOverwriteChoice(ex.Item, ex.Title);
						this.WriteLog("List already exists on target site: {0}, action={1}", this.Item.Title, c);
						switch (c) {
							case OverwriteDialog.Choice.Overwrite:
							case OverwriteDialog.Choice.Rename:
								// A second already-exists exception from this retry is not caught
								// here and propagates to the caller.
								this.UploadListImpl(c);
								break;
							case OverwriteDialog.Choice.Skip:
								// Skip is reported as a failure tagged through ExceptionType in
								// Data, not as a quiet success.
								throw new Exception(String.Format(_Resources.StrOverwriteQuestion, this.Item.Title)) { Data = { { ExceptionType, ExceptionTypeValue } } };
							case OverwriteDialog.Choice.Cancel:
								throw new PageActionsAbortException();
							default:
								throw new InvalidOperationException();
						}
					}
				} finally {
					// Progress is forced to 100 on every exit path, including the abort and
					// failure throws above.
					this.PercentDone = 100;
				}
			}
		}

		public override string GetLockName() {
			return "ActionMigrateList";
		}

		private void UploadListImpl(OverwriteDialog.Choice choice) {
			try {
				switch (choice) {
					case OverwriteDialog.Choice.Overwrite:
						this.Options.AlreadyExistsAction = MigrationItemAlreadyExists.Overwrite;
						break;
					case OverwriteDialog.Choice.Rename:
						this.Options.AlreadyExistsAction = MigrationItemAlreadyExists.Rename;
						break;
				}
				// The returned target list id becomes AssociatedListId for every workflow action
				// queued below.
				Guid targetListId = this.Item.Upload(this.Options);
				this.WriteLog("List has been uploaded.");
				if (this.Options.IsCopyListWorkflows || this.Options.IsCopyReusableWorkflows) {
					this.WriteLog("Getting associated worklfows.");
					var items = this.Item.GetAssociatedWorkflows();
					this.WriteLog("Associated worklfows: {0}", items.Count);
					List<PageActionBase> nextActions = new List<PageActionBase>();
					foreach (WorkflowItem wi in items) {
						// Only workflows of a selected kind are queued, get a context or take a
						// place in the shared set.
						if (!((wi.IsReusable && this.Options.IsCopyReusableWorkflows)
							|| (wi.WorkflowType == WorkflowTemplateType.List && this.Options.IsCopyListWorkflows))) {
							continue;
						}
						if (this.WorkflowsAlreadyCopied != null) {
							lock (this.WorkflowsAlreadyCopied) {
								if (!this.WorkflowsAlreadyCopied.Contains(wi.Id)) {
									this.WorkflowsAlreadyCopied.Add(wi.Id);
								} else {
									continue;
								}
							}
						}
						// Each queued workflow action gets its own cloned target context, and
						// content types are not copied again for it.
						WorkflowItemUploadOptions options = new WorkflowItemUploadOptions((ClientContextEx)this.Options.TargetSiteContext.Clone(), this._logFile, Guid.Empty, Guid.Empty);
						options.IsCopyContentType = false;
						options.AssociatedListId = targetListId;
						ActionMigrateWorkflow a = new ActionMigrateWorkflow(wi, options, this.Keeper, this.IsLicensed);
						nextActions.Add(a);
					}
					// NextActions is assigned only when a workflow copy flag is set, and then it
					// may be an empty array.
					this.NextActions = nextActions.ToArray();
				}
			} finally {
				// This runs even when Upload threw; throwing from a finally block replaces any
				// exception already in flight, so any collected message makes the action fail even
				// after a successful upload.
				if (this.Options.Messages.Count() > 0) {
					foreach (string s in this.Options.Messages) {
						this.WriteDetailedMessage(s);
					}
					if (this.Options.FieldsNotCreated.Count > 0) {
						throw new Exception(_Resources.StrErrorFieldsNotCreated) { Data = { { ExceptionType, ExceptionTypeValue } } };
					}
					throw new Exception(string.Empty) { Data = { { ExceptionType, ExceptionTypeValue } } };
				}
			}
		}

		/// <summary>
		/// Fills the resource format with a newline, list title, source name, target URL and msg,
		/// then appends the gathered detail text with newline characters trimmed from both ends.
		/// </summary>
		public override string GetDetailedMessage(string msg) {
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat(_Resources.StrListDetailedMessageTitle,
				Environment.NewLine,
				this.Item.Title,
				this.Item.ItemSourceDisplayName,
				this.Url,
				msg
			);
			sb.Append(this.DetailedMessage.Trim(Environment.NewLine.ToCharArray()));
			return sb.ToString();
		}

		/// <summary>
		/// Only document libraries and lists have an icon; any other type gets null.
		/// </summary>
		public override Image GetImage() {
			switch (this.Item.Type) {
				case ListItemType.DocumentLibrary:
					return _Resources.ImgDocumentLibrary16;
				case ListItemType.List:
					return _Resources.ImgList16;
				default:
					return null;
			}
		}

	}

}
