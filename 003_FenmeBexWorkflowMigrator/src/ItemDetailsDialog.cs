using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// Read-only property list of one workflow, list or content type, under its image and title.
    /// </summary>
    public class ItemDetailsDialog : Form
    {
        private PictureBox pictureBox;
        private Label labelTitle;
        private ListView listView;
        private ColumnHeader columnProperty;
        private ColumnHeader columnValue;
        private Button buttonOk;

        protected ItemDetailsDialog(string caption, Image image, string title)
        {
            InitializeComponent();

            this.Text = caption;
            this.pictureBox.Image = image;
            this.labelTitle.Text = title;
        }

        protected void AddRow(string property, string value)
        {
            listView.Items.Add(new ListViewItem(new string[] { property, value ?? string.Empty }));
        }

        protected static string YesNo(bool value)
        {
            return value ? "Yes" : "No";
        }

        private void InitializeComponent()
        {
            this.pictureBox = new PictureBox();
            this.labelTitle = new Label();
            this.listView = new ListView();
            this.columnProperty = new ColumnHeader();
            this.columnValue = new ColumnHeader();
            this.buttonOk = new Button();
            ((System.ComponentModel.ISupportInitialize)this.pictureBox).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            this.pictureBox.Location = new Point(12, 12);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new Size(32, 32);
            this.pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pictureBox.TabIndex = 0;
            this.pictureBox.TabStop = false;
            // 
            // labelTitle
            // 
            this.labelTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelTitle.AutoEllipsis = true;
            this.labelTitle.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold);
            this.labelTitle.Location = new Point(54, 20);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size(354, 18);
            this.labelTitle.TabIndex = 1;
            this.labelTitle.UseMnemonic = false;
            // 
            // listView
            // 
            this.listView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.listView.Columns.AddRange(new ColumnHeader[] {
                this.columnProperty,
                this.columnValue});
            this.listView.FullRowSelect = true;
            this.listView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.listView.Location = new Point(12, 54);
            this.listView.Name = "listView";
            this.listView.Size = new Size(396, 250);
            this.listView.TabIndex = 2;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = View.Details;
            // 
            // columnProperty
            // 
            this.columnProperty.Text = "Property";
            this.columnProperty.Width = 120;
            // 
            // columnValue
            // 
            this.columnValue.Text = "Value";
            this.columnValue.Width = 270;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Location = new Point(333, 314);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new Size(75, 23);
            this.buttonOk.TabIndex = 3;
            this.buttonOk.Text = "&OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // ItemDetailsDialog
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonOk;
            this.ClientSize = new Size(420, 349);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.listView);
            this.Controls.Add(this.buttonOk);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(300, 200);
            this.Name = "ItemDetailsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)this.pictureBox).EndInit();
            this.ResumeLayout(false);
        }
    }
}
