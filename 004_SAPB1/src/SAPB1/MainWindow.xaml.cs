/*
 * Pulls account rows from a SQL Server database and hands them to a COM application for a
 * trial-balance import. Either fetch handler reads the SyvofenB1ReqInfo table, shows each row as a
 * pipe-separated line in the list box and writes the same lines to a temp file named after the
 * client path in the path box. Only after that is the import button enabled. The import handler
 * opens that client file through the COM object and points an ASCII import at the temp file, so
 * the path box must hold the same client path for both steps.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace SAPB1
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow(String path)
        {
            InitializeComponent();
            // Import stays off until a fetch has written the temp file that the import reads.
            Import_Btn_Ex.IsEnabled = false;
            CW_Path_Input.Text = path;
        }

        /// <summary>
        /// Has no body; typing in a box only matters when a button handler reads its text.
        /// </summary>
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            string Serverdetails = Server_Details_Input.Text;
            string DB_name = DBName_Input.Text;
            string Port_number = Port_Input.Text;
            string User = UserID_Input.Text;
            string Pass = Password_Input.Text;

            string path = CW_Path_Input.Text;
            // The extension is dropped; "C:\Audit\Client.ac" gives "C:\Audit\ClientTempImport.txt".
            path = Path.ChangeExtension(path, null);
            path = path + "TempImport.txt";

            //SQL server connection parameters
            SqlConnectionStringBuilder oSQLConnectionBuilder = new SqlConnectionStringBuilder();
            // Server and port are joined with a comma, the SqlClient form for an explicit TCP
            // port, e.g. "db01" and "1433" give "db01,1433"; DBMSSOCN selects the TCP/IP network
            // library.
            oSQLConnectionBuilder.DataSource = Serverdetails + "," + Port_number;
            oSQLConnectionBuilder.NetworkLibrary = "DBMSSOCN";
            oSQLConnectionBuilder.InitialCatalog = DB_name;
            oSQLConnectionBuilder.UserID = User;
            oSQLConnectionBuilder.Password = Pass;
            string oSQLConnectionStr = oSQLConnectionBuilder.ConnectionString;

            // Counts failed probes; the probe runs at most once, so this ends as 0 or 1.
            int Connection_Error_Check = 0;
            // Stays empty unless the probe below opens successfully, and the fetch further down
            // runs only when it has been set.
            string oConnection = "";

            //Checks SQL server connectivity
            if (oConnection == "")
            {
                // A separate connection is opened only to test the settings; SqlException messages
                // are shown in the list box.
                using (SqlConnection sqlConnectcheck = new SqlConnection(oSQLConnectionStr))
                {
                    try
                    {
                        sqlConnectcheck.Open();
                        oConnection = "SQL"; ;
                        sqlConnectcheck.Close();

                    }
                    catch (SqlException se)
                    {
                        listBox.Items.Add(se.Message);
                        Connection_Error_Check = Connection_Error_Check + 1;
                    }
                }
            }

            if (Connection_Error_Check > 0)
            {
                listBox.Items.Add("Please check your SQL server details are correct");
            }



            //Imports the data if Server connectivity occurs
            if (oConnection == "SQL" || oConnection == "ADODB")

            {

                SqlConnection sqlConnection1 = new SqlConnection(oSQLConnectionStr);
                sqlConnection1.Open();

                SqlDataAdapter cmd = new SqlDataAdapter("Select * From SyvofenB1ReqInfo", sqlConnection1);

                DataSet ds = new DataSet();
                // Fill loads every result table into ds, and the loop below walks each of them.
                cmd.Fill(ds);
                sqlConnection1.Close();

                // Deleting first means the AppendAllText calls below start a fresh file instead of
                // adding to the previous run's lines.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                listBox.Items.Clear();
                int a = 0;
                for (int i = 0; i < ds.Tables.Count; i++)
                {
                    foreach (DataRow dataRow in ds.Tables[i].Rows)
                    {
                        // Each row becomes five fields joined by '|', e.g. AcctCode 1000, AcctName
                        // Cash, CurrTotal 250.00, a null FatherNum and Postable Y give
                        // "1000|Cash|250.00||Y", since database nulls print as empty text.
                        listBox.Items.Add(dataRow["AcctCode"].ToString() + "|" +
                         dataRow["AcctName"].ToString() + "|" + dataRow["CurrTotal"].ToString() + "|" +
                        dataRow["FatherNum"].ToString() + "|" + dataRow["Postable"].ToString());

                        // The line just added is read back by index a, so a must advance once per
                        // Add; the file gets the line with a CRLF ending.
                        File.AppendAllText(path, listBox.Items[a].ToString() + "\r\n");
                        a++;
                    }

                }

                // Enabled even when no rows came back, in which case the temp file was deleted and
                // not recreated.
                Import_Btn_Ex.IsEnabled = true;
            }
            else
            {
                listBox.Items.Add("Please check your SQL server details are correct");
            }
        }

        /// <summary>
        /// Same fetch as the other handler, but the connection string carries the server text
        /// alone, with no port or network library, and a failed open ends the handler after showing
        /// the message.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string Serverdetails = Server_Details_Input.Text;
            string DB_name = DBName_Input.Text;
            string Port_number = Port_Input.Text;
            string User = UserID_Input.Text;
            string Pass = Password_Input.Text;
            SqlConnectionStringBuilder connectionBuilder = new SqlConnectionStringBuilder();
            connectionBuilder.DataSource = Serverdetails;
            connectionBuilder.InitialCatalog = DB_name;
            connectionBuilder.UserID = User;
            connectionBuilder.Password = Pass;
            SqlConnection sqlConnection1 = new SqlConnection(connectionBuilder.ConnectionString);

            try
            {
                sqlConnection1.Open();
            }
            catch (SqlException se)
            {
                listBox.Items.Add(se.Message);
                return;
            }

            SqlDataAdapter cmd = new SqlDataAdapter("Select * From SyvofenB1ReqInfo", sqlConnection1);

            DataSet ds = new DataSet();
            cmd.Fill(ds);
            sqlConnection1.Close();
            // The temp path is derived the same way as in the import handler, so that handler
            // finds this file.
            string path = CW_Path_Input.Text;
            path = Path.ChangeExtension(path, null);
            path = path + "TempImport.txt";


            if (File.Exists(path))
            {
                File.Delete(path);
            }

            // The list is cleared first, so index a tracks the entry just added.
            listBox.Items.Clear();
            int a = 0;
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                foreach (DataRow dataRow in ds.Tables[i].Rows)
                {


                    listBox.Items.Add(dataRow["AcctCode"].ToString() + "|" +
                     dataRow["AcctName"].ToString() + "|" + dataRow["CurrTotal"].ToString() + "|" +
                    dataRow["FatherNum"].ToString() + "|" + dataRow["Postable"].ToString());

                    File.AppendAllText(path, listBox.Items[a].ToString() + "\r\n");
                    a++;
                }

            }

            Import_Btn_Ex.IsEnabled = true;

        }

        public void Import_Btn_Ex_Click(object sender, RoutedEventArgs e)
        {



            // The client path keeps its extension for opening; only the data file uses the derived
            // TempImport.txt name.
            string PickCW = CW_Path_Input.Text;

            string path = PickCW;
            path = Path.ChangeExtension(path, null);
            path = path + "TempImport.txt";

            try
            {



                // Creates the COM application object from its class ID; if creation fails, the
                // catch below shows the error.
                SyvoFen.CWApplication oCW = (SyvoFen.CWApplication)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("FF54C0FC-3EB4-11D3-86CA-00105A22894E")));

                // ProgramPath is joined with no separator added, so it must already end in a
                // backslash for the layout path to resolve.
                string ASCIILayout = oCW["ProgramPath"] + @"Scripts\SA IFRS\Remote Scripts\SAp.vtb";

                // Opening the engagement and choosing the ASCII package in one step; a null result
                // skips the import and is reported below.
                SyvoFen.CWImport oImport = oCW.Clients.Open(PickCW, "sup", "<password>")[SyvoFen.CWImportPackage.ipASCII];
                if (oImport != null)
                {
                    oImport.ASCIIDataFile = path;
                    oImport.ASCIILayoutFile = ASCIILayout;
                    // Only the trial balance is imported from the data file.
                    oImport.ImportComponents = SyvoFen.CWImportComponents.icTrialBalance;
                    oImport.RunImport();
                }
                // Runs whether or not the import ran.
                oCW.UpdateUI();
                listBox.Items.Clear();
                listBox.Items.Add(oImport != null ? "Import has completed." : "The ASCII import is not available; nothing was imported.");
                
            }
            catch (Exception ex)
            {

                // Errors from any step, from COM creation through the import, are appended without
                // clearing the list, so the fetched lines stay visible above them.
                listBox.Items.Add(ex.Message);

            }


        }

        /// <summary>
        /// Empty handler; the password text is read only when a button is clicked.
        /// </summary>
        private void Password_Input_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void Password_Input_TextChanged_1(object sender, TextChangedEventArgs e)
        {

        }

        private void Server_Details_Input_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
