/*
 * Tree node for a site's workflows. It runs the slow API and file work on thread-pool threads and
 * sends every UI change back through BeginInvoke or Invoke. RefreshData is guarded by
 * IsRefreshInProgress, updates the header, then queues RefreshDataImpl. That method fetches the
 * workflows with progress updates and finally, on the UI thread, fills the list, clears the flag
 * and enables the ribbon panel. Deleting and saving follow the same worker pattern, and a delete
 * always ends in a refresh. Loading a package file and choosing selected workflows both lead into
 * the modal migration wizard. Activation shows the ribbon controls and deactivation hides them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FenmeBex.WorkflowManagement;
using FenmeBex.WorkflowManagement.Workflows;
using FenmeBex.WorkflowManagement.ZipPackage;
using FenmeBex.WorkflowMigrator.MigrateWorkflowWizard;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator
{
    public sealed class NodeWorkflows : NodeSiteChild
    {
        public NodeWorkflows()
            : base(Resources.StrNodeWorkflows)
        {
            // The control is built with this node, and icon index 2 picks this node's tree image.
            Control = new NodeWorkflowsControl(this);
            IconIndex = 2;
        }

        public NodeWorkflowsControl Control
        {
            get { return base.Control as NodeWorkflowsControl; }
            set { base.Control = value; }
        }

        public override void RefreshData()
        {
            // A call made while a refresh is running returns without queuing a second fetch. The
            // flag is cleared only in RefreshDataImpl: in its final UI callback, or earlier if the
            // control has been disposed.
            if (IsRefreshInProgress)
                return;

            base.RefreshData();

            // Update immediately, because that's fast
            Control.UpdateHeader(Parent.Title, ClientContext);

            // Offload communication with the API to another thread
            ThreadPool.QueueUserWorkItem((obj) => RefreshDataImpl());
        }

#region Async Data refresh

        public void RefreshDataImpl()
        {
            WorkflowItemCollection workflows = null;
            System.Exception getWorkflowsException = null;
            try
            {
                // The client context is created on the worker thread, so the header is redrawn
                // afterwards with the new context.
                CreateClientContext();

                // Update immediately, because that's fast
                BeginInvoke((Action)(() => Control.UpdateHeader(Parent.Title, ClientContext)));

                // Progress callbacks come from the worker thread and are marshalled to the UI
                // thread. Each one is dropped if the control is gone by the time it runs.
                workflows = WorkflowManager.GetWorkflows(ClientContext,
                    progress =>
                        BeginInvoke((Action)(() =>
                        {
                            if (Control.IsDisposed || !Control.IsHandleCreated)
                                return;
                            Control.UpdateInProgress(true, Resources.StrRefreshing, progress);
                        }))
                        );

                // Shows the bar at 100% and holds it about 300 ms before the final callback hides
                // it.
                BeginInvoke((Action)(() => Control.UpdateInProgress(true, Resources.StrRefreshing, 100)));
                Thread.Sleep(300);
            }
            catch (System.Exception ex)
            {
                // The failure is kept rather than rethrown so the UI callback below can report it
                // in the status area.
                getWorkflowsException = ex;
            }
            finally
            {
                // BeginInvoke needs a window handle, so this polls every 500 ms until one exists.
                // A control disposed meanwhile gets none; the refresh then just ends.
                while (!Control.IsHandleCreated && !Control.IsDisposed)
                {
                    Trace.WriteLine("Control handle is not created.", "NodeWorkflows.RefreshDataImpl");
                    Thread.Sleep(500);
                }
                // A disposed control makes the UI callback return early, so the flag is cleared
                // here instead; otherwise later refreshes would always be skipped.
                if (Control.IsDisposed)
                    IsRefreshInProgress = false;

                BeginInvoke((Action)(() =>
                {
                    if (Control.IsDisposed || !Control.IsHandleCreated)
                        return;

                    try
                    {
                        // workflows stays null when the fetch failed, and the previous list is
                        // then left as it was.
                        if (workflows != null)
                            Control.UpdateWorkflowsList(workflows);
                        Control.UpdateInProgress(show: false);
                    }
                    catch (System.Exception ex)
                    {
                        Trace.WriteLine(ex.ToString(), "NodeWorkflows.RefreshDataImpl");
                        getWorkflowsException = ex;
                    }
                    finally
                    {
                        // The flag is cleared before the panel check, so the panel's state depends
                        // only on the connection and on whether an error occurred.
                        IsRefreshInProgress = false;

                        // Update commands
                        Console.PanelWorkflow.Enabled = IsConnected && !IsRefreshInProgress && getWorkflowsException == null;
                        Control.OnSelectionChanged();

                        if (getWorkflowsException != null)
                            Control.SetStatus(Resources.StrCantGetItemsList, getWorkflowsException.Message);
                    }
                })
                    );
            }
        }

#endregion

        public void DeleteSelectedWorkflows()
        {
            // Progress starts at 0 on the UI thread before the worker is queued.
            Control.UpdateInProgress(true, Resources.StrDeleting, 0);
            ThreadPool.QueueUserWorkItem((o) => DeleteSelectedWorkflowsImpl());
        }

        public void DeleteSelectedWorkflowsImpl()
        {
            string packageTitle = string.Empty;
            try
            {
                int i = 0;
                IEnumerable<WorkflowItem> selectedWorkflows = null;
                // Invoke blocks until the UI thread has copied the selection into an array, so the
                // worker loops over a fixed snapshot while the list may change.
                Invoke((Action)(() => { selectedWorkflows = Control.SelectedWorkflows.ToArray(); }));

                foreach (WorkflowItem package in selectedWorkflows)
                {
                    packageTitle = package.Title;
                    WorkflowManager.DeleteWorkflow(ClientContext, package.OnlineFolderName, (Guid?)null);
                    // The counter is incremented in each UI callback. With 3 selected items,
                    // integer division gives 100/3=33, 200/3=66 and 300/3=100.
                    BeginInvoke((Action)(() => Control.UpdateInProgress(true, Resources.StrDeleting, (++i) * 100 / selectedWorkflows.Count())));
                }

                BeginInvoke((Action)(() => Control.UpdateInProgress(true, Resources.StrDeleting, 100)));                
                Thread.Sleep(800);
            }
            catch (System.Exception ex)
            {
                {
                    // packageTitle names the workflow whose delete failed, or is empty if the
                    // failure came before the loop. Workflows after the failing one are not
                    // attempted.
                    string msg = string.Format(Resources.StrDeleteWorkflowError, packageTitle);
                    Trace.WriteLine(msg);
                    Trace.WriteLine(ex.ToString());
                    // Invoke keeps the worker waiting until the user dismisses the error box.
                    Invoke((Action)(() => MessageBox.Show(Console.Window, msg, Resources.StrDeleteWorkflow, MessageBoxButtons.OK, MessageBoxIcon.Error)));
                }
            }
            finally
            {
                // The refresh runs whatever the outcome, so the list shows every delete that
                // succeeded.
                BeginInvoke((Action)(() => RefreshData()));
            }
        }

        public override void OnActivated()
        {
            base.OnActivated();

            if (IsSelected)
            {
                Console.Ribbon.SuspendLayout();                
                Console.PanelWorkflow.Visible = true;
                // Workflow commands are enabled only when the node is connected and at least one
                // workflow is selected.
                Console.PanelWorkflow.Enabled = IsConnected && Control.SelectedWorkflows.Count() > 0;
                Console.ButtonWorkflowUpload.Visible = true;
                Console.Ribbon.ResumeLayout();
            }
        }

        public override void OnDeactivated()
        {
            base.OnDeactivated();

            // Hide ribbon Packages group
            Console.Ribbon.SuspendLayout();            
            Console.ButtonWorkflowUpload.Visible = false;
            Console.PanelWorkflow.Visible = false;
            Console.Ribbon.ResumeLayout(false);
        }

        public void StartWorkflowMigratorWizard()
        {
            IEnumerable<WorkflowItem> packages = Control.SelectedWorkflows;
            // The target site is the console's active node when that node is a NodeSite; otherwise
            // it is null.
            NodeSite nodeTargetSite = Console.ActiveNode as NodeSite;
            StartWorkflowMigratorWizard(nodeTargetSite, packages);
        }

        public void StartWorkflowMigratorWizard(NodeSite targetSite, IEnumerable<WorkflowItem> packages)
        {
            ThrowIfConsoleIsNull();

            // With no packages there is nothing to migrate, so no wizard opens.
            if (packages.Count() == 0)
                return;

            // The wizard receives an array copy and is disposed once its modal dialog closes.
            using (Wizard wizard = new Wizard(Console, packages.ToArray(), targetSite))
            {
                wizard.ShowDialog();
            }
        }

        public void SaveWorkflows()
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = Resources.StrPackageFilter;
                dlg.OverwritePrompt = true;
                dlg.ValidateNames = true;
                dlg.AddExtension = true;
                dlg.AutoUpgradeEnabled = true;
                dlg.CheckPathExists = true;

                // One selection suggests "<title>.<extension>"; several suggest "<site title> -
                // Workflows.<extension>".
                if (Control.SelectedWorkflows.Count() == 1)
                    dlg.FileName = Control.SelectedWorkflows.First().Title + "." + Resources.StrPackageExtension;
                else
                    dlg.FileName = Parent.Title + " - Workflows." + Resources.StrPackageExtension;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    Control.UpdateInProgress(true, Resources.StrSaving, 0);
                    // The selection is copied on the UI thread before the worker starts, so the
                    // save writes exactly what was selected when the user confirmed.
                    WorkflowItem[] packages = Control.SelectedWorkflows.ToArray();
                    ThreadPool.QueueUserWorkItem((o) =>
                    {
                        Package package = null;
                        try
                        {
                            package = new Package();
                            package.SaveProgress += (v, a) => BeginInvoke((Action)(() => Control.UpdateInProgress(true, Resources.StrSaving, a.PercentDone)));
                            package.Workflows.AddRange(packages);
                            package.Save(dlg.FileName);

                            Invoke((Action)(() =>
                            {
                                if (Control.IsDisposed)
                                    return;
                                Control.UpdateInProgress(show: false);

                                // The message is built from a singular or plural noun, the
                                // matching verb form and the lower-cased "saved" string.
                                bool single = packages.Length == 1;
                                string msg = string.Format("{0} {1} {2}.",
                                    single ? Resources.StrWorkflow : Resources.StrWorkflows,
                                    single ? Resources.StrPastOne : Resources.StrPastMultiple,
                                    Resources.StrSaved.ToLower());
                                MessageBox.Show(Console.Window, msg, Console.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }));
                        }
                        catch (System.Exception ex)
                        {
                            Invoke((Action)(() =>
                            {
                                if (Control.IsDisposed)
                                    return;
                                Trace.WriteLine(Resources.StrErrorSavingWorkflow);
                                Trace.WriteLine(ex.ToString());
                                string msg = Resources.StrErrorSavingWorkflow + " " + ex.Message;
                                MessageBox.Show(Console.Window, msg, Console.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }));
                        }
                        finally
                        {
                            // The package is disposed and the progress display hidden whether
                            // saving succeeded or failed.
                            if (package != null)
                                package.Dispose();
                            Invoke((Action)(() =>
                            {
                                if (Control.IsDisposed)
                                    return;
                                Control.UpdateInProgress(show: false);
                            }));
                        }
                    });
                }
            }
        }

        public void LoadWorkflows()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.ValidateNames = true;
                dlg.AddExtension = true;
                dlg.AutoUpgradeEnabled = true;
                dlg.CheckPathExists = true;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        using (FileStream stream = new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            using (Package package = new Package(stream))
                            {
                                // No workflows loaded or they are of different types
                                if (package.Workflows.Count == 0 || package.Workflows.Any(w => w.WorkflowType != package.Workflows[0].WorkflowType))
                                {
                                    MessageBox.Show(Console.Window, Resources.StrErrorNoWorkflowsInFile,
                                         Resources.StrUploadWorkflowButton, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    return;
                                }

                                // The wizard runs modally inside both using blocks, so the stream
                                // and package stay open until it closes; the target is this node's
                                // parent site.
                                StartWorkflowMigratorWizard(Parent, package.Workflows.ToArray());
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Failures while opening or parsing the file, or inside the wizard, all
                        // end up in this one error box.
                        Trace.WriteLine(ex.ToString());
                        Trace.WriteLine("Could not load workflows from the file.");
                        string msg = Resources.StrErrorLoadingWorkflows + " " + ex.Message;
                        MessageBox.Show(Console.Window, msg, Console.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
    }
}
