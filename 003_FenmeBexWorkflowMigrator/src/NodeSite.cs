/*
 * Tree node for one SharePoint site that owns a client context and handles connecting, refreshing
 * and disconnecting. Connect picks the credentials and hands off to RefreshConnection.
 * RefreshConnection authenticates and rebuilds the child nodes on a thread-pool thread, sending
 * every UI step back through Invoke or BeginInvoke. SetConnectionState keeps NodeSiteControl in
 * step with the node, and while the node is selected Activated copies IsConnected and
 * IsConnectingInProgress onto the console ribbon. A refused authorization ends in a credentials
 * form; any other failure ends in Disconnect with the error message.
 */
using System;

using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;

using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using FenmeBex.DesktopConsole;
using FenmeBex.WorkflowMigrator.Properties;
using FenmeBex.WorkflowMigrator.Common;
using NodeConnectionState = FenmeBex.WorkflowMigrator.NodeSiteChildControl.ConnectionState;
using Microsoft.SharePoint.Client;

namespace FenmeBex.WorkflowMigrator
{
    public class NodeSite : Node
    {
        #region fields

        /// <summary>
        /// Null whenever the node is not connected. IsConnected reads only this field, so it is
        /// disposed and cleared together wherever a connection ends.
        /// </summary>
        ClientContextEx _clientContext;

                        #endregion

        #region constructors

        /// <summary>
        /// Starts disconnected with no children. The stored Username and Password are the fallback
        /// credentials for Connect and are passed on to subsite nodes built by GetSubsiteNodes.
        /// </summary>
        public NodeSite(string title, string url, string username, string password)
            : base(title)
        {
            SavedNodes = new List<NodeSite>();

            this.IconIndex = 1;

            Control = new NodeSiteControl(this);
            Control.SetConnectionState(NodeConnectionState.Disconnected);

            this.Url = url;
            this.Username = username;
            this.Password = password;
		}
		#endregion

        #region properties

        public ClientContextEx ClientContext
        {
            get
            {
                if (!IsConnected) return null;

                return _clientContext;
            }
        }

        public new MigratorConsole Console
        {
            get
            {
                return base.Console as MigratorConsole;
            }
        }

        public new NodeSiteControl Control
        {
            get
            {
                return base.Control as NodeSiteControl;
            }

            protected set
            {
                base.Control = value;
            }
        }

        /// <summary>
        /// When set, CreateClientContext builds the context from these cookies and skips the
        /// credentials login. The username form clears it before connecting.
        /// </summary>
        public System.Net.CookieCollection Cookies { get; set; }

        public bool IsConnected
        {
            get
            {
                return _clientContext != null;
            }
        }

        public bool IsConnectingInProgress { get; private set; }

        public bool IsPasswordEmpty
        {
            get
            {
                return string.IsNullOrEmpty(Password);
            }
        }

        public string Password { internal get; set; }

        public List<NodeSite> SavedNodes { get; private set; }

        public string Url { get; set; }

        public string Username { get; set; }

        #endregion

        /// <summary>
        /// Credentials chosen by the last Connect call and read by CreateClientContext on the
        /// worker thread. The username form also prefills its field from CurrentUsername.
        /// </summary>
        public string CurrentUsername { get; private set; }

        public string CurrentPassword { get; private set; }

        #region methods

        public void Connect()
        {
            Connect(null, null);
        }

        /// <summary>
        /// Does nothing when already connected. Typed credentials replace the stored ones only if
        /// both are non-empty, so Connect(name, "") falls back to Username and Password. The login
        /// runs asynchronously in RefreshConnection, so this returns while the node is still
        /// connecting.
        /// </summary>
        public void Connect(string username, string password)
        {
            if (IsConnected)
                return;

            IsConnectingInProgress = true;

            Control.SetConnectionState(NodeConnectionState.ConnectingInProgress);

            if (_clientContext != null)
            {
                _clientContext.Dispose();
                _clientContext = null;
            }

            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                CurrentUsername = username;
                CurrentPassword = password;
            }
            else
            {
                CurrentUsername = Username;
                CurrentPassword = Password;
            }

            RefreshConnection(true);
        }

        public void Disconnect()
        {
            Disconnect(null);
		}

