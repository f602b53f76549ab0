/*
 * When the form is built, it reads three PrivySeal settings from the application configuration
 * into GlobalVariables. On Login, it stores the typed email and password there and calls
 * PrivySeal.PrivySealMain. The form closes only when the trimmed membership number typed equals
 * GlobalVariables.memberNrCompare, compared case-sensitively, and then only after PrivySealMain2
 * has run; otherwise it stays open showing a message.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace BusinessLayer
{
    /// <summary>
    /// Signs in to PrivySeal and, when the membership number entered matches the holding's, saves
    /// the seal, QR code and credential into the client folder.
    /// </summary>
    public partial class PrivySealLogin : Form
    {
        public PrivySealLogin()
        {
            InitializeComponent();
            GlobalVariables.PrivySealMainURL = ConfigurationManager.AppSettings["PrivySealMainURL"];
            GlobalVariables.PrivySealVersionURl = ConfigurationManager.AppSettings["PrivySealVersionURl"];
            GlobalVariables.PrivySealRegulatoryBody = ConfigurationManager.AppSettings["PrivySealRegulatoryBody"];
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            GlobalVariables.PrivySealUsrName = txtEmail.Text.Trim();
            // The email is trimmed but the password is not, so spaces typed around a password are
            // sent as they are.
            GlobalVariables.PrivySealUsrPwrd = txtPassword.Text;
            PrivySeal.PrivySealMain(GlobalVariables.PrivySealUsrName, GlobalVariables.PrivySealUsrPwrd);
            // Only the typed number is trimmed; memberNrCompare is compared as it stands.
            if (GlobalVariables.memberNrCompare == txtMemberNr.Text.Trim())
            {
                PrivySeal.PrivySealMain2(GlobalVariables.PrivySealUsrName, GlobalVariables.PrivySealUsrPwrd);
                Close();
            }
            else
            {
                lblStatus.Text = "The membership number does not match";
            }
        }
    }
}
