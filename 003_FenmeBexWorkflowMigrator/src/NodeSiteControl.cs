/*
 * Panel for a site node that switches between three views: a status line with a connect button,
 * the connected site view, and a credentials form. NodeSite drives it through SetConnectionState
 * and, when authorization is refused, through ShowCredentialsControl. The form's Login event calls
 * back into Connect, and the resulting state change removes the form again. The connect button
 * toggles the connection, and a details link on the status line shows the last error message.
 */
using System;

using System.Windows.Forms;

using FenmeBex.WorkflowMigrator.Common;
using NodeConnectionState = FenmeBex.WorkflowMigrator.NodeSiteChildControl.ConnectionState;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator {
    public partial class NodeSiteControl : UserControl {

        #region constructors

        public NodeSiteControl(NodeSite node) {
            InitializeComponent();

            Node = node;
		}

		#endregion

		#region properties

		protected NodeSite Node { get; private set; }

		#endregion

		#region methods

		public void SetConnectionState(NodeConnectionState state) {
			SetConnectionState(state, null);
		}

		public virtual void SetConnectionState(NodeConnectionState state, string details) {
			// remove credentials controls
			for (int i = 0; i < Controls.Count; ) {
				// The index advances only when nothing was removed, because Remove shifts the
				// later controls down one place.
				Control c = Controls[i];

				if (c is CredentialsControlCookies || c is CredentialsControlUsername) {
					Controls.Remove(c);
					// Disposed once the event that led here, maybe its own Login, has returned.
					BeginInvoke((MethodInvoker)c.Dispose);
					continue;
				}

				i++;
			}

			// Connecting shows the button disabled. Connected swaps the status line for the main
			// panel and reloads the header from the node's live client context.
			switch (state) {
				case NodeConnectionState.Disconnected:
					labelStatus.Visible = true;
					mainPanel.Visible = false;

					SetStatus(Resources.StrDisconnected, details);
					buttonConnect.Text = Resources.StrConnect;
					buttonConnect.Visible = true;
					buttonConnect.Enabled = true;
					break;
				case NodeConnectionState.ConnectingInProgress:
					labelStatus.Visible = true;
					mainPanel.Visible = false;

					SetStatus(Resources.StrConnecting);
					buttonConnect.Text = Resources.StrConnect;
					buttonConnect.Visible = true;
					buttonConnect.Enabled = false;
					break;
				case NodeConnectionState.Connected:

					labelStatus.Visible = false;
					mainPanel.Visible = true;
					buttonConnect.Text = Resources.StrDisconnect;
					buttonConnect.Enabled = true;
					buttonConnect.Visible = true;
					header.UpdateHeader(Node.Title, Node.ClientContext);
					break;
			}
        }

        protected void SetStatus(string status) {
            SetStatus(status, null);
        }

        /// <summary>
        /// The link covers only the appended details word. Example: a 12-character status becomes
        /// status, space, details text, with the link starting at index 13 and spanning the details
        /// text. Without details the link is zero-length at the end, so nothing is clickable. The
        /// message itself is kept in Tag for the click handler.
        /// </summary>
        protected void SetStatus(string status, string details) {
            labelStatus.Tag = null;
            labelStatus.Text = status;
            if (string.IsNullOrEmpty(details)) {
                labelStatus.LinkArea = new LinkArea(status.Length, 0);
            } else {
                labelStatus.Text += " " + Resources.StrDetails;
                labelStatus.LinkArea = new LinkArea(status.Length + 1, Resources.StrDetails.Length);
                labelStatus.Tag = details;
            }
            labelStatus.BringToFront();
        }

        public void ShowCredentialsControl(bool isCookiesRequired) {
            Control newControl = null;

            // creating new credentials control
            if (isCookiesRequired) {
                #region cookies credentials control

                // The cookie form opens the site URL. On Login its cookies are stored on the node,
                // so CreateClientContext takes the cookie path.
                CredentialsControlCookies cred = new CredentialsControlCookies() { Dock = System.Windows.Forms.DockStyle.Fill };
                cred.Navigate(Node.Url);
                newControl = cred;
                cred.Login += delegate {
                    // Invoke needs a live window handle, so the event is ignored once this control
                    // has no handle or is disposed.
                    if (!IsHandleCreated || IsDisposed)
                        return;

                    Invoke((MethodInvoker)(() => {
                        if (IsDisposed)
                            return;

                        Node.Cookies = cred.Cookies;
                        Node.Connect();
                    }));
                };

                #endregion
            } else {
                #region username / password credentials control

                CredentialsControlUsername cred = new CredentialsControlUsername() { Username = Node.CurrentUsername };
                cred.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top;
                cred.Left = 5;
                cred.Top = 5;
                newControl = cred;
                cred.Login += delegate {
                    if (!IsHandleCreated || IsDisposed)
                        return;

                    Invoke((MethodInvoker)(() => {
                        if (IsDisposed)
                            return;

                        // Cookies are cleared so the typed credentials are used rather than
                        // earlier cookies. If either field is empty, Connect falls back to the
                        // node's stored credentials.
                        Node.Cookies = null;

                        if (string.IsNullOrEmpty(cred.Username) == false && string.IsNullOrEmpty(cred.Password) == false) {
                            Node.Connect(cred.Username, cred.Password);
                        } else {
                            Node.Connect();
                        }
                    }));
                };

                #endregion
            }

            // redraw controls
            this.SuspendLayout();

            // hide content controls
            mainPanel.Visible = false;
            // The form replaces all regular content until the next SetConnectionState removes it.
            labelStatus.Visible = false;
            buttonConnect.Visible = false;

            // prepare new control
            newControl.Visible = true;
            this.Controls.Add(newControl);

            this.ResumeLayout(true);

            newControl.Focus();
        }

        #endregion

        private void labelStatus_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            if (labelStatus.Tag == null || !(labelStatus.Tag is string))
                return;

            // Tag holds the error details stored by SetStatus; without them the link does nothing.
            MessageBox.Show(this, labelStatus.Tag as string, Node.Console.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void buttonConnect_Click(object sender, EventArgs e) {
            // Toggles on the current connection state; while a connection is in progress the
            // button is disabled.
            if (!Node.IsConnected) {
                Node.Connect();
            } else {
                Node.Disconnect();
            }
        }
	}
}