        /// <summary>
        /// Runs on the UI thread, including when the RefreshConnection worker reports a failure. A
        /// non-empty details becomes the clickable message on the status label.
        /// </summary>
        public void Disconnect(string details)
        {
            if (_clientContext != null)
            {
                _clientContext.Dispose();
                _clientContext = null;
            }

            try
            {
                Console.BeginUpdate();

                // Children are removed between BeginUpdate and EndUpdate so the console redraws
                // once. EndUpdate is in finally so an exception cannot leave the console
                // suspended.
                while (Nodes.Count() > 0)
                    Nodes.First().Remove();

                // Reselects this node if it is still in the console, so the selection does not
                // stay on a child that was just removed.
                if (Console.GetNode(Id) != null)
                    Select();

                IsConnectingInProgress = false;
                Control.SetConnectionState(NodeConnectionState.Disconnected, details);
                Activated();
            }
            finally
            {
                Console.EndUpdate();
            }

        }

        public override void OnActivated()
        {
            base.OnActivated();

            Activated();
        }

        public override void OnDeactivated()
        {
			base.OnDeactivated();

			Console.Ribbon.SuspendLayout();
			Console.PanelSite.Visible = false;
			Console.PanelWorkflow.Visible = false;
			Console.Ribbon.ResumeLayout(false);
        }

        /// <summary>
        /// Runs only for a connected node that is not already busy. RefreshConnection recreates the
        /// context only when it is null, so a refresh keeps the context and reloads only the child
        /// nodes.
        /// </summary>
        public void Refresh()
        {
            if (IsConnected == false || IsConnectingInProgress == true)
                return;

            IsConnectingInProgress = true;

            Activated();

            RefreshConnection(false);
        }

        /// <summary>
        /// Updates the ribbon only while this node is selected. Example: during a refresh
        /// (connected and in progress) the connect button stays checked and refresh stays enabled,
        /// while the workflow panel and upload button are disabled until the refresh ends.
        /// </summary>
        void Activated()
        {
            if (IsSelected == false)
                return;

            Console.Ribbon.SuspendLayout();

            Console.PanelFolder.Visible = false;
            Console.PanelSite.Visible = true;
            Console.PanelWorkflow.Enabled = IsConnected && !IsConnectingInProgress;

            Console.ButtonSiteConnect.Checked = IsConnected || IsConnectingInProgress;
            Console.ButtonSiteRefresh.Enabled = IsConnected;
            Console.ButtonWorkflowUpload.Enabled = IsConnected && !IsConnectingInProgress;

            Console.Ribbon.ResumeLayout();
        }

        /// <summary>
        /// Cookies take priority and return Office365 without a server call. Otherwise the
        /// authenticator logs in with the current credentials, or with its parameterless Login when
        /// CurrentPassword is empty, and then tests the connection. Loading Web and CurrentUser
        /// forces a round trip, so bad credentials or URLs throw here, inside RefreshConnection's
        /// try.
        /// </summary>
        SharePointClientAuthenticator.Authentication CreateClientContext()
        {
            if (Cookies != null)
            {
                _clientContext = new ClientContextEx(Url, Cookies);

                return SharePointClientAuthenticator.Authentication.Office365;
            }

            SharePointClientAuthenticator caa = new SharePointClientAuthenticator(Url);

            if (string.IsNullOrEmpty(CurrentPassword) == false)
            {
                caa.Login(new NetworkCredential(CurrentUsername, CurrentPassword));
            }
            else
            {
                caa.Login();
            }

            caa.TestConnection(null);

            _clientContext = caa.CreateClientContext();

            _clientContext.Load(_clientContext.Web);
            _clientContext.Load(_clientContext.Web.CurrentUser);
            _clientContext.ExecuteQuery();

            return caa.AuthenticationMethod;
        }

