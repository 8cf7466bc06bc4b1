/*
 * Provides the wizard page for setting up several workflows at once, with one grid row per
 * package. Activated fills the rows and picks the columns that fit the shared workflow type, then
 * starts a background refresh. When that refresh ends, OnRunWorkerCompleted binds the list tables
 * to the combo columns and fills in default choices. Deactivated checks the grid, then turns each
 * row into an ActionMigrateWorkflow, mapping the chosen display names back to list ids. The grid
 * is disabled while the refresh runs, so the user can't edit cells whose lists are still empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using FenmeBex.WorkflowMigrator.Properties;
using FenmeBex.WorkflowManagement.Workflows;

namespace FenmeBex.WorkflowMigrator.MigrateWorkflowWizard
{
    public class PageSettingsMulti : PageSettingsCommon
    {
        /// <summary>
        /// Built in the Wizard constructor, not in InitializeComponent, so it stays null when the
        /// parameterless constructor is used. Activated and Deactivated need it to be set.
        /// </summary>
        ContentTypeColumn HeaderContentType;

        #region Components

        private IContainer components;
        private DataGridView dataGridView;
        private BackgroundWorker backgroundWorker;
        private Panel panelRefreshStatus;
        private Label labelRefreshingLists;
        private DataGridViewTextBoxColumn HeaderId;
        private DataGridViewTextBoxColumn HeaderName;
        private DataGridViewComboBoxColumn HeaderAssociationList;
        private DataGridViewComboBoxColumn HeaderHistoryList;
        private DataGridViewComboBoxColumn HeaderTasksList;
        private DataGridViewCheckBoxColumn HeaderIsStartManually;
        private DataGridViewCheckBoxColumn HeaderIsStartOnCreate;
        private DataGridViewCheckBoxColumn HeaderIsStartOnChange;

        #endregion

        /// <summary>
        /// Creates only the designer controls. HeaderContentType is left unset, so this instance
        /// can't be activated.
        /// </summary>
        public PageSettingsMulti()
        {
            InitializeComponent();
        }

        public PageSettingsMulti(Wizard wizard)
            : base(wizard)
        {
            InitializeComponent();

            HeaderContentType = new ContentTypeColumn();
            HeaderContentType.Visible = false;
            HeaderContentType.HeaderText = "Content Type";
            HeaderContentType.ReadOnly = false;
            // Inserting at HeaderIsStartManually.Index puts this column between Task List and
            // Start Manually. The columns after it move one place right, which is why cells are
            // always found through each column's live Index.
            dataGridView.Columns.Insert(HeaderIsStartManually.Index, (DataGridViewColumn)HeaderContentType);
        }

        public override void Activated()
        {
            base.Activated();

            // Rows are rebuilt only when moving forward. Coming back from a later page keeps the
            // user's edits.
            if (Wizard.MoveForward)
            {
                HeaderContentType.TargetClientContext = Wizard.TargetClientContext;

                // Packages[0] decides the type for the whole page, so an empty package list throws
                // here.
                WorkflowTemplateType workflowType = Wizard.Packages[0].WorkflowType;
                var workflowsOfWrongType = Wizard.Packages.Where(wf => wf.WorkflowType != workflowType);
                if (workflowsOfWrongType.Count() > 0)
                {
                    throw new Exception("All workflows passed to Wizard must be of the same type.");
                }

                dataGridView.SuspendLayout();
                dataGridView.Rows.Clear();
                foreach (WorkflowItem workflow in Wizard.Packages)
                {
                    DataGridViewRow row = new DataGridViewRow();
                    row.CreateCells(dataGridView);

                    // set values
                    row.Cells[HeaderId.Index].Value = workflow.Id;
                    row.Cells[HeaderName.Index].Value = workflow.Title;

                    // Both list cells start empty and get their defaults only after the background
                    // refresh finishes.
                    row.Cells[HeaderHistoryList.Index].Value = null;
                    row.Cells[HeaderTasksList.Index].Value = null;
                    row.Cells[HeaderIsStartManually.Index].Value = workflow.IsStartManually;
                    row.Cells[HeaderIsStartOnCreate.Index].Value = workflow.IsStartOnCreate;
                    row.Cells[HeaderIsStartOnChange.Index].Value = workflow.IsStartOnChange;

                    row.Cells[HeaderContentType.Index].Value = ContentTypeCell.DefaultValue;

                    dataGridView.Rows.Add(row);
                }

                // Only a type listed here changes column visibility. Any other type keeps the
                // layout set up in the designer.
                switch (workflowType)
                {
                    case WorkflowTemplateType.SiteContent:
                        HeaderAssociationList.Visible = true;
                        break;
                    case WorkflowTemplateType.ListTemplateSubscription:
                    case WorkflowTemplateType.GlobalSubscription:
                        HeaderContentType.Visible = true;
                        break;
                    case WorkflowTemplateType.Manual:
                        HeaderIsStartOnChange.Visible = false;
                        HeaderIsStartOnCreate.Visible = false;
                        break;
                }

                dataGridView.ResumeLayout();
                // Called after ResumeLayout so the refresh starts on a grid that already holds
                // every row.
                RefreshData();
            }
        }

        public override bool Deactivated()
        {
            // Going back skips the checks, so a page with bad input can still be left backwards.
            if (Wizard.MoveForward)
            {
                if (!IsDataTableValid)
                {
                    return false;
                }

                // The action list is cleared first so that moving forward again replaces the
                // earlier actions instead of adding copies.
                Wizard.PageActions.ClearInitialActions();
                // One keeper is shared by all actions created in this loop.
                OverwriteOptionKeeper overwriteOption = new OverwriteOptionKeeper(ParentForm, true);
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    Guid id = (Guid)row.Cells[HeaderId.Index].Value;
                    Guid historyListId = GetIdFromDataSource(HeaderHistoryList, row);
                    Guid taskListId = GetIdFromDataSource(HeaderTasksList, row);
                    // A hidden association column gives Guid.Empty and is never looked up, because
                    // its cells may be empty.
                    Guid associationListId = HeaderAssociationList.Visible ? GetIdFromDataSource(HeaderAssociationList, row) : Guid.Empty;

                    // These casts need the cells to hold bools. Activated fills them from the
                    // package flags.
                    bool isStartManual = (bool)row.Cells[HeaderIsStartManually.Index].Value;
                    bool isStartOnChange = (bool)row.Cells[HeaderIsStartOnChange.Index].Value;
                    bool isStartOnCreate = (bool)row.Cells[HeaderIsStartOnCreate.Index].Value;

                    string newName = (string)row.Cells[HeaderName.Index].Value;

                    bool addContentType = false;
                    string newContentTypeId = string.Empty;
                    if (HeaderContentType.Visible)
                    {
                        DataGridViewCell cell = row.Cells[HeaderContentType.Index];
                        ContentTypeCellItem cellValue = (ContentTypeCellItem)((ContentTypeCell)cell).Value;
                        // One fixed id leaves both content type options at their defaults, and the
                        // other fixed id only asks for a copy. Any other id becomes
                        // NewContentTypeId.
                        switch (cellValue.Id)
                        {
                            case "{0685B61A-86BE-4E96-8D81-F9CF93883BAA}":
                                break;
                            case "{5B8914F9-01D8-4447-A404-57F5318F2117}":
                                addContentType = true;
                                break;
                            default:
                                newContentTypeId = cellValue.Id;
                                break;
                        }
                    }

                    lock (ClientContext)
                    {
                        ClientContextEx clone = (ClientContextEx)ClientContext.Clone();
                    }

                    WorkflowItemUploadOptions options = new WorkflowItemUploadOptions(ClientContext, Wizard.LogFile, taskListId, historyListId);
                    options.IsCopyContentType = addContentType;
                    options.IsStartManually = isStartManual;
                    options.IsStartOnCreate = isStartOnCreate;
                    options.IsStartOnChange = isStartOnChange;
                    options.IsCloneContextNeeded = true;
                    options.NewContentTypeId = newContentTypeId;
                    options.WorkflowTitle = newName;
                    // The association id is passed on only for SiteContent packages, whatever the
                    // column showed.
                    if (GetWorkflowItem(id).WorkflowType == WorkflowTemplateType.SiteContent)
                    {
                        options.AssociatedListId = associationListId;
                    }

                    ActionMigrateWorkflow action = new ActionMigrateWorkflow(GetWorkflowItem(id), options, overwriteOption, Wizard.IsLicensed);
                    Wizard.PageActions.AddInitialAction(action);
                }
            }
            return base.Deactivated();
        }

        public override bool IsDataValid
        {
            get { return base.IsDataValid; }
        }

        /// <summary>
        /// Checks every row and does not stop at the first failure, so each bad cell shows its
        /// ErrorText at once. Cells that pass have their old errors cleared.
        /// </summary>
        private bool IsDataTableValid
        {
            get
            {
                bool isTableValid = true;

                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    if (!IsWorkflowNameValid(row.Cells[HeaderName.Index].Value as string))
                    {
                        row.Cells[HeaderName.Index].ErrorText = Resources.StrInvalidWorkflowName;
                        isTableValid = false;
                    }
                    else
                    {
                        row.Cells[HeaderName.Index].ErrorText = string.Empty;
                    }

                    // The combo cells hold display-name strings, so a null cell or a non-string
                    // value counts as empty.
                    if (string.IsNullOrEmpty(row.Cells[HeaderHistoryList.Index].Value as string))
                    {
                        row.Cells[HeaderHistoryList.Index].ErrorText = Resources.StrErrorEmptyField;
                        isTableValid = false;
                    }
                    else
                    {
                        row.Cells[HeaderHistoryList.Index].ErrorText = string.Empty;
                    }

                    if (string.IsNullOrEmpty(row.Cells[HeaderTasksList.Index].Value as string))
                    {
                        row.Cells[HeaderTasksList.Index].ErrorText = Resources.StrErrorEmptyField;
                        isTableValid = false;
                    }
                    else
                    {
                        row.Cells[HeaderTasksList.Index].ErrorText = string.Empty;
                    }

                    // When the column is hidden, the else branch still clears any old error text
                    // on the cell.
                    if (HeaderAssociationList.Visible && string.IsNullOrEmpty(row.Cells[HeaderAssociationList.Index].Value as string))
                    {
                        row.Cells[HeaderAssociationList.Index].ErrorText = Resources.StrErrorEmptyField;
                        isTableValid = false;
                    }
                    else
                    {
                        row.Cells[HeaderAssociationList.Index].ErrorText = string.Empty;
                    }
                }

                return isTableValid;
            }
        }

        /// <summary>
        /// If a refresh is already running, this call does nothing. Otherwise the grid and the Back
        /// button are disabled until OnRunWorkerCompleted re-enables them.
        /// </summary>
        private void RefreshData()
        {
            // IsWorkerBusy and RunWorkerAsync come from the base page, which runs the work that
            // fills the list tables.
            if (IsWorkerBusy)
            {
                return;
            }

            dataGridView.Enabled = false;

            panelRefreshStatus.Visible = true;
            // The page is checked again after the grid is disabled, so the wizard can react while
            // the lists load.
            Wizard.ValidatePage(this);
            Wizard.EnableBackButton(false);

            RunWorkerAsync();
        }

        protected override void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The base handler runs first. The tables are then read below.
            base.OnRunWorkerCompleted(sender, e);

            dataGridView.SuspendLayout();
            // The column is bound to a copy made by DataTable.Copy, so it does not share rows with
            // _tableHistoryList.
            HeaderHistoryList.DataSource = _tableHistoryList.Copy();
            HeaderHistoryList.DisplayMember = PageSettingsCommon.ColumnNames.DisplayName;
            HeaderHistoryList.DataPropertyName = PageSettingsCommon.ColumnNames.ID;
            // A Guid.Empty result skips the default, and the cells keep the null set in Activated.
            Guid oldestId = PageSettingsCommon.GetOldestRowId(_tableHistoryList);
            if (oldestId != Guid.Empty)
            {
                var selected = ((DataTable)HeaderHistoryList.DataSource).DefaultView.Cast<DataRowView>().Select(v => new { v = v, guid = (Guid)v.Row[PageSettingsCommon.ColumnNames.ID] })
                    .Where(a => a.guid == oldestId)
                    .Select(a => a.v);

                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    // Every row gets the same value, read from column index 1 of the matching row
                    // as a string. This replaces any earlier choice in the row.
                    row.Cells[HeaderHistoryList.Index].Value = selected.FirstOrDefault().Row[1] as string;
                }
            }

            // The task list follows the same steps as the history list above.
            HeaderTasksList.DataSource = _tableTaskList.Copy();
            HeaderTasksList.DisplayMember = PageSettingsCommon.ColumnNames.DisplayName;
            HeaderTasksList.DataPropertyName = PageSettingsCommon.ColumnNames.ID;
            oldestId = PageSettingsCommon.GetOldestRowId(_tableTaskList);
            if (oldestId != Guid.Empty)
            {
                var selected = ((DataTable)HeaderTasksList.DataSource).DefaultView.Cast<DataRowView>().Select(v => new { v = v, guid = (Guid)v.Row[PageSettingsCommon.ColumnNames.ID] })
                    .Where(a => a.guid == oldestId)
                    .Select(a => a.v);

                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    row.Cells[HeaderTasksList.Index].Value = selected.FirstOrDefault().Row[1] as string;
                }
            }
        
            // The source is bound even when the column is hidden, so GetIdFromDataSource always
            // finds a DataTable.
            HeaderAssociationList.DataSource = _tableAssociationList.Copy();
            HeaderAssociationList.DisplayMember = PageSettingsCommon.ColumnNames.DisplayName;
            HeaderAssociationList.DataPropertyName = PageSettingsCommon.ColumnNames.ID;
            if (HeaderAssociationList.Visible)
            {
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    Guid rowId = (Guid)row.Cells[HeaderId.Index].Value;
                    WorkflowItem package = GetWorkflowItem(rowId);

                    IEnumerable<string> res = _tableAssociationList.Rows.Cast<DataRow>()
                        .Where(r => r[PageSettingsCommon.ColumnNames.DisplayName] as string == package.AssociatedListTitle)
                        .Select(r => r[PageSettingsCommon.ColumnNames.DisplayName] as string);
                    // A default is set only on an exact, unique title match. For example, two
                    // lists named "Docs" give Count() 2, and the cell stays empty for validation
                    // to flag.
                    if (!string.IsNullOrEmpty(package.AssociatedListTitle) && res.Count() == 1)
                    {
                        row.Cells[HeaderAssociationList.Index].Value = res.First();
                    }
                }
            }
            // Mono's combo column gives its data source to new cells only, so the rows made in
            // Activated get the list names as their items.
            foreach (DataGridViewRow row in dataGridView.Rows)
                foreach (DataGridViewComboBoxCell cell in row.Cells.OfType<DataGridViewComboBoxCell>().Where(c => c.DataSource == null))
                    cell.Items.AddRange(((DataTable)((DataGridViewComboBoxColumn)cell.OwningColumn).DataSource).Rows.Cast<DataRow>()
                        .Select(r => r[PageSettingsCommon.ColumnNames.DisplayName]).ToArray());
            dataGridView.ResumeLayout();

            // Undoes what RefreshData disabled, in the same order.
            panelRefreshStatus.Visible = false;
            dataGridView.Enabled = true;
            Wizard.EnableBackButton(true);
        }

        #region [Event Handlers]

        private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Negative indices come from header cells and are ignored.
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }

            DataGridViewCell cell = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];

            // reset error if data is ok
            if (!string.IsNullOrEmpty(cell.ErrorText) && cell.Value != null)
            {
                cell.ErrorText = string.Empty;
            }

            Wizard.ValidatePage(this);
        }

        #endregion [Event Handlers]

        /// <summary>
        /// The ids come from Packages, so a match is expected. First() throws if none is found.
        /// With duplicate ids, the first package wins.
        /// </summary>
        private WorkflowItem GetWorkflowItem(Guid id)
        {
            IEnumerable<WorkflowItem> items = Wizard.Packages.Where(pack => pack.Id == id);
            return items.First();
        }

        /// <summary>
        /// Turns a cell's display name back into its ID with a linear scan of the column's table.
        /// With duplicate display names, the first row wins. It throws when the column has no
        /// DataTable or when no name matches, for example when the cell is null. IsDataTableValid
        /// runs before it so that empty cells are rejected first.
        /// </summary>
        private Guid GetIdFromDataSource(DataGridViewComboBoxColumn col, DataGridViewRow row)
        {
            string displayMember = row.Cells[col.Index].Value as string;
            DataTable dataSource = col.DataSource as DataTable;
            Guid ret;

            if (dataSource == null)
            {
                throw new ArgumentException("dataSource argument should be valid DataTable.");
            }

            foreach (DataRow r in dataSource.Rows)
            {
                if ((r[PageSettingsCommon.ColumnNames.DisplayName] as string) == displayMember)
                {
                    ret = (Guid)r[PageSettingsCommon.ColumnNames.ID];
                    return ret;
                }
            }

            throw new Exception("Could not find an item with specified Display Name.");
        }

        #region [Dispose]

        /// <summary>
        /// Disposes the designer container when called from Dispose, then passes the call to the
        /// base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion [Dispose]

        #region [Components - Code]

        /// <summary>
        /// The order given to AddRange sets the starting column indices, before the Wizard
        /// constructor inserts HeaderContentType. The base tables are wrapped in BeginInit and
        /// EndInit along with the grid.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.HeaderId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.HeaderName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.HeaderAssociationList = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.HeaderHistoryList = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.HeaderTasksList = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.HeaderIsStartManually = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.HeaderIsStartOnCreate = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.HeaderIsStartOnChange = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.panelRefreshStatus = new System.Windows.Forms.Panel();
            this.labelRefreshingLists = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._tableTaskList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._tableHistoryList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._tableAssociationList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._tableContentType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.panelRefreshStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.ButtonFace;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.HeaderId,
            this.HeaderName,
            this.HeaderAssociationList,
            this.HeaderHistoryList,
            this.HeaderTasksList,
            this.HeaderIsStartManually,
            this.HeaderIsStartOnCreate,
            this.HeaderIsStartOnChange});
            this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView.Location = new System.Drawing.Point(20, 6);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersWidth = 20;
            this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView.Size = new System.Drawing.Size(430, 335);
            this.dataGridView.TabIndex = 0;
            this.dataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellValueChanged);
            // 
            // HeaderId
            // 
            this.HeaderId.HeaderText = "Id";
            this.HeaderId.Name = "HeaderId";
            this.HeaderId.ReadOnly = true;
            this.HeaderId.Visible = false;
            this.HeaderId.Width = 41;
            // 
            // HeaderName
            // 
            this.HeaderName.HeaderText = "Workflow Name";
            this.HeaderName.MaxInputLength = 255;
            this.HeaderName.Name = "HeaderName";
            this.HeaderName.Width = 108;
            // 
            // HeaderAssociationList
            // 
            this.HeaderAssociationList.HeaderText = "Association List";
            this.HeaderAssociationList.Name = "HeaderAssociationList";
            this.HeaderAssociationList.Visible = false;
            this.HeaderAssociationList.Width = 86;
            // 
            // HeaderHistoryList
            // 
            this.HeaderHistoryList.HeaderText = "History List";
            this.HeaderHistoryList.Name = "HeaderHistoryList";
            this.HeaderHistoryList.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.HeaderHistoryList.Width = 83;
            // 
            // HeaderTasksList
            // 
            this.HeaderTasksList.HeaderText = "Task List";
            this.HeaderTasksList.Name = "HeaderTasksList";
            this.HeaderTasksList.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.HeaderTasksList.Width = 75;
            // 
            // HeaderIsStartManually
            // 
            this.HeaderIsStartManually.HeaderText = "Start Manually";
            this.HeaderIsStartManually.Name = "HeaderIsStartManually";
            this.HeaderIsStartManually.Width = 80;
            // 
            // HeaderIsStartOnCreate
            // 
            this.HeaderIsStartOnCreate.HeaderText = "Start on Create";
            this.HeaderIsStartOnCreate.Name = "HeaderIsStartOnCreate";
            this.HeaderIsStartOnCreate.Width = 84;
            // 
            // HeaderIsStartOnChange
            // 
            this.HeaderIsStartOnChange.HeaderText = "Start on Change";
            this.HeaderIsStartOnChange.Name = "HeaderIsStartOnChange";
            this.HeaderIsStartOnChange.Width = 90;
            // 
            // panelRefreshStatus
            // 
            this.panelRefreshStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelRefreshStatus.Controls.Add(this.labelRefreshingLists);
            this.panelRefreshStatus.Location = new System.Drawing.Point(19, 347);
            this.panelRefreshStatus.Name = "panelRefreshStatus";
            this.panelRefreshStatus.Size = new System.Drawing.Size(408, 22);
            this.panelRefreshStatus.TabIndex = 9;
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
            this.labelRefreshingLists.Text = "Downloading data from the SharePoint website...";
            this.labelRefreshingLists.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // PageSettingsMulti
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelRefreshStatus);
            this.Controls.Add(this.dataGridView);
            this.Description = "Select lists associated with workflow.";
            this.Name = "PageSettingsMulti";
            this.Padding = new System.Windows.Forms.Padding(17, 3, 20, 0);
            this.Title = "Settings";
            ((System.ComponentModel.ISupportInitialize)(this._tableTaskList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._tableHistoryList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._tableAssociationList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._tableContentType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.panelRefreshStatus.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion [Components]
    }
}
