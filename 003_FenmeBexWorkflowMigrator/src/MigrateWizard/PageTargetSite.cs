/*
 * Lets the user choose the site to migrate to, from a tree of the console's folders and sites or
 * by typing its URL, and connects to it when the wizard moves forward. On Next, Deactivated puts
 * the URL and any matching site's credentials or cookies on the Wizard. Connect then builds and
 * tests a ClientContextEx and stores it as Wizard.TargetClientContext. A refused login sets
 * IsCookiesRequired and unskips the credentials page, which later calls Connect again with what
 * the user enters.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using FenmeBex.DesktopConsole;
using FenmeBex.WorkflowMigrator.Common;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator.MigrateWizard
{
    /// <summary>
    /// Target site page: a site is picked from the console's tree or its URL is typed. Leaving
    /// with Next connects to it; when the site refuses the credentials, the credentials page is
    /// brought back and comes next.
    /// </summary>
    public class PageTargetSite : PageBase
    {
        /// <summary>
        /// The site last picked in the tree or passed in; its credentials are used only while
        /// textUrl still holds its URL.
        /// </summary>
        private NodeSite _selectedSite;

        public PageTargetSite()
        {
            InitializeComponent();
        }

        /// <summary>
        /// targetSite may be null; otherwise it is preselected.
        /// </summary>
        public PageTargetSite(Wizard wizard, IEnumerable<Node> nodes, ImageList imageList, NodeSite targetSite)
            : base(wizard)
        {
            InitializeComponent();

            treeSites.ImageList = imageList;
            treeSites.BeginUpdate();
            AddNodes(treeSites.Nodes, nodes, targetSite);
            treeSites.ExpandAll();
            treeSites.EndUpdate();

            if (targetSite != null)
            {
                _selectedSite = targetSite;
                // Putting the site's own URL in the box lets Deactivated match it back to this
                // site, so its credentials are lent unless the text is edited.
                textUrl.Text = targetSite.Url;
            }
        }

        /// <summary>
        /// Set when the last connection was refused; true asks for a browser sign-in.
        /// </summary>
        public bool IsCookiesRequired { get; private set; }

        public override bool IsDataValid
        {
            get
            {
                Uri uri;
                return Uri.TryCreate(textUrl.Text.Trim(), UriKind.Absolute, out uri)
                    && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                    && base.IsDataValid;
            }
        }

        /// <summary>
        /// Folders and sites are shown; the nodes under a site (workflows, lists, subsites) only
        /// pass on the subsites they hold.
        /// </summary>
        private void AddNodes(TreeNodeCollection treeNodes, IEnumerable<Node> nodes, NodeSite targetSite)
        {
            foreach (Node node in nodes)
            {
                if (node is NodeSite || node is NodeFolder)
                {
                    TreeNode treeNode = new TreeNode(node.Title, node.IconIndex, node.IconIndex) { Tag = node };
                    treeNodes.Add(treeNode);
                    // Children are added first, recursing to any depth; the target is matched by
                    // reference, not by URL.
                    AddNodes(treeNode.Nodes, node.Nodes, targetSite);
                    if (node == targetSite)
                        treeSites.SelectedNode = treeNode;
                }
                else
                {
                    // The skipped node's children go into the same collection, so a subsite under
                    // a list of site A shows directly under A.
                    AddNodes(treeNodes, node.Nodes, targetSite);
                }
            }
        }

        public override bool Deactivated()
        {
            if (Wizard.MoveForward)
            {
                string url = textUrl.Text.Trim();
                NodeSite site = _selectedSite != null && string.Equals(_selectedSite.Url, url, StringComparison.OrdinalIgnoreCase) ? _selectedSite : null;

                // A site of the console lends its credentials: the ones of its connection when it
                // is connected, else the stored ones.
                Wizard.TargetSiteUrl = url;
                // Without a matching site, user name, password and cookies are all null, so
                // Connect calls Login with no credential.
                Wizard.Username = site == null ? null : site.IsConnected ? site.CurrentUsername : site.Username;
                Wizard.Password = site == null ? null : site.IsConnected ? site.CurrentPassword : site.Password;
                Wizard.Cookies = site == null ? null : site.Cookies;

                bool isUnauthorized;
                if (!Connect(labelStatus, out isUnauthorized))
                {
                    if (!isUnauthorized)
                        return false;

                    // After a refusal the credentials page is made to show, and base.Deactivated
                    // is still reached.
                    Wizard.UndoPageSkipping(Wizard.PageTargetSiteCredentials);
                }
                else
                {
                    // On success the credentials page is skipped again, which matters when an
                    // earlier attempt unskipped it.
                    Wizard.SkipPage(Wizard.PageTargetSiteCredentials);
                }
            }

            return base.Deactivated();
        }

        /// <summary>
        /// Connects to Wizard.TargetSiteUrl with the wizard's cookies, or its user name and
        /// password, and sets Wizard.TargetClientContext. A failure is shown in the status label.
        /// </summary>
        internal bool Connect(Label status, out bool isUnauthorized)
        {
            // Cleared first so every path but the unauthorized catch reports false for it.
            isUnauthorized = false;
            status.Text = Resources.StrConnectingToSfenmeBex;
            // Refresh paints the status text now, before the blocking connection below.
            status.Refresh();
            Cursor.Current = Cursors.WaitCursor;
            WriteLogFull("Connecting to the target site {0}", Wizard.TargetSiteUrl);
            try
            {
                ClientContextEx ctx;
                if (Wizard.Cookies != null)
                {
                    ctx = new ClientContextEx(Wizard.TargetSiteUrl, Wizard.Cookies);
                }
                else
                {
                    SharePointClientAuthenticator caa = new SharePointClientAuthenticator(Wizard.TargetSiteUrl);
                    // An empty or null password means Login is called without a NetworkCredential,
                    // and the user name is then unused.
                    if (string.IsNullOrEmpty(Wizard.Password) == false)
                    {
                        caa.Login(new NetworkCredential(Wizard.Username, Wizard.Password));
                    }
                    else
                    {
                        caa.Login();
                    }
                    caa.TestConnection(null);
                    ctx = caa.CreateClientContext();
                }

                // Loading the Web and running the query makes a round trip, so a context that
                // cannot reach or read the site fails here and lands in a catch.
                ctx.Load(ctx.Web);
                ctx.ExecuteQuery();

                Wizard.TargetClientContext = ctx;
                status.Text = string.Empty;
                return true;
            }
            catch (ClientContextUnauthorizedException ex)
            {
                WriteLogFull("The target site refused the credentials: {0}", ex.Message);
                isUnauthorized = true;
                // IsCookiesRequired changes only here; other failures leave the value from the
                // last refusal.
                IsCookiesRequired = ex.IsCookiesRequired;
                status.Text = Resources.StrUnauthorizedSfenmeBex;
                return false;
            }
            catch (Exception ex)
            {
                WriteLogFull("Connecting to the target site failed: {0}", ex.Message);
                status.Text = ex.Message;
                return false;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void treeSites_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Folder nodes carry a NodeFolder tag, so selecting one leaves the previous site and
            // URL in place.
            NodeSite site = e.Node.Tag as NodeSite;
            if (site != null)
            {
                _selectedSite = site;
                textUrl.Text = site.Url;
            }
        }

        private void textUrl_TextChanged(object sender, EventArgs e)
        {
            // Clears a status left by an earlier attempt, then lets the wizard recheck IsDataValid
            // for the new text.
            labelStatus.Text = string.Empty;
            Wizard.ValidatePage(this);
        }

        #region Designer

        private System.ComponentModel.IContainer components = null;
        private Label labelSites;
        private TreeView treeSites;
        private Label labelUrl;
        private TextBox textUrl;
        private Label labelStatus;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelSites = new Label();
            this.treeSites = new TreeView();
            this.labelUrl = new Label();
            this.textUrl = new TextBox();
            this.labelStatus = new Label();
            this.SuspendLayout();
            // 
            // labelSites
            // 
            this.labelSites.AutoSize = true;
            this.labelSites.Location = new System.Drawing.Point(14, 4);
            this.labelSites.Name = "labelSites";
            this.labelSites.Text = "Select the target site:";
            // 
            // treeSites
            // 
            this.treeSites.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.treeSites.HideSelection = false;
            this.treeSites.Location = new System.Drawing.Point(17, 22);
            this.treeSites.Name = "treeSites";
            this.treeSites.Size = new System.Drawing.Size(416, 250);
            this.treeSites.TabIndex = 0;
            this.treeSites.AfterSelect += new TreeViewEventHandler(this.treeSites_AfterSelect);
            // 
            // labelUrl
            // 
            this.labelUrl.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.labelUrl.AutoSize = true;
            this.labelUrl.Location = new System.Drawing.Point(14, 282);
            this.labelUrl.Name = "labelUrl";
            this.labelUrl.Text = "Site URL:";
            // 
            // textUrl
            // 
            this.textUrl.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.textUrl.Location = new System.Drawing.Point(17, 300);
            this.textUrl.Name = "textUrl";
            this.textUrl.Size = new System.Drawing.Size(416, 20);
            this.textUrl.TabIndex = 1;
            this.textUrl.TextChanged += new EventHandler(this.textUrl_TextChanged);
            // 
            // labelStatus
            // 
            this.labelStatus.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.labelStatus.ForeColor = System.Drawing.Color.DarkRed;
            this.labelStatus.Location = new System.Drawing.Point(14, 326);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(419, 40);
            // 
            // PageTargetSite
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.textUrl);
            this.Controls.Add(this.labelUrl);
            this.Controls.Add(this.treeSites);
            this.Controls.Add(this.labelSites);
            this.Name = "PageTargetSite";
            this.Size = new System.Drawing.Size(450, 372);
            this.Title = "Target Site";
            this.Description = "Select the site to migrate to.";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
