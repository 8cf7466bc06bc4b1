/*
 * Child node listing a site's subsites, refreshed in the background. RefreshData draws the header,
 * then a thread-pool thread loads the subsites. The results and any error go back to the control
 * on the UI thread, where IsRefreshInProgress is cleared and the status line shows the failure
 * message.
 */
using System;

using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using FenmeBex.DesktopConsole;
using FenmeBex.WorkflowMigrator.Properties;
using FenmeBex.WorkflowManagement;

namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// Represents Subsites node (<see cref="NodeSubsitesControl"/>).
    /// </summary>
    public sealed class NodeSubsites : NodeSiteChild
    {
        #region constructors

        public NodeSubsites()
            : base(Resources.StrNodeSubsites)
        {
            Control = new NodeSubsitesControl(this);
            IconIndex = 5;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets control for this node.
        /// </summary>
        public new NodeSubsitesControl Control
        {
            get
            {
                return base.Control as NodeSubsitesControl;
            }
            set
            {
                base.Control = value;
            }
        }
        #endregion

        #region Methods

        ///<see cref="NodeSiteChild.RefreshData"></see>
        public override void RefreshData()
        {
            // A refresh that is already running is not restarted.
            if (IsRefreshInProgress)
                return;

            base.RefreshData();

            // The header is drawn at once with the current context, and again after the worker has
            // called CreateClientContext.
            Control.UpdateHeader(Parent.Title, ClientContext);

            ThreadPool.QueueUserWorkItem(delegate
            {
                RefreshDataImpl();
            });
        }

        void RefreshDataImpl()
        {
            IEnumerable<Subsite> subsites = null;
            // Errors are held here rather than thrown, so they can be reported on the UI thread
            // after the wait below.
            Exception getSubsitesException = null;
            try
            {
                try
                {
                    CreateClientContext();
                    BeginInvoke(() => Control.UpdateHeader(Parent.Title, ClientContext));
                    subsites = SubsiteManager.GetSubsites(ClientContext, ClientContext.Web);
                }
                catch (Exception ex)
                {
                    getSubsitesException = ex;
                }
            }
            finally
            {
                // BeginInvoke needs a window handle, so this waits for one, checking every 500 ms,
                // unless the control is disposed meanwhile; the refresh then just ends.
                while (Control.IsHandleCreated == false && Control.IsDisposed == false)
                {
                    Trace.WriteLine("Control handle is not created.", "NodeSubsites.RefreshDataImpl");
                    System.Threading.Thread.Sleep(500);
                }
                // The callback below returns early for a disposed control and never reaches its
                // finally, so the flag is cleared here.
                if (Control.IsDisposed)
                    IsRefreshInProgress = false;

                BeginInvoke(() =>
                {
                    if (Control.IsDisposed || Control.IsHandleCreated == false)
                        return;

                    try
                    {
                        try
                        {
                            // The list is replaced only when loading succeeded.
                            if (subsites != null)
                                Control.UpdateSubsites(subsites);

                            Control.UpdateInProgress(false);
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(ex.ToString(), "NodeSubsites.RefreshDataImpl");
                            // A failure while filling the control is reported the same way as a
                            // loading failure.
                            getSubsitesException = ex;
                        }
                    }
                    finally
                    {
                        // Runs whatever happened, so the node can be refreshed again and
                        // selection-dependent state is recomputed.
                        IsRefreshInProgress = false;

                        Control.OnSelectionChanged();

                        if (getSubsitesException != null)
                            Control.SetStatus(Resources.StrCantGetSubsitesList, getSubsitesException.Message);
                    }
                });
            }
        }

        ///<see cref="NodeBase.OnActivated"></see>
        public override void OnActivated()
        {
            base.OnActivated();

            // Only the selected node hides the folder panel and re-evaluates selection-dependent
            // state.
            if (IsSelected)
            {
                Console.Ribbon.SuspendLayout();

                Console.PanelFolder.Visible = false;

                Console.Ribbon.ResumeLayout();

                Control.OnSelectionChanged();
            }
        }

        ///<see cref="NodeBase.OnDeactivated"></see>
        public override void OnDeactivated()
        {
            base.OnDeactivated();

            Console.Ribbon.SuspendLayout();

            Console.Ribbon.ResumeLayout(false);
        }
        #endregion
    }
}
