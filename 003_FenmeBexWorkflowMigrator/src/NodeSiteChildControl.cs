using FenmeBex.DesktopConsole;
using FenmeBex.WorkflowMigrator.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// Base control for a node of site child items.
    /// </summary>
    [Designer(typeof(NodeSiteChildControlDesigner))]
    public class NodeSiteChildControl : UserControl
    {
        public enum ConnectionState
        {
            Disconnected = 0,
            ConnectingInProgress = 1, 
            Connected = 2,
        }

        private IContainer components;
        private Panel panelInProgress;
        private Label labelInProgress;
        protected WebsiteHeaderControl header;
        private ProgressBar progressBar;
        private LinkLabel labelStatus;
        private Label labelNoItems;

        /// <summary>
        /// Gets the node control belongs to.
        /// </summary>
        protected NodeSiteChild Node { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeSiteChildControl"/> class.
        /// </summary>
        public NodeSiteChildControl()
        {
            // Node stays null here and no theme is applied. labelStatus_LinkClicked reads
            // Node.Console, so it needs the other constructor.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeSiteChildControl"/> class.
        /// </summary>
        /// <param name="node">Node.</param>
        public NodeSiteChildControl(NodeSiteChild node)
        {
            InitializeComponent();

            // The Explorer theme is applied only on OS major version 6 or later. Older systems
            // keep the default header look.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                ConsoleInterop.SetExplorerTheme(header);
            }

            Node = node;
        }

        /// <summary>
        /// Enables or disables the controls.
        /// </summary>
        /// <param name="enable"><c>true</c> to enable controls, <c>false</c> otherwise.</param>
        protected virtual void EnableControls(bool enable)
        {
            header.Enabled = enable;
        }

        /// <summary>
        /// Updates controls to show that there is an action in progress.
        /// </summary>
        /// <param name="show">Show progress bar if <c>true</c>, hide otherwise</param>
        public void UpdateInProgress(bool show)
        {
            // When hiding, the message and progress are ignored. The default text only appears if
            // show is true.
            UpdateInProgress(show, "In progress...", 0);
        }

        /// <summary>
        /// Updates controls to show that there is an action in progress.
        /// </summary>
        /// <param name="show">Show progress bar if <c>true</c>, hide otherwise</param>
        /// <param name="message">Status message.</param>
        /// <param name="progress">Progress value.</param>
        public virtual void UpdateInProgress(bool show, string message, int progress = 0)
        {
            if (show)
            {
                ShowControls(true); // Always show other controls when progress bar is shown.
                // Header and derived controls stay disabled while work is in progress, and are
                // re-enabled when the panel is hidden.
                EnableControls(false);

                // Centres the panel vertically below the header. For example, height 350, header
                // 58 and panel 32 give 58 + (350 - 58 - 32) / 2 = 188.
                int newTop = (int)(header.Height + (Height - header.Height - panelInProgress.Height) / 2.0);
                if (panelInProgress.Top != newTop)
                {
                    panelInProgress.Top = newTop;
                }

                labelInProgress.Text = message;
                // The bar shows only for positive progress, so 0 gives a message without a bar.
                progressBar.Visible = progress > 0;

                // Values outside 0 to 100 leave the bar at its last value instead of hitting
                // ProgressBar's range exception.
                if (progress >= 0 && progress <= 100)
                {
                    progressBar.Value = progress;
                }

                panelInProgress.Visible = true;
                panelInProgress.BringToFront();
            }
            else
            {
                panelInProgress.Visible = false;
                EnableControls(true);
            }
        }

        /// <summary>
        /// Paints header border.
        /// </summary>
        private void header_Paint(object sender, PaintEventArgs e)
        {
            ControlPaint.DrawBorder(e.Graphics, ((Control)sender).ClientRectangle, SystemColors.ActiveBorder, ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// Shows or hides all controls, except custom control, header, progress bar and error message.
        /// </summary>
        public virtual void ShowControls(bool show)
        {
        }

        /// <summary>
        /// Sets status message and optionally a link to show details.
        /// </summary>
        /// <param name="status">Status.</param>
        public void SetStatus(string status)
        {
            SetStatus(status, null);
        }

        /// <summary>
        /// Sets status message and optionally a link to show details.
        /// </summary>
        /// <param name="status">Status.</param>
        /// <param name="details">Detailed information.</param>
        public void SetStatus(string status, string details)
        {
            // An empty status hides the message and shows the other controls again. Any other
            // status hides them so the message stands alone.
            if (string.IsNullOrEmpty(status))
            {
                labelStatus.Visible = false;
                ShowControls(true);
            }
            else
            {
                ShowControls(false);

                labelStatus.Visible = true;
                labelStatus.Tag = null;

                labelStatus.Text = status;
                if (string.IsNullOrEmpty(details))
                {
                    // A zero-length link area at the end of the text leaves the whole status as
                    // plain text.
                    labelStatus.LinkArea = new LinkArea(status.Length, 0);
                }
                else
                {
                    labelStatus.Text += " " + Resources.StrDetails;
                    // Only the details word after the space is a link. For example, a 10-character
                    // status puts the link at index 11.
                    labelStatus.LinkArea = new LinkArea(status.Length + 1, Resources.StrDetails.Length);
                    labelStatus.Tag = details;
                }

                labelStatus.BringToFront();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the status message is visible.
        /// </summary>
        /// <value><c>true</c> if the status message is visible; otherwise, <c>false</c>.</value>
        public bool IsErrorMessageVisible
        {
            get { return labelStatus.Visible; }
        }

        /// <summary>
        /// Handles link clicked event.
        /// </summary>
        private void labelStatus_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Tag holds the details text only when SetStatus received details. Otherwise a click
            // does nothing.
            if (labelStatus.Tag == null ||
                !(labelStatus.Tag is string))
            {
                return;
            }

            MessageBox.Show(this, labelStatus.Tag as string, Node.Console.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Shows "no items" label or hides it.
        /// </summary>
        /// <param name="show"><c>true</c> to show the label, <c>false</c> otherwise.</param>
        protected void ShowNoItems(bool show)
        {
            labelNoItems.Visible = show;
            if (show) { labelNoItems.BringToFront(); }
        }

        /// <summary>
        /// Brings to front a message shown in the control.
        /// </summary>
        private void NodeSiteChildControl_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the progress panel on top of other controls after a resize while it is shown.
            if (panelInProgress.Visible)
            {
                panelInProgress.BringToFront();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panelInProgress = new Panel();
            this.progressBar = new ProgressBar();
            this.labelInProgress = new Label();
            this.header = new WebsiteHeaderControl();
            this.labelStatus = new LinkLabel();
            this.labelNoItems = new Label();
            this.panelInProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelInProgress
            // 
            this.panelInProgress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panelInProgress.BackColor = SystemColors.Info;
            this.panelInProgress.BorderStyle = BorderStyle.FixedSingle;
            this.panelInProgress.Controls.Add(this.progressBar);
            this.panelInProgress.Controls.Add(this.labelInProgress);
            this.panelInProgress.Location = new Point(21, 115);
            this.panelInProgress.Name = "panelInProgress";
            this.panelInProgress.Size = new Size(408, 32);
            this.panelInProgress.TabIndex = 4;
            this.panelInProgress.Visible = false;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.progressBar.Location = new Point(3, 24);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(400, 5);
            this.progressBar.TabIndex = 6;
            this.progressBar.Visible = false;
            // 
            // labelInProgress
            // 
            this.labelInProgress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelInProgress.Location = new Point(-1, 7);
            this.labelInProgress.Name = "labelInProgress";
            this.labelInProgress.Size = new Size(404, 18);
            this.labelInProgress.TabIndex = 0;
            this.labelInProgress.Text = "label1";
            this.labelInProgress.TextAlign = ContentAlignment.TopCenter;
            // 
            // header
            // 
            this.header.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.header.BackColor = SystemColors.ControlLightLight;
            this.header.BorderStyle = BorderStyle.FixedSingle;
            this.header.ForeColor = SystemColors.ControlText;
            this.header.Location = new Point(0, 0);
            this.header.Name = "header";
            this.header.Size = new Size(449, 58);
            this.header.TabIndex = 5;
            this.header.Paint += new PaintEventHandler(this.header_Paint);
            // 
            // labelStatus
            // 
            this.labelStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.labelStatus.Location = new Point(0, 160);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new Size(450, 30);
            this.labelStatus.TabIndex = 7;
            this.labelStatus.TabStop = true;
            this.labelStatus.Text = "labelStatus";
            this.labelStatus.TextAlign = ContentAlignment.MiddleCenter;
            this.labelStatus.UseMnemonic = false;
            this.labelStatus.Visible = false;
            this.labelStatus.LinkClicked += new LinkLabelLinkClickedEventHandler(this.labelStatus_LinkClicked);
            // 
            // labelNoItems
            // 
            this.labelNoItems.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelNoItems.Location = new Point(5, 93);
            this.labelNoItems.Name = "labelNoItems";
            this.labelNoItems.Size = new Size(438, 22);
            this.labelNoItems.TabIndex = 9;
            this.labelNoItems.Text = "There are no items to display in this view.";
            this.labelNoItems.TextAlign = ContentAlignment.MiddleCenter;
            this.labelNoItems.Visible = false;
            // 
            // NodeSiteChildControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.labelNoItems);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.header);
            this.Controls.Add(this.panelInProgress);
            this.Name = "NodeSiteChildControl";
            this.Size = new Size(450, 350);
            this.SizeChanged += new EventHandler(this.NodeSiteChildControl_SizeChanged);
            this.panelInProgress.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
