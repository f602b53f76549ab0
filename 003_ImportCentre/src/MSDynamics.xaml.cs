/*
 * Runs a WPF window that collects SQL Server login details, lists the databases on the chosen
 * server and starts an import through BusinessLayer.MSDynamics on a background worker. The args
 * array passed in is kept as aParams and serves as the shared parameter block: slot 1 is the file
 * path shown, 2 the server, 3 the database, 4 the user name and 5 the password. The handlers fill
 * these slots as the user tests a connection and picks a database. At start-up, details saved in
 * an encrypted file under ProgramPath are tested; if the connection opens, they pre-fill and lock
 * the fields. The import click writes the current details back to that file before the worker
 * starts. The worker closes the window unless the import returns one of two failure codes.
 */
using BusinessLayer;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.ComponentModel;
using System.IO;
using SyvoFen;

namespace ImportCentre
{
    /// <summary>
    /// Interaction logic for MSDynamics.xaml
    /// </summary>
    public partial class MSDynamics : Window
    {
        /// <summary>
        /// A new worker is created on each import click; ImportDone checks it to decide whether to
        /// report final progress.
        /// </summary>
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// This is the same array object as the constructor's args, so slot writes are visible to
        /// the caller too; it needs at least six slots because slot 5 is written.
        /// </summary>
        private string[] aParams;
        /// <summary>
        /// YTD and PYasCY follow their checkboxes and are passed to the import; bUseManualLogins is
        /// passed to every connection test and to the import but is not assigned anywhere in this
        /// file.
        /// </summary>
        private Boolean bUseManualLogins, YTD, PYasCY;
        /// <summary>
        /// Holds the import's result string; "failed" and "failed2" are the only values handled as
        /// errors.
        /// </summary>
        private string sResponse;
        private SyvoFen.CWApplication oCWP;

