/*
 * Serves as the base for tree nodes under a site node, giving each its own SharePoint client
 * context cloned from the parent site's and showing the site ribbon panel while it is active.
 * CreateClientContext needs the parent site to hold a context already, or it throws. RefreshData
 * marks a refresh as running and starts the progress display, and IsConnected reads false while
 * that mark is set.
 */
namespace FenmeBex.WorkflowMigrator
{
    using FenmeBex.DesktopConsole;
    using FenmeBex.WorkflowMigrator.Common;
    using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
    using FenmeBex.WorkflowMigrator.Properties;
    using Microsoft.SharePoint.Client;
    using System;
    using System.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Windows.Forms;
    public abstract class NodeSiteChild : Node
    {
        public NodeSiteChild(string title) : base(title)
        {
        }

        protected ClientContextEx ClientContext { get; set; }

        public MigratorConsole Console
        {
            get { return base.Console as MigratorConsole; }
        }

        public NodeSite Parent
        {
            get { return base.Parent as NodeSite ; }
        }

        public NodeSiteChildControl Control
        {
            get { return base.Control as NodeSiteChildControl; }
            set { base.Control = value; }
        }

        public override void OnAddedToConsole()
        {
            base.OnAddedToConsole();
        }

        public bool IsRefreshInProgress { get; protected set; }

        public bool IsConnected
        {
            // This checks the parent's context, not this node's own, and also requires that no
            // refresh is running and no error message is shown.
            get { return Parent.ClientContext != null && !IsRefreshInProgress && !Control.IsErrorMessageVisible; }
        }

        public virtual void RefreshData()
        {
            IsRefreshInProgress = true;
            Control.SetStatus(string.Empty);
            Control.UpdateInProgress(true, Resources.StrRefreshing, 0);
        }

        public override void OnActivated()
        {
            base.OnActivated();

            if (IsSelected)
            {
                // Layout is suspended so the panel swap and button updates apply together.
                Console.Ribbon.SuspendLayout();
                Console.PanelFolder.Visible = false;
                Console.PanelSite.Visible = true;
                Console.ButtonSiteConnect.Checked = Parent.IsConnected;
                Console.ButtonSiteRefresh.Enabled = Parent.IsConnected;
                // Upload also stays off while the parent is still connecting.
                Console.ButtonWorkflowUpload.Enabled = Parent.IsConnected && !Parent.IsConnectingInProgress;
                Console.Ribbon.ResumeLayout();
            }
        }
        public override void OnDeactivated()
        {
            base.OnDeactivated();
            // Hides the panel whether or not the node was selected.
            Console.PanelSite.Visible = false;
        }

        public void CreateClientContext()
        {
            // Creates the context once; later calls keep the existing one.
            if (ClientContext == null)
            {
                if (Parent.ClientContext == null)
                {
                    throw new InvalidOperationException("Parent.ClientContext cannot be null.");
                }

                // The clone and first query run under a lock on the parent's context, serialising
                // them with other code that locks that object.
                lock (Parent.ClientContext)
                {
                    var cc = (ClientContextEx)Parent.ClientContext.Clone();
                    cc.Load(cc.Web.CurrentUser);
                    // The round trip runs before assignment, so a failed query leaves
                    // ClientContext null for a retry.
                    cc.ExecuteQuery();

                    ClientContext = cc;
                }
            }
        }
        /// <summary>
        /// Orders NodeSubsites after other siblings; all other pairs use the base comparison.
        /// </summary>
        protected override int Compare(Node other)
        {
            if (other is NodeSubsites)
                return -1;
            if (this is NodeSubsites)
                return 1;
            return base.Compare(other);
        }
    }
}
