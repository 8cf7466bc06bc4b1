using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.SharePoint.Client;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;

namespace FenmeBex.WorkflowMigrator.MigrateWorkflowWizard
{
    /// <summary>
    /// Lets the user pick one of the target site's content types; OK returns its id in
    /// ContentTypeId.
    /// </summary>
    public class ContentTypeDialog : Form
    {
        public ContentTypeDialog(ClientContextEx targetClientContext)
        {
            InitializeComponent();
            listContentTypes.Items.AddRange(GetContentTypes(targetClientContext).ToArray());
        }

        public string ContentTypeId { get; private set; }

        /// <summary>
        /// The content types available on the target site, sorted by name.
        /// </summary>
        internal static List<ContentTypeCellItem> GetContentTypes(ClientContextEx ctx)
        {
            lock (ctx)
            {
                ContentTypeCollection cc = ctx.Web.AvailableContentTypes;
                ctx.Load(cc);
                ctx.ExecuteQuery();
                return cc.Cast<ContentType>()
                    .Select(ct => new ContentTypeCellItem { Id = ct.Id.ToString(), DisplayName = ct.Name })
                    .OrderBy(i => i.DisplayName)
                    .ToList();
            }
        }

        private void listContentTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            buttonOK.Enabled = listContentTypes.SelectedItem != null;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            ContentTypeId = ((ContentTypeCellItem)listContentTypes.SelectedItem).Id;
            DialogResult = DialogResult.OK;
            Close();
        }

        #region Designer
        private ListBox listContentTypes;
        private Button buttonOK;
        private Button buttonCancel;

        private void InitializeComponent()
        {
            this.listContentTypes = new ListBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            // 
            // listContentTypes
            // 
            this.listContentTypes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listContentTypes.Location = new System.Drawing.Point(12, 12);
            this.listContentTypes.Name = "listContentTypes";
            this.listContentTypes.Size = new System.Drawing.Size(310, 290);
            this.listContentTypes.TabIndex = 0;
            this.listContentTypes.SelectedIndexChanged += new EventHandler(this.listContentTypes_SelectedIndexChanged);
            this.listContentTypes.DoubleClick += new EventHandler(this.buttonOK_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new System.Drawing.Point(166, 312);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(247, 312);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            // 
            // ContentTypeDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(334, 347);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.listContentTypes);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Name = "ContentTypeDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Content Type";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
