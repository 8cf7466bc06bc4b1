/*
 * Runs the options step of the content-type copy wizard when several content types are copied. It
 * keeps one ContentTypeUploadOptions per wizard item and shows each as a grid row with an editable
 * title. The refresh cycle matches the single-item page: Activated starts the worker, DoWork
 * builds the array, and RunWorkerCompleted rebuilds the rows and fills the titles. Options index,
 * Items index and grid row index must stay aligned, because every method pairs them by position.
 * Moving forward marks empty titles and refuses to leave; otherwise it queues one migrate action
 * per item.
 */
using System;
using System.Windows.Forms;
using FenmeBex.WorkflowManagement;
using FenmeBex.WorkflowManagement.ContentTypes;
using FenmeBex.WorkflowMigrator.MigrateWorkflowWizard;
using PelriRia.ExchangeSearch.Controls;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator.MigrateContentTypeWizard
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
        /// Null until the first successful refresh and after a failed one; entry i belongs to
        /// Items[i] and grid row i.
        /// </summary>
        ContentTypeUploadOptions[] _options;

        /// <summary>
        /// Array.Clone is shallow: callers cannot replace entries, but they get the same option
        /// objects.
        /// </summary>
        public ContentTypeUploadOptions[] Options
        {
            get
            {
                return _options == null ? null : (ContentTypeUploadOptions[])_options.Clone();
            }
        }

        protected ContentTypeItem[] Items
        { get { return Wizard.Items; } }
        
        #region wizard operations
        public override void Activated()
        {
            base.Activated();
            BeginRefreshData();
        }

        /// <summary>
        /// Titles are checked only when moving forward; going back keeps empty titles. The check
        /// returns false before any action is cleared or added.
        /// </summary>
        public override bool Deactivated()
        {
            UpdateOptions();
         
            if (Wizard.MoveForward)
            {
                if (!IsDataTableValid)
                    return false;

                Wizard.PageActions.ClearInitialActions();

                // The one keeper instance is given to every action created in the loop.
                var overwriteKeeper = new OverwriteOptionKeeper(Wizard, true);

                for (int i = 0; i < Items.Length; ++i)
                {
                    ContentTypeItem item = Items[i];
                    // Pairs item i with options i; this holds because DoWork built the array from
                    // the same Items in order.
                    ContentTypeUploadOptions options = _options[i];
                    
                    var action = new ActionMigrateContentType(new[] { item }, options, item.Title, Wizard.IsLicensed);
                    action.Keeper = overwriteKeeper;
                    Wizard.PageActions.AddInitialAction(action);
                }
            }

            return base.Deactivated();
        }


        /// <summary>
        /// Only gates Next; unlike IsDataTableValid it sets no error text on the cells.
        /// </summary>
        public override bool IsDataValid
        {
            get
            {
                // Options made for an earlier target stay until the running refresh replaces them.
                if (_options == null || backgroundWorkerRefresh.IsBusy)
                    return false;

                foreach (DataGridViewRow row in dataGrid.Rows)
                {
                    // A null or non-string cell value counts as an empty title.
                    string title =  row.Cells[columnTitle.Index].Value as string;
                    if (string.IsNullOrEmpty(title))
                        return false;
                }

                return base.IsDataValid;
            }
        }

        /// <summary>
        /// Expects at least _options.Length grid rows; RunWorkerCompleted adds Items.Length rows
        /// just before calling this.
        /// </summary>
        private void UpdateControls()
        {
            if (_options == null)
                return;

            for (int i = 0; i < _options.Length; ++i)
            {
                ContentTypeUploadOptions options = _options[i];
                
                DataGridViewRow row = dataGrid.Rows[i];
                // SetValues fills cells from the first column on, and the grid has only the title
                // column.
                row.SetValues( options.NewContentTypeTitle);
            }
        }

        private void UpdateOptions()
        {
            if (_options == null)
                return;

            for (int i = 0; i < _options.Length; ++i)
            {
                ContentTypeUploadOptions options = _options[i];

                DataGridViewRow row = dataGrid.Rows[i];
                // An empty cell yields a null title here, since `as string` on a null value gives
                // null.
                options.NewContentTypeTitle = row.Cells[columnTitle.Index].Value as string;
            }
        }

        /// <summary>
        /// The early return prevents restarting a busy worker, whose RunWorkerAsync would throw.
        /// </summary>
        private void BeginRefreshData()
        {
            if (backgroundWorkerRefresh.IsBusy)
                return;

            panelControls.Enabled = false;
            panelRefreshStatus.Visible = true;
            Wizard.ValidatePage(this);

            // refresh data in background
            backgroundWorkerRefresh.RunWorkerAsync();
        }

        /// <summary>
        /// Only entry 0's URL is compared, since all entries are built together from the same
        /// context. Example: with three items, choosing another target site rebuilds all three
        /// options with the source titles, discarding the edits.
        /// </summary>
        private void backgroundWorkerRefresh_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (_options == null
                || (_options[0] as UploadOptions).TargetSiteContext.Url != Wizard.TargetClientContext.Url)
            {
                _options = new ContentTypeUploadOptions[Items.Length];

                for (int i = 0; i < Items.Length; ++i)
                {
                    ContentTypeItem item = Items[i];
                    _options[i] = 
                        new ContentTypeUploadOptions(Wizard.TargetClientContext.Clone() as ClientContextEx, Wizard.LogFile);
                    _options[i].NewContentTypeTitle = item.Title;
                    (_options[i] as UploadOptions).AlreadyExistsAction = MigrationItemAlreadyExists.AddSuffix;
                    _options[i].IsCopyOnSameId = true;
                }
            }
        }

        private void backgroundWorkerRefresh_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // A failed refresh is shown and drops the options, so the page stays invalid until a
            // later refresh succeeds.
            if (e.Error != null)
            {
                _options = null;
                MessageBox.Show(this, e.Error.Message, Wizard.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Rows are rebuilt on every completion, including after an error, so the grid always
            // has Items.Length rows; after an error they stay empty and IsDataValid is false
            // because _options is null.
            dataGrid.Rows.Clear();
            dataGrid.Rows.Add(Items.Length);

            UpdateControls();
            // The first cell went into edit (EditOnEnter) while still empty; it shows its value now.
            dataGrid.RefreshEdit();

            panelControls.Enabled = true;
            panelRefreshStatus.Visible = false;
            Wizard.ValidatePage(this);
        }

        /// <summary>
        /// Header events arrive with index -1 and are ignored. The error marker clears once the
        /// cell holds any non-null value, an empty string included; the next forward attempt sets
        /// it again if needed.
        /// </summary>
        private void dataGrid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;

            DataGridViewCell cell = dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];

            if (!String.IsNullOrEmpty(cell.ErrorText) && cell.Value != null)
                cell.ErrorText = String.Empty;

            Wizard.ValidatePage(this);
        }
        #endregion

        #region datatable operations
        /// <summary>
        /// Visits every row instead of stopping at the first failure, so each empty title gets a
        /// marker and filled titles lose an old one. Example: titles "A", "" and "C" mark only the
        /// second row and return false.
        /// </summary>
        private bool IsDataTableValid
        {
            get
            {
                bool isValid = true;

                foreach (DataGridViewRow row in dataGrid.Rows)
                {
                    if (String.IsNullOrEmpty(row.Cells[columnTitle.Index].Value as string))
                    {
                        row.Cells[columnTitle.Index].ErrorText = Resources.StrTitleCannotBeEmpty;
                        isValid = false;
                    }
                    else
                    {
                        row.Cells[columnTitle.Index].ErrorText = String.Empty;
                    }
                }

                return isValid;
            }
        }
        #endregion
    }
}
