/*
 * Shows a site's content types in the console and runs jobs on them. Each job starts on the UI
 * thread, does its remote or file work on a ThreadPool thread, and sends progress, results and
 * errors back to the NodeContentTypesControl through BeginInvoke or Invoke. IsRefreshInProgress is
 * shared state: RefreshData returns at once while it is set, and the last UI callback of a refresh
 * clears it. Deleting ends by queueing a new refresh, and package files are written and read with
 * Package. Selected or loaded items go to the modal Wizard, and the content-type ribbon controls
 * follow activation and deactivation of this node.
 */
using FenmeBex.DesktopConsole;
using FenmeBex.WorkflowManagement.ContentTypes;
using FenmeBex.WorkflowManagement.ZipPackage;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using FenmeBex.WorkflowMigrator.MigrateContentTypeWizard;
using FenmeBex.WorkflowMigrator.Properties;
using Microsoft.SharePoint.Client;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace FenmeBex.WorkflowMigrator
{
    public sealed class NodeContentTypes : NodeSiteChild
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NodeContentTypes"/> class.
        /// </summary>
        public NodeContentTypes() : base(Resources.StrNodeContentTypes)
        {
            // The control gets this node so it can reach the node's Console, for example for the
            // title of its details message box.
            Control = new NodeContentTypesControl(this);
            IconIndex = 4;
        }

        /// <summary>
        /// Gets or sets the control of the node.
        /// </summary>
        /// <value>The control.</value>
        public new NodeContentTypesControl Control
        {
            // The `as` cast gives null if the base control was set to some other control type.
            get { return base.Control as NodeContentTypesControl; }
            set { base.Control = value; }
        }

        /// <summary>
        /// Refreshes the node data.
        /// </summary>
        public override void RefreshData()
        {
            // A refresh asked for while one is running is dropped, not queued.
            if (IsRefreshInProgress) { return; }

            base.RefreshData();

            // The header is first drawn with the current context, then drawn again from the pool
            // thread's callback once CreateClientContext has run.
            Control.UpdateHeader(Parent.Title, ClientContext);

            ThreadPool.QueueUserWorkItem(
                obj =>
                {
                    RefreshDataImpl();
                }
            );
        }

        /// <summary>
        /// Refreshes the content types.
        /// </summary>
        private void RefreshDataImpl()
        {
            ContentTypeItemCollection rootContentTypes;
            // contentTypes stays null when fetching throws, and the final callback then skips
            // UpdateContentTypes.
            IEnumerable<ContentTypeItem> contentTypes = null;

            // Captured by the catch and by the final UI callback, which also stores any exception
            // thrown while updating the control, so both kinds of failure reach the status line
            // and the panel state.
            Exception getListsException = null;

            try
            {
                CreateClientContext();

                BeginInvoke(
                    new Action(
                    () =>
                    {
                        Control.UpdateHeader(Parent.Title, ClientContext);
                    }
                    )
                    );

                // Each progress report goes to the UI thread with BeginInvoke without waiting, so
                // fetching is not slowed by drawing. A report that arrives after the control is
                // disposed is ignored.
                rootContentTypes = ContentTypeManager.GetContentTypes(
                    ClientContext,
                    progress =>
                    {
                        BeginInvoke(
                            new Action(
                            () =>
                            {
                                if (Control.IsDisposed || !Control.IsHandleCreated) { return; }

                                Control.UpdateInProgress(true, Resources.StrRefreshing, progress);
                            }
                            )
                        );
                    }
                );

                // Drops hidden items and any item in the "_Hidden" group, so an item with Hidden
                // false but Group "_Hidden" is still left out. ToArray runs the filter here on the
                // pool thread, not later on the UI thread.
                contentTypes =
                    rootContentTypes
                    .Where(
                        item =>
                        (
                            !item.Hidden &&
                            item.Group != "_Hidden"
                        )
                    )
                    .ToArray();
            }
            catch (Exception ex)
            {
                // The exception is kept, not rethrown, so the finally block can still report it to
                // the user.
                getListsException = ex;
            }
            finally
            {
                // The final callback needs the control's handle, so this polls every 500 ms until
                // it exists, blocking the pool thread meanwhile; a disposed control ends the refresh.
                while (!Control.IsHandleCreated && !Control.IsDisposed)
                {
                    Trace.WriteLine("Control handle is not created.", "NodeContentTypes.RefreshDataImpl");
                    Thread.Sleep(500);
                }
                // If the control was disposed while polling, the callback below returns early and
                // would never clear the flag, so it is cleared here.
                if (Control.IsDisposed)
                    IsRefreshInProgress = false;

                BeginInvoke(
                new Action(
                () =>
                {
                    // Checked again because the control can be disposed between queueing and
                    // running this callback.
                    if (Control.IsDisposed || !Control.IsHandleCreated) { return; }

                    try
                    {
                        if (contentTypes != null)
                        {
                            Control.UpdateContentTypes(contentTypes);
                        }

                        // UpdateInProgress(false) hides the progress panel and enables the
                        // controls again.
                        Control.UpdateInProgress(false);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.ToString(), "NodeContentTypes.RefreshDataImpl");
                        getListsException = ex;
                    }
                    finally
                    {
                        // Cleared before the next line so that the Enabled expression sees the
                        // refresh as finished.
                        IsRefreshInProgress = false;
                        // The workflow panel is enabled only when connected, idle and free of
                        // errors from both fetching and updating the control.
                        Console.PanelWorkflow.Enabled =
                            IsConnected && !IsRefreshInProgress && getListsException == null;

                        Control.OnSelectionChanged();

                        if (getListsException != null)
                        {
                            // Passing details adds a details link to the status text, and clicking
                            // it shows this exception message. The status also hides the other
                            // controls.
                            Control.SetStatus(Resources.StrCantGetItemsList, getListsException.Message);
                        }
                    }
                }
                )
                );
            }
        }

        /// <summary>
        /// Deletes the selected content types.
        /// </summary>
        public void DeleteSelectedContentTypes()
        {
            // No percent is passed, so the progress bar stays hidden (it shows only for progress >
            // 0) until the first item is deleted.
            Control.UpdateInProgress(true, Resources.StrDeleting);

            ThreadPool.QueueUserWorkItem(
                o =>
                {
                    DeleteSelectedContentTypesImpl();
                }
                );
        }

        public void DeleteSelectedContentTypesImpl()
        {
            // Holds the title of the item being deleted, so the error message names the one that
            // failed. A failure stops the loop, and items before it stay deleted.
            string title = string.Empty;

            try
            {
                int i = 0;
                IEnumerable<ContentTypeItem> selectedContentTypes = null;

                // Invoke waits until the selection is read on the UI thread. ToArray snapshots it,
                // so selection changes during deletion do not affect the loop.
                Invoke(
                    new Action(
                        () =>
                        {
                            selectedContentTypes = Control.SelectedContentTypes.ToArray();
                        }
                        )
                    );

                foreach (ContentTypeItem package in selectedContentTypes)
                {
                    title = package.Title;
                    ContentTypeManager.DeleteContentType(ClientContext, package.ContentTypeId);

                    BeginInvoke(
                        new Action(
                            () =>
                            {
                                // ++i runs inside the UI callback. With 3 items the integer math
                                // gives 1*100/3=33, then 66, then 3*100/3=100.
                                Control.UpdateInProgress(true, Resources.StrDeleting, ++i * 100 / selectedContentTypes.Count());
                            }
                            )
                        );
                }

                BeginInvoke(
                    new Action(
                        () =>
                        {
                            // Sets the bar to 100 after the loop; with an empty selection this is
                            // the only progress update.
                            Control.UpdateInProgress(true, Resources.StrDeleting, 100);
                        }
                        )
                    );
                // Holds the pool thread 800 ms before the finally block queues the refresh, so the
                // full bar stays on screen for that time.
                Thread.Sleep(800);
            }
            catch (Exception ex)
            {
                string msg = string.Format(Resources.StrDeleteContentTypeError, title);
                Trace.WriteLine(msg);
                Trace.WriteLine(ex.ToString());

                // Invoke blocks the pool thread until the message box is closed, so the refresh is
                // queued only after that.
                Invoke(
                    new Action(
                        () =>
                        {
                            MessageBox.Show(Console.Window, msg, Resources.StrDeleteList, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        )
                    );
            }
            finally
            {
                BeginInvoke(
                    new Action(
                        () =>
                        {
                            // The list is reloaded after success and after failure, and the
                            // refresh's final callback hides the progress panel.
                            RefreshData();
                        }
                        )
                    );
            }
        }

        /// <summary>
        /// Called when container node is activated.
        /// </summary>
        public override void OnActivated()
        {
            base.OnActivated();

            // The ribbon is changed only when this node is the selected one.
            if (IsSelected)
            {
                // SuspendLayout and ResumeLayout group the visibility changes into one layout
                // pass.
                Console.Ribbon.SuspendLayout();

                Console.PanelContentType.Visible = true;
                Console.ButtonContentTypeUpload.Visible = true;

                // The panel stays disabled while disconnected or during a refresh. Refresh
                // completion enables PanelWorkflow, not this panel.
                Console.PanelContentType.Enabled = IsConnected && !IsRefreshInProgress;

                Console.Ribbon.ResumeLayout();

                Control.OnSelectionChanged();
            }
        }

        /// <summary>
        /// Called when container node is deactivated.
        /// </summary>
        public override void OnDeactivated()
        {
            base.OnDeactivated();

            // The controls are hidden whether or not the node was selected. ResumeLayout(false)
            // below applies the change without forcing an immediate layout.
            Console.Ribbon.SuspendLayout();
            {
                Console.PanelContentType.Visible = false;
                Console.ButtonContentTypeUpload.Visible = false;
            }
            Console.Ribbon.ResumeLayout(false);
        }

        /// <summary>
        /// Starts migration wizard for selected content types.
        /// </summary>
        public void StartMigrationWizard()
        {
            ThrowIfConsoleIsNull();
            // The `as` cast gives null when the active node is not a NodeSite, and that null is
            // passed on as the target site.
            var activeNode = this.Console.ActiveNode as NodeSite;

            var selectedContentTypes = this.Control.SelectedContentTypes;
            var targetSite = activeNode;

            this.StartMigrationWizard(targetSite, selectedContentTypes);
        }

        /// <summary>
        /// Starts content types migration wizard.
        /// </summary>
        /// <param name="targetSite">Site to install items into.</param>
        /// <param name="contentTypes">Selected items.</param>
        public void StartMigrationWizard(NodeSite targetSite, IEnumerable<ContentTypeItem> contentTypes)
        {
            ThrowIfConsoleIsNull();

            // An empty selection opens no wizard. Count() and ToArray() each enumerate the
            // sequence.
            if (contentTypes.Count() == 0) { return; }

            var wiz = new Wizard(Console, contentTypes.ToArray(), targetSite);

            // Modal: this call returns only when the wizard closes.
            wiz.ShowDialog(Console.Window);
        }

        public void LoadContentTypes()
        {
            using (var dlg = new OpenFileDialog())
            {
                dlg.ValidateNames = true;
                dlg.AddExtension = true;
                dlg.AutoUpgradeEnabled = true;
                dlg.CheckPathExists = true;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // FileShare.Read lets other readers open the file at the same time. The
                        // stream and package are disposed once the modal wizard returns.
                        using (var stream = new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        using (var package = new Package(stream))
                        {
                            // A package with no content types gives an information message. The
                            // return still disposes the package, the stream and the dialog.
                            if (package.ContentTypes.Count == 0)
                            {
                                MessageBox.Show(Console.Window, Resources.StrErrorNoContentTypesInFile,
                                    Resources.StrUploadContentTypeButton,
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                                return;
                            }

                            // The parent site node is the install target, and ToArray copies the
                            // items out before the package is disposed.
                            StartMigrationWizard(Parent, package.ContentTypes.ToArray());
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.ToString());
                        Trace.WriteLine("Could not load list from the file.");

                        // Any failure while opening or reading the file reuses the "no content
                        // types" text with the exception message added.
                        string msg = Resources.StrErrorNoContentTypesInFile + " " + ex.Message;

                        MessageBox.Show(Console.Window, msg, Console.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Saves selected content types to a content types package.
        /// </summary>
        public void SaveContentTypes()
        {
            // Nothing happens unless exactly one content type is selected.
            if (Control.SelectedContentTypes.Count() != 1) { return; }

            using (var dlg = new SaveFileDialog())
            {
                dlg.Filter = Resources.StrPackageFilter;

                dlg.OverwritePrompt = true;
                dlg.ValidateNames = true;
                dlg.AddExtension = true;
                dlg.AutoUpgradeEnabled = true;
                dlg.CheckPathExists = true;
                if (Control.SelectedContentTypes.Count() == 1)
                {
                    // The default name is the selected item's title, a dot, then the package
                    // extension from resources.
                    dlg.FileName = Control.SelectedContentTypes.First().Title + "." + Resources.StrPackageExtension;
                }
                else
                {
                    dlg.FileName = Parent.Title + " - Content Types." + Resources.StrPackageExtension;
                }

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // Progress is shown after the save dialog closes with OK and before the
                    // background save is queued.
                    Control.UpdateInProgress(true, Resources.StrSaving);

                    // The selection is copied on the UI thread, and the pool thread works only
                    // from this array.
                    var packages = Control.SelectedContentTypes.ToArray();

                    ThreadPool.QueueUserWorkItem(
                        o =>
                        {
                            // Declared outside the try so the finally block can dispose it.
                            Package package = null;
                            try
                            {
                                package = new Package();

                                package.SaveProgress +=
                                    (v, a) =>
                                    {
                                        // Each SaveProgress event is sent to the UI thread with
                                        // BeginInvoke, carrying its PercentDone.
                                        BeginInvoke(
                                            new Action(
                                                () =>
                                                {
                                                    Control.UpdateInProgress(true, Resources.StrSaving, a.PercentDone);
                                                }
                                                )
                                            );
                                    };

                                package.ContentTypes.AddRange(packages);
                                package.Save(dlg.FileName);

                                // Invoke keeps the pool thread waiting until the user closes the
                                // success message.
                                Invoke(
                                    new Action(
                                        () =>
                                        {
                                            if (Control.IsDisposed) { return; }

                                            Control.UpdateInProgress(false);

                                            // One saved item uses the singular words, any other
                                            // count the plural.
                                            bool single = packages.Length == 1;
                                            string msg = string.Format("{0} {1} {2}.",
                                                single ? Resources.StrContentType.ToLower() : Resources.StrContentTypes.ToLower(), // {0}
                                                single ? Resources.StrPastOne : Resources.StrPastMultiple, // {1}
                                                Resources.StrSaved.ToLower() // {2}
                                                );

                                            // Upper-cases the first character, e.g. "content type
                                            // ..." becomes "Content type ...". The format always
                                            // yields at least spaces and a period, so msg[0]
                                            // exists.
                                            msg = msg[0].ToString().ToUpper()[0] + msg.Substring(1);

                                            MessageBox.Show(Console.Window, msg, Console.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                        }
                                        )
                                    );
                            }
                            catch (Exception ex)
                            {
                                Invoke(
                                    new Action(
                                        () =>
                                        {
                                            if (Control.IsDisposed) { return; }

                                            Trace.WriteLine(Resources.StrErrorSavingLists);
                                            Trace.WriteLine(ex.ToString());

                                            string msg = Resources.StrErrorSavingLists + " " + ex.Message;

                                            MessageBox.Show(Console.Window, msg, Console.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }
                                        )
                                    );
                            }
                            finally
                            {
                                // Disposed after success and after failure.
                                if (package != null)
                                    package.Dispose();
                                // Hides the progress panel on both paths, skipped if the control
                                // has been disposed.
                                Invoke(
                                    new Action(
                                        () =>
                                        {
                                            if (Control.IsDisposed) { return; }

                                            Control.UpdateInProgress(false);
                                        }
                                        )
                                    );
                            }
                        }
                    );
                }
            }
        }
    }
}