        public MSDynamics(string[] args)
        {
            sResponse = "";
            // The SyvoFen application object is created first because the constructor reads
            // ProgramPath from it to locate the saved login file.
            oCWP = (SyvoFen.CWApplication)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("FF54C0FC-3EB4-11D3-86CA-00105A22894E")));
            InitializeComponent();
            progressBar.Visibility = Visibility.Hidden;
            checkBox.Visibility = Visibility.Hidden;
            // This path must match the one in button_Import_Click, which writes the file; the
            // directory is created here so that later write has a folder to go into.
            string sEncryptedFile = oCWP["ProgramPath"] + @"Scripts\SA IFRS\Remote Scripts\ImportCentre\MSDynamics\code.txt";
            string directoryName = oCWP["ProgramPath"] + @"Scripts\SA IFRS\Remote Scripts\ImportCentre\MSDynamics";
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            // The saved file holds user, password, server and database joined by colons, in that
            // order. A colon inside the password stays in it.
            if (File.Exists(sEncryptedFile))
            {
                // Decrypt the file and update fields
                string[] details = BusinessLayer.MSDynamics.decrypt(sEncryptedFile).Split(':');
                // For decrypted text "u:p:q:s:d" the split gives five parts, so the user is "u",
                // the password joins parts 1 and 2 as "p:q", the server is "s" and the database
                // "d"; with only three parts the password is empty, and with fewer the Join count
                // is negative and it throws.
                string sUsername = details[0];
                string sPassword = string.Join(":", details, 1, details.Length - 3);
                string svName = details[details.Length - 2];
                string dbName = details[details.Length - 1];

                // Success is judged only by the connection State reading Open; on failure the
                // saved details are not shown, and the user must enter them again.
                SqlConnection testCon = BusinessLayer.MSDynamics.testConnection(svName, bUseManualLogins, sUsername, sPassword);
                var stateMsg = testCon.State;
                if (stateMsg.ToString() != "Open")
                {
                    conn_status.Text = "Connection test failed with existing details, please re-enter Server name, Username and Password.";
                    aParams = args;
                    textBox_FilePath.Text = args[1];
                    ToolTip tooltip1 = new ToolTip();
                    tooltip1.Content = "Please select server.";
                    comboBox_ServerName.ToolTip = tooltip1;

                    ToolTip tooltip2 = new ToolTip();
                    tooltip2.Content = "Please select the database name and click the Import button.";
                    comboBox_DatabaseName.ToolTip = tooltip2;

                    ToolTip tooltip4 = new ToolTip();
                    tooltip4.Content = "Plase enter User Name.";
                    ToolTip tooltip5 = new ToolTip();
                    tooltip5.Content = "Please enter Password";
                    textBox_UserName.ToolTip = tooltip4;
                    passwordBox.ToolTip = tooltip5;
                }
                else
                {
                    conn_status.Text = "Connection test successfull with existing details";
                    aParams = args;
                    textBox_FilePath.Text = args[1];
                    textBox_UserName.Text = sUsername;
                    passwordBox.Password = sPassword;
                    comboBox_ServerName.Text = svName;
                    // Names are listed before SelectedItem is set, since a selection only takes
                    // effect once the name is in the list; the connection is closed right after
                    // listing.
                    getDatabaseNames(testCon);
                    testCon.Close();
                    // Selecting the saved database raises comboBox_DatabaseName_SelectionChanged,
                    // which stores the name in slot 3 and enables Import.
                    comboBox_DatabaseName.SelectedItem = dbName;

                    // The login fields are locked and the checkbox is shown; checking it runs
                    // checkBox_Checked, which unlocks them for new details.
                    textBox_UserName.IsEnabled = false;
                    passwordBox.IsEnabled = false;
                    comboBox_ServerName.IsEnabled = false;
                    button_Test.IsEnabled = false;
                    checkBox.Visibility = Visibility.Visible;
                    checkBox.IsEnabled = true;
                    // Slots 4, 5 and 2 take the saved details, so an import can run without
                    // pressing Test.
                    aParams[4] = sUsername;
                    aParams[5] = sPassword;
                    aParams[2] = svName;
                }
            }
            else
            {
                // Add the file path if it doesn't exist
                aParams = args;
                textBox_FilePath.Text = args[1];
                ToolTip tooltip1 = new ToolTip();
                tooltip1.Content = "Please select server.";
                comboBox_ServerName.ToolTip = tooltip1;

                ToolTip tooltip2 = new ToolTip();
                tooltip2.Content = "Please select the database name and click the Import button.";
                comboBox_DatabaseName.ToolTip = tooltip2;

                ToolTip tooltip4 = new ToolTip();
                tooltip4.Content = "Plase enter User Name.";
                ToolTip tooltip5 = new ToolTip();
                tooltip5.Content = "Please enter Password";
                textBox_UserName.ToolTip = tooltip4;
                passwordBox.ToolTip = tooltip5;
            }
        }

        private void Button_Finish_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Runs on a worker thread, so every control change goes through Dispatcher.Invoke.
        /// Progress 15 is reported before the import call, which receives the worker and the flag
        /// values as they stand when the work starts.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            worker.ReportProgress(15);
            sResponse = BusinessLayer.MSDynamics.Start_MSDynamics_Import(aParams, bUseManualLogins, worker, YTD, PYasCY);
            // On either failure code the controls are unlocked for another try, and the method
            // returns without calling ImportDone, so the window stays open.
            if (sResponse == "failed")
            {
                Dispatcher.Invoke(() =>
                {
                    conn_status.Text = "You have No access to the selected database. Please select the correct database.";
                    button_Import.IsEnabled = true;
                    button_Test.IsEnabled = true;
                    progressBar.Visibility = Visibility.Hidden;
                    comboBox_DatabaseName.IsEnabled = true;
                    textBox_UserName.IsEnabled = true;
                    comboBox_ServerName.IsEnabled = true;
                    passwordBox.IsEnabled = true;
                });
                return;
            }
            else if (sResponse == "failed2")
            {
                Dispatcher.Invoke(() =>
                {
                    conn_status.Text = "The stored procedure cannot be found on the selected database. Please select the correct database";
                    button_Import.IsEnabled = true;
                    button_Test.IsEnabled = true;
                    progressBar.Visibility = Visibility.Hidden;
                    comboBox_DatabaseName.IsEnabled = true;
                    textBox_UserName.IsEnabled = true;
                    passwordBox.IsEnabled = true;
                    comboBox_ServerName.IsEnabled = true;
                });
                return;
            }
            ImportDone(worker);
        }

        //update ProgressBar here
        void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises ProgressChanged on the thread that started it, here the UI
            // thread, so the bar can be set directly.
            progressBar.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// Called from DoWork while the worker is still busy, so the 100 report and the cancel
        /// request run; the close is passed to the UI thread through the Dispatcher.
        /// </summary>
        private void ImportDone(BackgroundWorker worker)
        {

            if (backgroundWorker.IsBusy)
            {
                worker.ReportProgress(100);
                backgroundWorker.CancelAsync();
            }
            Dispatcher.Invoke(() =>
            {
                this.Close();
                return;
            });
        }

        private void button_Import_Click(object sender, RoutedEventArgs e)
        {
            // The details are saved before the import starts, so they stay stored even if the
            // import then fails. The server comes from the combo box text, while the database,
            // user and password come from slots 3 to 5.
            string sEncryptedFile = oCWP["ProgramPath"] + @"Scripts\SA IFRS\Remote Scripts\ImportCentre\MSDynamics\code.txt";
            string[] details = aParams;
            string svName = comboBox_ServerName.Text.ToString().Trim();
            string dbName = details[3];
            string sUsername = details[4];
            string sPassword = details[5];
            BusinessLayer.MSDynamics.encrypt(sUsername, sPassword, sEncryptedFile, svName, dbName);
            progressBar.Visibility = Visibility.Visible;
            button_Import.IsEnabled = false;
            button_Test.IsEnabled = false;
            conn_status.Text = "Import has started. Please wait...";
            // A new worker with its own handlers is made on each click, so the IsBusy check below
            // is false when reached.
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            backgroundWorker.WorkerReportsProgress = true;

            if (!backgroundWorker.IsBusy)
                backgroundWorker.RunWorkerAsync();
        }

        private void button_Test_Click(object sender, RoutedEventArgs e)
        {
            // The empty checks use trimmed values, but testConnection and slots 4 and 5 receive
            // the untrimmed user name and password text.
            string svName = comboBox_ServerName.Text.Trim();
            string userName = textBox_UserName.Text.Trim();
            string password = passwordBox.Password.Trim();

            //Check server name, username and password not empty
            if (svName == "")
            {
                conn_status.Text = "Please select server name";
                return;
            }
            else if (userName == "")
            {
                conn_status.Text = "Please enter username";
                return;
            }
            else if (password == "")
            {
                conn_status.Text = "Please enter password";
                return;
            }

            conn_status.Text = "";
            SqlConnection conn = BusinessLayer.MSDynamics.testConnection(svName, bUseManualLogins, textBox_UserName.Text, passwordBox.Password);
            // Only the State string "Open" counts as success; any other state leaves the database
            // list untouched.
            if (conn.State.ToString() != "Open")
            {
                conn_status.Text = "The connection has failed with the entered credentials. Please re-enter login details and ensure you select the correct server.";
                return;
            }
            conn_status.Text = "Connection is successful, Please select database name and Import.";
            // The database list is enabled and filled only after a successful test, and the
            // connection is closed once the names are read.
            comboBox_DatabaseName.IsEnabled = true;
            getDatabaseNames(conn);
            conn.Close();
            aParams[4] = textBox_UserName.Text;
            aParams[5] = passwordBox.Password;
            aParams[2] = comboBox_ServerName.Text.ToString().Trim();
        }

        private void comboBox_ServerName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any selection enables Test and copies the trimmed server text into slot 2.
            if (comboBox_ServerName.Text != null)
            {
                button_Test.IsEnabled = true;
                aParams[2] = comboBox_ServerName.Text.ToString().Trim();
            }
        }

        private void getDatabaseNames(SqlConnection con)
        {
            // The "Databases" schema collection returns one row per database; its database_name
            // column supplies the list entries.
            var databases = con.GetSchema("Databases");
            comboBox_DatabaseName.Items.Clear();
            foreach (System.Data.DataRow database in databases.Rows)
            {
                string dbName = database.Field<string>("database_name");
                short dbId = database.Field<short>("dbid");
                // The list is emptied first, so after a re-test it holds only this server's
                // databases; a name listed twice is added once.
                if (!comboBox_DatabaseName.Items.Contains(dbName))
                {
                    comboBox_DatabaseName.Items.Add(dbName);
                }
            }
        }

        private void comboBox_DatabaseName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {
                // SelectedItem is null after the list is cleared or SelectedIndex is set to -1;
                // slot 3 then keeps its previous name. Any exception here is written to the log
                // instead of reaching the window.
                if (comboBox_DatabaseName.SelectedItem != null)
                {
                    button_Import.IsEnabled = true;
                    aParams[3] = comboBox_DatabaseName.SelectedItem.ToString();
                }
            }
            catch (Exception ex)
            {
                SyvoFenImportClass.WriteToLogFile(ex.ToString());
            }
        }

        /// <summary>
        /// Reached from the checkbox shown when the saved details worked. It clears the login
        /// fields, and because its last line disables the database list again, the list and Import
        /// stay off until a new Test succeeds.
        /// </summary>
        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            conn_status.Text = "Please select server, enter user name and password.";
            textBox_UserName.IsEnabled = true;
            passwordBox.IsEnabled = true;
            comboBox_ServerName.IsEnabled = true;
            comboBox_DatabaseName.IsEnabled = true;
            comboBox_DatabaseName.SelectedIndex = -1;
            button_Test.IsEnabled = true;
            button_Import.IsEnabled = false;
            textBox_UserName.Text = "";
            passwordBox.Password = "";
            comboBox_DatabaseName.IsEnabled = false;
        }

        /// <summary>
        /// Tab and Return both move focus to the password box; marking the event handled stops the
        /// default Tab navigation.
        /// </summary>
        private void textBox_UserName_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                    passwordBox.Focus();
                    e.Handled = true;
                    break;
                case Key.Return:
                    passwordBox.Focus();
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Same pattern as the user name box, moving focus on to the Test button.
        /// </summary>
        private void passwordBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                    button_Test.Focus();
                    e.Handled = true;
                    break;
                case Key.Return:
                    button_Test.Focus();
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// The two option flags mirror their checkboxes and are read when DoWork passes them to the
        /// import.
        /// </summary>
        private void checkBox_PYasCY_Checked(object sender, RoutedEventArgs e)
        {
            PYasCY = true;
        }

        private void checkBox_YTD_Checked(object sender, RoutedEventArgs e)
        {
            YTD = true;
        }

        private void checkBox_YTD_Unchecked(object sender, RoutedEventArgs e)
        {
            YTD = false;
        }

        private void checkBox_PYasCY_Unchecked(object sender, RoutedEventArgs e)
        {
            PYasCY = false;
        }
    }
}
