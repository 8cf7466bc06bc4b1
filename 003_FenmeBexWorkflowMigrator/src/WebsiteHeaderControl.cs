/*
 * Three-line header showing a node title, the site's title with its URL, and the signed-in login.
 * UpdateHeader fills all three labels or blanks them, and it may run one query on the context it
 * is given.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;

namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// Header above a site's pages: the node's title, the site's title and URL, and the user signed
    /// in to it. Everything is empty while there is no connection.
    /// </summary>
    public class WebsiteHeaderControl : UserControl
    {
        private Label labelTitle;
        private Label labelUrl;
        private Label labelUser;

        public WebsiteHeaderControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ctx is null when there is no connection; otherwise its Web and Web.CurrentUser are
        /// loaded here when they aren't yet (a cookie sign-in connects without a query).
        /// </summary>
        public void UpdateHeader(string nodeTitle, ClientContextEx ctx)
        {
            if (ctx == null)
            {
                labelTitle.Text = string.Empty;
                labelUrl.Text = string.Empty;
                labelUser.Text = string.Empty;
                return;
            }
            // If either property is missing, both the web and its current user are loaded in a
            // single round trip, so the reads below find them loaded.
            if (!ctx.Web.IsPropertyAvailable("Title") || !ctx.Web.CurrentUser.IsPropertyAvailable("LoginName"))
            {
                ctx.Load(ctx.Web);
                ctx.Load(ctx.Web.CurrentUser);
                ctx.ExecuteQuery();
            }
            labelTitle.Text = nodeTitle;
            labelUrl.Text = string.Format("{0} - {1}", ctx.Web.Title, ctx.Url);
            labelUser.Text = "User: " + ctx.Web.CurrentUser.LoginName;
        }

        /// <summary>
        /// Mnemonics are off, so an ampersand in a title, URL or login shows as itself.
        /// AutoEllipsis cuts text wider than the label.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelTitle = new Label();
            this.labelUrl = new Label();
            this.labelUser = new Label();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelTitle.AutoEllipsis = true;
            this.labelTitle.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
            this.labelTitle.Location = new Point(6, 4);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size(435, 18);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.UseMnemonic = false;
            // 
            // labelUrl
            // 
            this.labelUrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelUrl.AutoEllipsis = true;
            this.labelUrl.Location = new Point(6, 23);
            this.labelUrl.Name = "labelUrl";
            this.labelUrl.Size = new Size(435, 14);
            this.labelUrl.TabIndex = 1;
            this.labelUrl.UseMnemonic = false;
            // 
            // labelUser
            // 
            this.labelUser.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelUser.AutoEllipsis = true;
            this.labelUser.ForeColor = SystemColors.GrayText;
            this.labelUser.Location = new Point(6, 38);
            this.labelUser.Name = "labelUser";
            this.labelUser.Size = new Size(435, 14);
            this.labelUser.TabIndex = 2;
            this.labelUser.UseMnemonic = false;
            // 
            // WebsiteHeaderControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.labelUrl);
            this.Controls.Add(this.labelUser);
            this.Name = "WebsiteHeaderControl";
            this.Size = new Size(449, 58);
            this.ResumeLayout(false);
        }
    }
}
