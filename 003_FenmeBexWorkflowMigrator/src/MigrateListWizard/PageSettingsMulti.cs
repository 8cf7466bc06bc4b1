/*
 * Lets the user set migration options for several lists at once in a grid with one row per list,
 * then turns those options into the wizard's initial actions. Activated starts a background
 * refresh, which builds one ListItemUploadOptions per list when none exist yet or the target site
 * URL has changed; on completion the grid is refilled from those options. Deactivated copies the
 * grid back into the options and, when moving forward, validates the titles and queues one action
 * chain per list in dependency order. Items, _options and the grid rows are matched by position,
 * so their order and length must stay aligned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using FenmeBex.WorkflowManagement;
using FenmeBex.WorkflowManagement.Lists;
using FenmeBex.WorkflowMigrator.MigrateContentTypeWizard;
using FenmeBex.WorkflowManagement.ContentTypes;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator.MigrateListWizard
{
    public partial class PageSettingsMulti : PageBase
    {
        public PageSettingsMulti()
        {
            InitializeComponent();
        }

        public PageSettingsMulti(Wizard wizard)
            : base(wizard)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Array.Clone is shallow: callers cannot replace entries in _options but do share the same
        /// option objects.
        /// </summary>
        public ListItemUploadOptions[] Options
        {
            get
            {
                return (ListItemUploadOptions[])_options.Clone();
            }
        }

        protected ListItem[] Items
        {
            get
            {
                // The order of this array defines the row index and the _options index used
                // throughout the page.
                return this.Wizard.ListItems;
            }
        }

        public override void Activated()
        {
            base.Activated();
            // The grid is rebuilt on every activation; edits survive because Deactivated saved
            // them into _options before the page was left.
            BeginRefreshData();
        }

        public override bool Deactivated()
        {
            // Runs in both directions, so edits are kept when the user goes back as well as
            // forward.
            UpdateOptions();

            // Add pre-action handler depending on whether the Content Types, Lists, Reusable workflows are checked.
            if (Wizard.MoveForward)
            {
                // Validate input data
                if (!IsDataTableValid)
                    return false;

                // The initial actions are rebuilt from scratch each time the page is left going
                // forward.
                Wizard.PageActions.ClearInitialActions();
                // A single keeper is passed to every list and content type action created here, so
                // they all consult the same overwrite choices.
                MigrateWorkflowWizard.OverwriteOptionKeeper keeper = new MigrateWorkflowWizard.OverwriteOptionKeeper(this.Wizard,true);
                // One set is shared by every list action in this pass, so anything one action
                // records is visible to the others.
                HashSet<Guid> workflowsCopiedSet = new HashSet<Guid>();
                
                // Iterate though all migration options and prepare actions.
                ListItem[] itemsSorted = (ListItem[])Items.Clone();
                // A copy is sorted so actions are queued in dependency order while Items keeps the
                // order that the grid rows and _options rely on.
                Array.Sort<ListItem>(itemsSorted, new ListDependencyComparer());

                for (int i = 0; i < itemsSorted.Length; i++)
                {
                    int index = -1;

                    // Maps the sorted item back to its original position by Id. For example, if
                    // Items is [A, B, C] and the sorted copy is [C, A, B], the indices are 2, 0,
                    // 1. The loop does not stop early, so with duplicate Ids the last match wins.
                    for (int j = 0; j < Items.Length; j++)
                    {
                        if(Items[j].Id == itemsSorted[i].Id)
                        {
                            index = j;
                        }
                    }

                    ListItem item = Items[index];
                    ListItemUploadOptions options = _options[index];

                    #region Creating list action
                    // The list action is always created; it is either queued directly or chained
                    // to run after the content type action.
                    ActionMigrateList actionList = new ActionMigrateList(item, keeper, options, Wizard.IsLicensed);
                    actionList.WorkflowsAlreadyCopied = workflowsCopiedSet;
                    #endregion

                    #region List action i.e. the content types action
                    if (options.IsCopyContentTypes)
                    {
                        // Set up upload options
                        ContentTypeUploadOptions uploadOptions = new ContentTypeUploadOptions(options.TargetSiteContext, options.LogFile);
                        uploadOptions.IsCloneContextNeeded = true;

                        // Content types that already exist on the target are skipped rather than
                        // prompting the user.
                        uploadOptions.AlreadyExistsAction = MigrationItemAlreadyExists.Skip;

                        ActionMigrateContentType actionContentTypes;

                        // Create action
                        actionContentTypes = new ActionMigrateContentType(item, uploadOptions,Wizard.IsLicensed);
                        actionContentTypes.Keeper = keeper;
                        // The list action runs as the follow-up of the content type action, so it
                        // is not added to the initial actions separately.
                        actionContentTypes.NextActions = new PageActionBase[] { actionList };

                        // Add action to list
                        Wizard.PageActions.AddInitialAction(actionContentTypes);
                    }
                    else
                    {
                        Wizard.PageActions.AddInitialAction(actionList);
                    }
                    #endregion
                }
            }

            // In case validation has been successfull proceed with wizard page.
            return base.Deactivated();
        }

        /// <summary>
        /// Clear and enable datagrid after async updating of source site and target site contexts
        /// </summary>
        private void BeginRefreshData()
        {
            // An activation during a running refresh is ignored; the running refresh will still
            // fill the grid when it completes.
            if (backgroundWorkerRefresh.IsBusy)
                return;

            dataGrid.Rows.Clear();
            panelControls.Enabled = false;
            panelRefreshStatus.Visible = true;
            // While the worker is busy, IsDataValid reports false, so the page is revalidated as
            // invalid here.
            Wizard.ValidatePage(this);

            backgroundWorkerRefresh.RunWorkerAsync();
        }

        private void backgroundWorkerRefresh_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. Options are kept when the target URL is unchanged, so the
            // user's settings survive moving back and forth between pages; each new option gets
            // its own clone of the target context.
            if (_options == null || _options[0].TargetSiteContext.Url != Wizard.TargetClientContext.Url)
            {
                _options = new ListItemUploadOptions[Items.Length];

                for (int i = 0; i < Items.Count(); i++)
                    _options[i] = new ListItemUploadOptions(Wizard.TargetClientContext.Clone() as FenmeBex.WorkflowMigrator.Common.ClaimsAuth.ClientContextEx, Items[i].Title, Wizard.LogFile);
            }
        }

        public override bool IsDataValid
        {
            get
            {
                // The grid is empty and the options may be replaced while a refresh runs.
                if (backgroundWorkerRefresh.IsBusy)
                    return false;
                if (dataGrid.Rows.Count == 0)
                    return false;
                foreach (DataGridViewRow row in dataGrid.Rows)
                {
                    // Every row needs a non-empty title; a non-string value counts as empty
                    // because of the as cast.
                    if (String.IsNullOrEmpty(row.Cells[this.columnListTitle.Index].Value as string))
                        return false;
                }

                return base.IsDataValid;
            }
        }

        private void backgroundWorkerRefresh_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cleared again so that rows from any earlier fill are never mixed with the new ones.
            dataGrid.Rows.Clear();

            // A failed refresh is shown and drops the options, so the grid stays empty and the
            // page invalid until a later refresh succeeds.
            if (e.Error != null)
            {
                _options = null;
                MessageBox.Show(this, e.Error.Message, Wizard.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
                // Add empty rows according to the actual number of lists gotten from the source tenant.
                dataGrid.Rows.Add(Items.Length);

            // Row i receives option i; this depends on the rows added just above.
            UpdateControls();
            // The first cell went into edit (EditOnEnter) while still empty; it shows its value now.
            dataGrid.RefreshEdit();

            panelControls.Enabled = true;
            panelRefreshStatus.Visible = false;
            this.Wizard.ValidatePage(this);
        }

        private void UpdateControls()
        {
            if (_options == null)
                return;

            for (int i = 0; i < _options.Length; i++)
            {
                ListItemUploadOptions options = _options[i];

                // Assumes the grid holds exactly one row per option, as added in
                // RunWorkerCompleted.
                DataGridViewRow row = dataGrid.Rows[i];
                row.SetValues(options.NewListTitle,
                    options.IsCopyListItems,
                    options.IsCopyAttachments,
                    options.IsCopyContentTypes,
                    options.IsCopyListWorkflows,
                    options.IsCopyReusableWorkflows);
            }
        }

        private void UpdateOptions()
        {
            // While a refresh runs the grid is empty and the options may be replaced; the values
            // were saved when the page was last left.
            if (_options == null || backgroundWorkerRefresh.IsBusy)
                return;

            // Copy data from UI controls to options array
            for (int i = 0; i < _options.Length; i++)
            {
                ListItemUploadOptions options = _options[i];
                DataGridViewRow row = dataGrid.Rows[i];

                // The checkbox values are unboxed directly; they hold booleans because
                // UpdateControls filled every column of every row.
                options.NewListTitle = (String)row.Cells[this.columnListTitle.Index].Value;
                options.IsCopyListItems = (Boolean)row.Cells[this.columnCopyItems.Index].Value;
                options.IsCopyAttachments = (Boolean)row.Cells[this.columnCopyAttachments.Index].Value;
                options.IsCopyContentTypes = (Boolean)row.Cells[this.columnCopyContentTypes.Index].Value;
                options.IsCopyListWorkflows = (Boolean)row.Cells[this.columnCopyListWorkflows.Index].Value;
                options.IsCopyReusableWorkflows = (Boolean)row.Cells[this.columnCopyReusableWorkflow.Index].Value;
            }
        }

        private void dataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;

            DataGridViewCell cell = dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            // The error mark is cleared only once the cell holds a value; IsDataTableValid sets or
            // clears it again on the next forward move.
            if (!String.IsNullOrEmpty(cell.ErrorText) && cell.Value != null)
            {
                cell.ErrorText = String.Empty;
            }

            // Revalidating after each edit lets the wizard react as soon as a title becomes empty
            // or filled.
            this.Wizard.ValidatePage(this);
        }

        bool IsDataTableValid
        {
            get
            {
                // Every row is checked instead of stopping at the first failure, so each empty
                // title gets its own error text.
                bool isValid = true;
                foreach (DataGridViewRow row in dataGrid.Rows)
                {
                    if (String.IsNullOrEmpty(row.Cells[this.columnListTitle.Index].Value as string))
                    {
                        row.Cells[this.columnListTitle.Index].ErrorText = Resources.StrTitleCannotBeEmpty;
                        isValid = false;
                    }
                    else
                    {
                        row.Cells[this.columnListTitle.Index].ErrorText = String.Empty;
                    }
                }
                return isValid;
            }
        }
    }
}
