/*
 * Fills four tables from the target SharePoint site on a background worker: visible lists, task
 * lists, workflow history lists and available content types. The constructor that takes a wizard
 * defines the table columns and wires the worker's events to virtual OnDoWork and
 * OnRunWorkerCompleted; loading starts through RunWorkerAsync. While the worker runs, IsDataValid
 * reports false. GetOldestRowId and IsWorkflowNameValid help choose a default row and check a
 * name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.SharePoint.Client;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using FenmeBex.WorkflowManagement;
using FenmeBex.WorkflowMigrator.Properties;
using System.ComponentModel;

namespace FenmeBex.WorkflowMigrator.MigrateWorkflowWizard
{
    public class PageSettingsCommon : PageBase
    {
        protected ClientContextEx ClientContext
        {
            get
            {
                return Wizard.TargetClientContext;
            }
        }

        protected DataTable _tableTaskList = new DataTable();
        protected DataTable _tableHistoryList = new DataTable();
        protected DataTable _tableAssociationList = new DataTable();
        protected DataTable _tableContentType = new DataTable();
        protected static class ColumnNames
        {
            public static readonly string ID = "ID";
            public static readonly string DisplayName = "DisplayName";
            public static readonly string Created = "Created";
        }

        public PageSettingsCommon()
        {
        }

        public PageSettingsCommon(Wizard wizard)
            : base(wizard)
        {
            _tableTaskList.Columns.Add(ColumnNames.ID, typeof(Guid));
            _tableTaskList.Columns.Add(ColumnNames.DisplayName, typeof(string));
            _tableTaskList.Columns.Add(ColumnNames.Created, typeof(DateTime));

            _tableHistoryList.Columns.Add(ColumnNames.ID, typeof(Guid));
            _tableHistoryList.Columns.Add(ColumnNames.DisplayName, typeof(string));
            _tableHistoryList.Columns.Add(ColumnNames.Created, typeof(DateTime));

            _tableAssociationList.Columns.Add(ColumnNames.ID, typeof(Guid));
            _tableAssociationList.Columns.Add(ColumnNames.DisplayName, typeof(string));
            _tableAssociationList.Columns.Add(ColumnNames.Created, typeof(DateTime));

            // Content type IDs are kept as strings, and this table has no Created column.
            _tableContentType.Columns.Add(ColumnNames.ID, typeof(string));
            _tableContentType.Columns.Add(ColumnNames.DisplayName, typeof(string));

            _backgroundWorker = new BackgroundWorker();
            // The lambdas forward to the virtual methods, so overrides in derived classes receive
            // the worker's events.
            _backgroundWorker.DoWork += (e, a) => OnDoWork(e, a);
            _backgroundWorker.RunWorkerCompleted += (e, a) => OnRunWorkerCompleted(e, a);
        }

        /// <summary>
        /// Runs on the worker's thread. Rows are cleared first so a second run replaces the tables'
        /// contents instead of appending to them.
        /// </summary>
        protected virtual void OnDoWork(object sender, DoWorkEventArgs e)
        {
            _tableAssociationList.Rows.Clear();
            _tableHistoryList.Rows.Clear();
            _tableTaskList.Rows.Clear();
            _tableContentType.Rows.Clear();

            Microsoft.SharePoint.Client.Web web = ClientContext.Web;
            ContentTypeCollection cc = web.AvailableContentTypes;
            // Load only queues the content types; they and the lists are fetched together by the
            // ExecuteQuery below.
            ClientContext.Load(cc);

            var lists = SharePointUtils.GetLists(ClientContext);
            ClientContext.ExecuteQuery();

            // When the first query returns no lists, the same requests are built and sent once
            // more, and whatever that second query returns is used.
            if (lists.Count() == 0)
            {
                web = ClientContext.Web;
                cc = web.AvailableContentTypes;
                ClientContext.Load(cc);
                lists = SharePointUtils.GetLists(ClientContext);
                ClientContext.ExecuteQuery();
            }

            // Hidden lists are left out of the association table but are still sorted into the
            // task and history tables.
            foreach (List dbList in lists)
            {
                // If the list isn't hidden, add it to the menu list.
                if (!dbList.Hidden)
                {
                    _tableAssociationList.Rows.Add(dbList.Id, dbList.Title, dbList.Created);
                }

                // A list's BaseTemplate matches at most one case, so it lands in at most one of
                // the task and history tables.
                switch (dbList.BaseTemplate)
                {
                    // If this is a tasks list, store its information for one of the menus.
                    case (int)ListTemplateType.Tasks:
                        _tableTaskList.Rows.Add(dbList.Id, dbList.Title, dbList.Created);
                        break;

                    // If this is a workflow history list, store its information for one of the menus.
                    case (int)ListTemplateType.WorkflowHistory:
                        _tableHistoryList.Rows.Add(dbList.Id, dbList.Title, dbList.Created);
                        break;
                }
            }

            // If no valid history lists exist, we're going to add an option to the last menu area.
            if (_tableHistoryList.Rows.Count == 0)
            {
                _tableHistoryList.Rows.Add(Guid.Empty, Resources.StrNewHistoryList, DateTime.Now);
            }

            // If no valid task lists exist, we're also going to add an option to the last menu area..
            if (_tableTaskList.Rows.Count == 0)
            {
                // Guid.Empty marks the placeholder row. Its Created of DateTime.Now also makes it
                // the row GetOldestRowId returns when it is alone in its table.
                _tableTaskList.Rows.Add(Guid.Empty, Resources.StrNewTaskList, DateTime.Now);
            }
            
            // Get a collection of the ContentTypes currently on the server.
            foreach (ContentType ct in web.AvailableContentTypes)
            {
                // Add the current Content Type to the table.
                _tableContentType.Rows.Add(ct.Id.ToString(), ct.Name);
            }
        }

        /// <summary>
        /// Empty hook for when OnDoWork finishes; BackgroundWorker raises it through the
        /// synchronization context captured when the work started, and overrides can use the filled
        /// tables here.
        /// </summary>
        protected virtual void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        BackgroundWorker _backgroundWorker = null;

        protected bool IsWorkerBusy
        {
            get
            {
                return _backgroundWorker.IsBusy;
            }
        }

        /// <summary>
        /// Ignores the request while a run is in progress, since BackgroundWorker throws when
        /// started again while busy.
        /// </summary>
        protected void RunWorkerAsync()
        {
            if (IsWorkerBusy)
                return;

            _backgroundWorker.RunWorkerAsync();
        }

        public override bool IsDataValid
        {
            get
            {
                if (IsWorkerBusy)
                    return false;

                return base.IsDataValid;
            }
        }

        /// <summary>
        /// Returns the ID of the row with the earliest Created value, keeping the first one seen on
        /// ties. The start value of now plus five days lets any earlier row win: for rows created
        /// yesterday and a week ago, it returns the week-old one. An empty table, or one without
        /// both columns such as the content type table, gives Guid.Empty.
        /// </summary>
        protected static Guid GetOldestRowId(DataTable tbl)
        {
            if (!tbl.Columns.Contains(ColumnNames.ID) || !tbl.Columns.Contains(ColumnNames.Created))
            {
                return Guid.Empty;
            }

            Guid olderId = Guid.Empty;
            var olderCreated = DateTime.Now.AddDays(5);
            foreach (DataRow row in tbl.Rows)
            {
                var created = (DateTime)row[ColumnNames.Created];
                if (created < olderCreated)
                {
                    olderId = (Guid)row[ColumnNames.ID];
                    olderCreated = created;
                }
            }

            return olderId;
        }

        public bool IsWorkflowNameValid(string workflowName)
        {
            // Null, empty, and the directory names "." and ".." are rejected outright.
            if (string.IsNullOrEmpty(workflowName)
                  || workflowName == "."
                  || workflowName == "..")
            {
                return false;
            }

            // Any character not allowed in a file name fails the check, so "a/b" returns false
            // while "Approval flow" passes.
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                if (workflowName.Contains(c))
                {
                    return false;
                }
            }

            return true;
        }
    }

}