        /// <summary>
        /// Loads the direct subwebs and builds one node per subweb, whose URL is the site
        /// collection URL plus the subweb's server-relative URL, carrying over the stored
        /// credentials. Nodes are created on the UI thread. A refused access returns the list as
        /// collected so far.
        /// </summary>
        List<NodeSite> GetSubsiteNodes(ClientContextEx ctx)
        {
            if (_clientContext == null)
                throw new ArgumentNullException("ctx");

            List<NodeSite> r = new List<NodeSite>();

            try
            {
                ctx.Load(ctx.Site, s => s.Url);
                ctx.Load(ctx.Web.Webs);
                ctx.ExecuteQuery();
                foreach (Web web in ctx.Web.Webs)
                {
                    Invoke(() =>
                        {
                            if (Control.IsDisposed)
                                return;

                            r.Add(new NodeSite(web.Title, ctx.Site.Url + web.ServerRelativeUrl, Username, Password));
                        });
                }
            }
            catch (ServerUnauthorizedAccessException)
            {
                return r;
            }

            return r;
        }

        /// <summary>
        /// Work runs on a thread-pool thread. isConnectFirst forces a new context, while a refresh
        /// reuses the existing one.
        /// </summary>
        void RefreshConnection(bool isConnectFirst)
        {
            IsConnectingInProgress = true;

			ThreadPool.QueueUserWorkItem((object arg) =>
            {
                try
                {
                    if (isConnectFirst || _clientContext == null)
                        CreateClientContext();

                    if (_clientContext != null)
                    {
                        Node selectedNode = null;

                        // Invoke blocks until the UI thread has run the lambda, so selectedNode is
                        // set before it is read below.
                        Invoke(() =>
                        {
                            selectedNode = Console.ActiveNode;
                            Console.BeginUpdate();
                        });
                        try
                        {
                            // refresh child nodes
                            RefreshChildren();

                            Invoke(() => Expand());

                            // restoring selection
                            if (selectedNode != null)
                            {
                                // The rebuild may have removed the previously active node, so it
                                // is reselected only if the console still finds its Id.
                                Invoke(() =>
                                {
                                    if (Console.GetNode(selectedNode.Id) != null)
                                        selectedNode.Select();
                                });
                            }
                        }
                        finally
                        {
                            Invoke(() => Console.EndUpdate());
                        }
                    }

                    // Cleared before the queued Activated call so the ribbon is set up as for a
                    // finished connection.
                    IsConnectingInProgress = false;

                    BeginInvoke(() => Control.SetConnectionState(NodeConnectionState.Connected));

                    BeginInvoke(() => Activated());
                }
                catch (ClientContextUnauthorizedException ex)
                {
                    // show credentials control
                    Invoke(() =>
                    {
                        if (Control.IsDisposed || !Control.IsHandleCreated)
                            return;

                        // The refused context is dropped so IsConnected stays false while the form
                        // is shown. IsCookiesRequired chooses the cookie form over the username
                        // form.
                        if (_clientContext != null)
                        {
                            _clientContext.Dispose();
                            _clientContext = null;
                        }

                        Control.ShowCredentialsControl(ex.IsCookiesRequired);
                    });
                }
                catch (Exception ex)
                {
                    // Any other failure ends in Disconnect on the UI thread, which puts the
                    // exception message behind the status label's details link.
                    IsConnectingInProgress = false;

                    Invoke(() =>
                    {
                        if (Control.IsDisposed || !Control.IsHandleCreated)
                            return;

                        string details = ex.Message;
                        Disconnect(details);
                    });
                }
            });
        }

        /// <summary>
        /// Each child type is refreshed on the UI thread in this fixed order, which is also the
        /// order in which missing children are added.
        /// </summary>
        void RefreshChildren()
        {
            Invoke(RefreshChildNode<NodeWorkflows>);
            Invoke(RefreshChildNode<NodeLists>);
            Invoke(RefreshChildNode<NodeSubsites>);
            Invoke(RefreshChildNode<NodeContentTypes>);
        }

        /// <summary>
        /// Reuses the first existing child of type T, or creates and adds one only when none
        /// exists, so repeated refreshes do not add a second child of that type.
        /// </summary>
        void RefreshChildNode<T>() where T : NodeSiteChild, new()
        {
            var node = GetFirstChild<T>();
            if (node == null)
            {
                node = new T();
                AddChildNode(node);
            }

            node.RefreshData();
        }

        /// <summary>
        /// Ranks a site after any NodeFolder sibling; all other pairs use the base ordering.
        /// </summary>
        protected override int Compare(Node other)
        {
            if (other is NodeFolder)
                return 1;
            return base.Compare(other);
        }

        #endregion
    }
}
