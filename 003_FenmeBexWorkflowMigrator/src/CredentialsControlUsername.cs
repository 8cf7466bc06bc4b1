using System;
using System.Drawing;
using System.Windows.Forms;

namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// Asks for a user name and password for a site that refused the stored credentials. Login is
    /// raised by the Login button or by Enter in either box.
    /// </summary>
    public class CredentialsControlUsername : UserControl
    {
        private Label labelUsername;
        private TextBox textUsername;
        private Label labelPassword;
        private TextBox textPassword;
        private Button buttonLogin;

        public event EventHandler Login;

        public CredentialsControlUsername()
        {
            InitializeComponent();
        }

        public string Username
        {
            get
            {
                return textUsername.Text;
            }
            set
            {
                textUsername.Text = value;
            }
        }

        public string Password
        {
            get
            {
                return textPassword.Text;
            }
        }

        private void buttonLogin_Click(object sender, EventArgs e)
        {
            if (Login != null)
                Login(this, EventArgs.Empty);
        }

        private void text_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.SuppressKeyPress = true;
                buttonLogin.PerformClick();
            }
        }

        private void InitializeComponent()
        {
            this.labelUsername = new Label();
            this.textUsername = new TextBox();
            this.labelPassword = new Label();
            this.textPassword = new TextBox();
            this.buttonLogin = new Button();
            this.SuspendLayout();
            // 
            // labelUsername
            // 
            this.labelUsername.AutoSize = true;
            this.labelUsername.Location = new Point(3, 9);
            this.labelUsername.Name = "labelUsername";
            this.labelUsername.Size = new Size(61, 13);
            this.labelUsername.TabIndex = 0;
            this.labelUsername.Text = "&User name:";
            // 
            // textUsername
            // 
            this.textUsername.Location = new Point(80, 6);
            this.textUsername.Name = "textUsername";
            this.textUsername.Size = new Size(200, 20);
            this.textUsername.TabIndex = 1;
            this.textUsername.KeyDown += new KeyEventHandler(this.text_KeyDown);
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new Point(3, 35);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new Size(56, 13);
            this.labelPassword.TabIndex = 2;
            this.labelPassword.Text = "&Password:";
            // 
            // textPassword
            // 
            this.textPassword.Location = new Point(80, 32);
            this.textPassword.Name = "textPassword";
            this.textPassword.Size = new Size(200, 20);
            this.textPassword.TabIndex = 3;
            this.textPassword.UseSystemPasswordChar = true;
            this.textPassword.KeyDown += new KeyEventHandler(this.text_KeyDown);
            // 
            // buttonLogin
            // 
            this.buttonLogin.Location = new Point(205, 58);
            this.buttonLogin.Name = "buttonLogin";
            this.buttonLogin.Size = new Size(75, 23);
            this.buttonLogin.TabIndex = 4;
            this.buttonLogin.Text = "&Login";
            this.buttonLogin.UseVisualStyleBackColor = true;
            this.buttonLogin.Click += new EventHandler(this.buttonLogin_Click);
            // 
            // CredentialsControlUsername
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.labelUsername);
            this.Controls.Add(this.textUsername);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textPassword);
            this.Controls.Add(this.buttonLogin);
            this.Name = "CredentialsControlUsername";
            this.Size = new Size(286, 87);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
