using System.Drawing;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.urlLabel = new Label();
            this.urlTextBox = new TextBox();
            this.titleLabel = new Label();
            this.titleTextBox = new TextBox();
            this.userNameLabel = new Label();
            this.userNameTextBox = new TextBox();
            this.passwordLabel = new Label();
            this.passwordTextBox = new TextBox();
            this.spOnlineCheckBox = new CheckBox();
            this.defaultCredentialsCheckBox = new CheckBox();
            this.createListButton = new Button();
            this.createContentTypeButton = new Button();
            this.resultLabel = new Label();
            this.SuspendLayout();
            this.urlLabel.Location = new Point(12, 15);
            this.urlLabel.Name = "urlLabel";
            this.urlLabel.Text = "Site URL";
            this.urlTextBox.Location = new Point(120, 12);
            this.urlTextBox.Name = "urlTextBox";
            this.urlTextBox.Size = new Size(320, 20);
            this.titleLabel.Location = new Point(12, 41);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Text = "Title";
            this.titleTextBox.Location = new Point(120, 38);
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.Size = new Size(320, 20);
            this.userNameLabel.Location = new Point(12, 67);
            this.userNameLabel.Name = "userNameLabel";
            this.userNameLabel.Text = "User name";
            this.userNameTextBox.Location = new Point(120, 64);
            this.userNameTextBox.Name = "userNameTextBox";
            this.userNameTextBox.Size = new Size(320, 20);
            this.passwordLabel.Location = new Point(12, 93);
            this.passwordLabel.Name = "passwordLabel";
            this.passwordLabel.Text = "Password";
            this.passwordTextBox.Location = new Point(120, 90);
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.Size = new Size(320, 20);
            this.passwordTextBox.UseSystemPasswordChar = true;
            this.spOnlineCheckBox.AutoSize = true;
            this.spOnlineCheckBox.Location = new Point(120, 116);
            this.spOnlineCheckBox.Name = "spOnlineCheckBox";
            this.spOnlineCheckBox.Text = "SharePoint Online";
            this.defaultCredentialsCheckBox.AutoSize = true;
            this.defaultCredentialsCheckBox.Location = new Point(120, 139);
            this.defaultCredentialsCheckBox.Name = "defaultCredentialsCheckBox";
            this.defaultCredentialsCheckBox.Text = "Use default credentials";
            this.createListButton.Location = new Point(12, 165);
            this.createListButton.Name = "createListButton";
            this.createListButton.Size = new Size(210, 28);
            this.createListButton.Text = "Create Central Repository List";
            this.createListButton.Click += new System.EventHandler(this.createListButton_Click);
            this.createContentTypeButton.Location = new Point(230, 165);
            this.createContentTypeButton.Name = "createContentTypeButton";
            this.createContentTypeButton.Size = new Size(210, 28);
            this.createContentTypeButton.Text = "Create Email Content Type";
            this.createContentTypeButton.Click += new System.EventHandler(this.createContentTypeButton_Click);
            this.resultLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.resultLabel.Location = new Point(12, 203);
            this.resultLabel.Name = "resultLabel";
            this.resultLabel.Size = new Size(428, 100);
            this.ClientSize = new Size(452, 315);
            this.Controls.AddRange(new Control[] {
            this.urlLabel, this.urlTextBox, this.titleLabel, this.titleTextBox, this.userNameLabel,
            this.userNameTextBox, this.passwordLabel, this.passwordTextBox, this.spOnlineCheckBox,
            this.defaultCredentialsCheckBox, this.createListButton, this.createContentTypeButton, this.resultLabel});
            this.Name = "Form1";
            this.Text = "Central Repository List Creator";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        internal Label urlLabel;
        internal TextBox urlTextBox;
        internal Label titleLabel;
        internal TextBox titleTextBox;
        internal Label userNameLabel;
        internal TextBox userNameTextBox;
        internal Label passwordLabel;
        internal TextBox passwordTextBox;
        internal CheckBox spOnlineCheckBox;
        internal CheckBox defaultCredentialsCheckBox;
        internal Button createListButton;
        internal Button createContentTypeButton;
        internal Label resultLabel;
    }
}
