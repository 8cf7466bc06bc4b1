/*
 * Runs the options step of the content-type copy wizard when a single content type is copied. It
 * builds one ContentTypeUploadOptions for the first wizard item on a background worker and lets
 * the user edit the new title. Activated starts the refresh, and DoWork creates options only when
 * none exist or the target URL has changed. RunWorkerCompleted copies the title into the text box
 * and re-enables the controls. Deactivated writes the text box back into Options and, when moving
 * forward, replaces the wizard's initial actions with one migrate action.
 */
using System;
using System.Windows.Forms;
using FenmeBex.WorkflowManagement;
using FenmeBex.WorkflowManagement.ContentTypes;
using PelriRia.ExchangeSearch.Controls;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using FenmeBex.WorkflowMigrator.MigrateWorkflowWizard;

namespace FenmeBex.WorkflowMigrator.MigrateContentTypeWizard
{
    public partial class PageSettings : PageBase
    {
        /// <summary>
        /// Builds the page without passing a wizard to the base; only InitializeComponent runs.
        /// </summary>
        public PageSettings()
        {
            InitializeComponent();
        }

        public PageSettings(Wizard wizard)
            : base(wizard)
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Null until the first successful refresh and set back to null when a refresh fails;
        /// assigned on the worker thread in DoWork.
        /// </summary>
        public ContentTypeUploadOptions Options
        { get; private set; }

        /// <summary>
        /// Always the first wizard item; the wizard uses this page only when it holds exactly one
        /// content type.
        /// </summary>
        protected ContentTypeItem Item
        { get { return Wizard.Items[0]; } }
        
        #region wizard operations
        public override void Activated()
        {
            base.Activated();
            BeginRefreshData();
        }

        /// <summary>
        /// UpdateOptions runs first so the action built below carries the title the user typed.
        /// Clearing the initial actions before adding one keeps repeated forward moves from
        /// stacking actions.
        /// </summary>
        public override bool Deactivated()
        {
            UpdateOptions();
         
            if (Wizard.MoveForward)
            {
                Wizard.PageActions.ClearInitialActions();

                var overwriteKeeper = new OverwriteOptionKeeper(Wizard, true);

                // The action receives this page's Options object and is named after the source
                // item's title.
                var action = new ActionMigrateContentType(new[] { Item }, Options, Item.Title, Wizard.IsLicensed);
                action.Keeper = new OverwriteOptionKeeper(Wizard, true);
                Wizard.PageActions.AddInitialAction(action);
            }

            return base.Deactivated();
        }

        public override bool IsDataValid
        {
            get
            {
                if (Options == null)
                    return false;

                if (String.IsNullOrEmpty(textListTitle.Text))
                    return false;

                // Options made for an earlier target stay until the running refresh replaces them.
                if (backgroundWorkerRefresh.IsBusy)
                    return false;

                return base.IsDataValid;
            }
        }
        
        /// <summary>
        /// Revalidates on every edit so Next follows whether the title is empty.
        /// </summary>
        private void textListTitle_TextChanged(object sender, EventArgs e)
        {
            Wizard.ValidatePage(this);
        }

        /// <summary>
        /// Does nothing after a failed refresh (Options is null), so the text box keeps whatever it
        /// showed before.
        /// </summary>
        private void UpdateControls()
        {
            if (Options == null)
                return;

            textListTitle.Text = Options.NewContentTypeTitle;
        }

        /// <summary>
        /// Skipped when no options exist, so typed text is not stored anywhere in that case.
        /// </summary>
        private void UpdateOptions()
        {
            if (Options == null)
                return;

            Options.NewContentTypeTitle = textListTitle.Text;
        }

        /// <summary>
        /// The early return keeps a second activation from starting the worker again while it is
        /// busy; BackgroundWorker.RunWorkerAsync throws on a busy worker.
        /// </summary>
        private void BeginRefreshData()
        {
            if (backgroundWorkerRefresh.IsBusy)
                return;

            // The controls stay disabled until the worker completes. IsDataValid is also false
            // while the worker runs, so the page cannot be left early.
            panelControls.Enabled = false;
            panelRefreshStatus.Visible = true;
            Wizard.ValidatePage(this);

            // refresh data in background
            backgroundWorkerRefresh.RunWorkerAsync();
        }

        /// <summary>
        /// Runs off the UI thread. Options are rebuilt only when missing or made for a different
        /// target URL, so returning to this page keeps the edited title. If the user goes back and
        /// picks another site, the title resets to the source item's title. The options get the
        /// result of Clone() on the wizard's target context, not the wizard's instance.
        /// </summary>
        private void backgroundWorkerRefresh_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (Options == null
                || (Options as UploadOptions).TargetSiteContext.Url != Wizard.TargetClientContext.Url)
            {
                Options = new ContentTypeUploadOptions(Wizard.TargetClientContext.Clone() as ClientContextEx, Wizard.LogFile);
                Options.NewContentTypeTitle = Item.Title;
                (Options as UploadOptions).AlreadyExistsAction = MigrationItemAlreadyExists.AddSuffix;
                Options.IsCopyOnSameId = true;
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork; e.Error carries any exception DoWork threw.
        /// </summary>
        private void backgroundWorkerRefresh_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // A failed refresh is shown and drops the options, so the page stays invalid until a
            // later refresh succeeds.
            if (e.Error != null)
            {
                Options = null;
                MessageBox.Show(this, e.Error.Message, Wizard.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // After an error Options is null, so this leaves the text box unchanged.
            UpdateControls();

            panelControls.Enabled = true;
            panelRefreshStatus.Visible = false;
            Wizard.ValidatePage(this);
        }
        #endregion
    }
}
