using System;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        private void createListButton_Click(object sender, EventArgs e)
        {
            resultLabel.Text = CentralRepoBuilder.BuildCentralRepository(urlTextBox.Text, titleTextBox.Text, userNameTextBox.Text,
                passwordTextBox.Text, spOnlineCheckBox.Checked, defaultCredentialsCheckBox.Checked);
        }

        private void createContentTypeButton_Click(object sender, EventArgs e)
        {
            resultLabel.Text = CentralRepoBuilder.CreateEmailContentType(urlTextBox.Text, titleTextBox.Text, userNameTextBox.Text,
                passwordTextBox.Text, spOnlineCheckBox.Checked, defaultCredentialsCheckBox.Checked);
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment for its dialogs and clipboard.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before the first window is created; WinForms throws
            // InvalidOperationException if it is called later.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
