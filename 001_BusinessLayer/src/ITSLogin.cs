using System;
using System.Windows.Forms;

namespace BusinessLayer
{
    /// <summary>
    /// Takes the ITS credentials, reads the endpoints into ITSBigImport.txt and imports it into the
    /// client at GlobalVariables.sPath.
    /// </summary>
    public partial class ITSLogin : Form
    {
        public ITSLogin()
        {
            InitializeComponent();
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            lblStatus.Text = "Importing...";
            if (ITS.ITSImport(progressBar, txtUserName.Text, txtPassword.Text, chkUseCred.Checked)
                && ITS.ImportIntoCW(GlobalVariables.ITSFolderPath, GlobalVariables.sPath, progressBar))
            {
                progressBar.Value = 100;
                lblStatus.Text = "Import completed";
            }
            else
            {
                lblStatus.Text = "Import failed";
            }
        }
    }
}
