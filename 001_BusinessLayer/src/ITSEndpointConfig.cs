using System;
using System.Windows.Forms;

namespace BusinessLayer
{
    /// <summary>
    /// Asks for the ITS server's URL and port and writes Endpoints.txt. GlobalVariables.ITSTxtResult
    /// is true only when Save wrote the file.
    /// </summary>
    public partial class ITSEndpointConfig : Form
    {
        public ITSEndpointConfig()
        {
            InitializeComponent();
            GlobalVariables.ITSTxtResult = false;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                ITS.CreateEndPointTxt(txtURL.Text.Trim(), txtPort.Text.Trim());
                GlobalVariables.ITSTxtResult = true;
                Close();
            }
            catch (Exception ex)
            {
                SyvoFenImportClass.WriteToLogFile(ex.ToString());
                lblStatus.Text = "The endpoints could not be saved";
            }
        }
    }
}
