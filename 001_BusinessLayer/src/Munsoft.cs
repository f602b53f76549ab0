/*
 * Exports financial data from Oracle views into pipe-delimited text files, then has
 * SyvoFenImportClass import those files into the client file named on the command line.
 * Start_Munsoft_Import parses the parameter array, opens the client file and empties a DataStrings
 * folder beside it. It sets an MSPINNER CVDB value, reads each valid view filtered by financial
 * year into its own text file, and closes the connection. Only after this export phase ends does
 * it call SyvoFenImport on the folder, call RemoveCVDBValue and open the listed documents. The
 * folder path and the client path are the state the two phases share.
 */
using SyvoFen;
using DataLayer;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;


namespace BusinessLayer
{
    public class Munsoft
    {
        /// <summary>
        /// Strips every '[' and ']' so a bracketed list such as "[A,B]" becomes "A,B", ready for
        /// splitting; other characters, including spaces, are kept.
        /// </summary>
        public static string RemoveBracesFromArrayParameter(string input)
        {

            Regex rx = new Regex("[\\[\\]]");
            return rx.Replace(input, String.Empty);
        }

        /// <summary>
        /// Reads parameters[1] as the Oracle connection argument and [2] as the client file path.
        /// [3] and [4] are view and document lists separated by '|' or ','. [5] is the financial
        /// year, [6] is "true" or "false" for local mode, and in local mode [7] is the fiscal
        /// period. parameters[0] is not read, and a missing element throws
        /// IndexOutOfRangeException, which the outer catch reports.
        /// </summary>
        public static void Start_Munsoft_Import(string[] parameters)
        {

            try
            {


                SyvoFenImportClass.WriteToLogFile("StartOfApp");
                    
                string sdb = parameters[1];
                string cwConnectString = parameters[2].Trim();
                // Example: "[NAT_ACTS_1|ADJB_BUDGET]" becomes "NAT_ACTS_1,ADJB_BUDGET" and then
                // {"NAT_ACTS_1","ADJB_BUDGET"}. Trim applies to the whole string only, so a space
                // after a separator stays on the element.
                string[] cwViews = RemoveBracesFromArrayParameter(parameters[3].Replace('|', ',')).Trim().Split(',');
                string[] cwDocuments = RemoveBracesFromArrayParameter(parameters[4].Replace('|', ',')).Trim().Split(',');
                // Doubles any single quote and wraps the year in quotes so it sits in the SQL text
                // as a string literal; "2024" becomes "'2024'".
                string FinYear = "'" + parameters[5].Replace("'", "''") + "'";

                // Any value other than "true" or "false" (letter case ignored) throws
                // FormatException and ends the run in the outer catch.
                bool blnIsLocal = bool.Parse(parameters[6]);
                string strFiscal = "";
                if (blnIsLocal)
                {
                    strFiscal = parameters[7];
                    // The parsed number is not kept; parsing only makes a non-numeric fiscal value
                    // throw here, before any folder, client or connection is touched.
                    int strFiscalInt = int.Parse(strFiscal);
                }

                string strNewFilePath = cwConnectString;
                // Dropping the extension gives the base for both derived paths, with no separator
                // added: "C:\Data\Budget.ac" yields the step log "C:\Data\Budgetimportcenter.txt"
                // and the folder "C:\Data\BudgetDataStrings".
                strNewFilePath = Path.ChangeExtension(strNewFilePath, null);
      
                string strLogFilePath = strNewFilePath + "importcenter.txt";
                strNewFilePath = strNewFilePath + "DataStrings";

                //Open Syvofen
                SyvoFenImportClass.WriteToLogFile("Variable:" + cwConnectString + "," + string.Join(",", cwViews) + "," +
                    string.Join(",", cwDocuments) + "," + FinYear + "," + strNewFilePath);
                // Only a client file is opened, so a link cannot start another program or file.
                if (Path.GetExtension(cwConnectString).Equals(".ac", StringComparison.OrdinalIgnoreCase))
                {
                    ProcessStartInfo processInfo = new ProcessStartInfo(cwConnectString);
                    processInfo.WindowStyle = ProcessWindowStyle.Maximized;
                    Process.Start(processInfo);
                }

                // The writers below append, so the folder is deleted with its contents and
                // recreated to keep files from an earlier run out of this import.
                if (Directory.Exists(strNewFilePath))
                {
                    Directory.Delete(strNewFilePath, true);
                }
                Directory.CreateDirectory(strNewFilePath);

                SyvoFenImportClass.WriteToLogFile("About to start the connection");

                // This client object is used only by SetCVDBValue; every later step addresses the
                // client by its path.
                CWApplication oCloseApp = new CWApplication();
                CWClient oCWClient = oCloseApp.Clients.Open(cwConnectString);

                try
                {

                    #region "CW open files before connecting to DB"
                    //setcvdb
                    SyvoFenImportClass.WriteToLogFile("Add the CVDB value");
                    // MSPINNER is set to "1" before any database work; RemoveCVDBValue is called
                    // after the import, or in the catch when the database phase fails.
                    SyvoFenImportClass.SetCVDBValue(oCWClient, "", "", "MSPINNER", "1", cwConnectString);
                    #endregion
                    SyvoFenImportClass.WriteToLogFile("Start Connection To DB");
                    SyvoFenImportClass.WriteToLogFileSteps("Step 1 of 1", strLogFilePath);

                    ConnectionClass sqlCon = new ConnectionClass();
                    // One connection serves every view query and is closed once, after the loop.
                    OracleConnection oDBCon = sqlCon.OpenConnection(sdb);
                    SyvoFenImportClass.WriteToLogFileSteps("Step 1 of 2", strLogFilePath);

                    SyvoFenImportClass.WriteToLogFile("Connected To DB");
                    //Open Notification
                    NotifyIcon oNotifyIcon = SyvoFenImportClass.DisplayNotifications("Connected", "Connected to Database for synchronization.");

                    string strItemCode = "";
                    //for each tables 
                    for (int i = 0; i < cwViews.Length; i++)
                    {
                        SyvoFenImportClass.WriteToLogFile("Start Pre Processing of " + cwViews[i]);
                        // The name is pasted into the SQL text, so only letters, digits, '_', '.',
                        // '$', '#' and '"' with optional surrounding white space pass.
                        // "NAT_ACTS_1" passes, while "A;B" or an empty entry is logged and
                        // skipped.
                        if (!Regex.IsMatch(cwViews[i], "^\\s*[A-Za-z0-9_.$#\"]+\\s*$"))
                        {
                            SyvoFenImportClass.WriteToLogFile("Invalid table name: " + cwViews[i]);
                            continue;
                        }
                        //Get the data in the view / table, this can be added to allow the date to be incremental depending on the last import date.
                        string strSQLQuery = "";
                        // In local mode NAT_ACTS_1 is also filtered on the fiscal period with an
                        // "M0" prefix. With FinYear "'2024'" and fiscal "3", the query ends WHERE
                        // FIN_YEAR='2024' AND FISCAL='M03'.
                        if (blnIsLocal == true && cwViews[i] == "NAT_ACTS_1")
                        {
                            strSQLQuery = "SELECT  * FROM MUNPRO." + cwViews[i] + " WHERE FIN_YEAR=" + FinYear + " AND FISCAL='M0" + strFiscal + "'";
                        }
                        else
                        {
                            strSQLQuery = "SELECT  * FROM MUNPRO." + cwViews[i] + " WHERE FIN_YEAR=" + FinYear + " ";
                        }
                     


                        //Get Dataset and import table values into a file with values
                        if (blnIsLocal == false || (blnIsLocal == true && cwViews[i] == "NAT_ACTS_1"))
                        {
                            SyvoFenImportClass.WriteToLogFile("Retrieving the data from the table called: " + cwViews[i]);
                            DataSet dsResult = sqlCon.OraDataReader(strSQLQuery, oDBCon);
                            SyvoFenImportClass.WriteToLogFile("Data retrieved from the table called: " + cwViews[i]);
                            int iTrackNumbers = 0;
                            int iResultCount = 0;

                            //Change the imported column name to NAT_ACTS, which is the same for all TABLES coming from munsoft.
                            //This can be changed to whatever is needed by the SP that processes the imported data.
                            string strGroupingCode = "";
                            // Picks the column holding the amount and, through the NAT_ACTS test
                            // below, which key columns are read. The three NAT_ACTS views use
                            // column NAT_ACTS, ORIG_BUDGET_BRK uses ORIG_BUDGET, and both ADJB
                            // views use ADJB_BUDGET. Any other view must have a column named like
                            // the view itself.
                            strItemCode = cwViews[i];
                            switch (strItemCode)
                            {
                                case "NAT_ACTS_1":
                                    strGroupingCode = "NAT_ACTS";
                                    break;
                                case "NAT_ACTS_1_BRK":
                                    strGroupingCode = "NAT_ACTS";
                                    break;
                                case "NAT_ACTS_BRK":
                                    strGroupingCode = "NAT_ACTS";
                                    break;

                                case "ORIG_BUDGET_BRK":
                                    strGroupingCode = "ORIG_BUDGET";
                                    break;
                                case "ADJB_BUDGET":
                                    strGroupingCode = "ADJB_BUDGET";   
                                    break;
                                case "ADJB_BUDGET_BRK":
                                    strGroupingCode = "ADJB_BUDGET";
                                    break;
                                default:
                                    strGroupingCode = strItemCode;
                                    break;
                            }

                            SyvoFenImportClass.WriteToLogFile("Writing the data of table called: " + cwViews[i] + " to a text file.");
                            // Each view gets its own file named after it, e.g.
                            // NAT_ACTS_1TempImport.txt, opened for appending in UTF-8 with a 64 KB
                            // buffer; a view listed twice appends to the same file.
                            using (StreamWriter sw = new StreamWriter(strNewFilePath + "\\" + cwViews[i] + "TempImport.txt", true, Encoding.UTF8, 65536))
                            {
                                //Loop Tables.
                                while (iResultCount < dsResult.Tables.Count)
                                {
                                    //Loop rows of tables.
                                    foreach (DataRow row in dsResult.Tables[iResultCount].Rows)
                                    {
                                        // Rows are written only when the result has exactly nine
                                        // columns; rows of any other shape are passed over without
                                        // a log entry.
                                        if (row.Table.Columns.Count == 9)
                                        {
                                            try
                                            {
                                                // Both layouts start with the literal "NAT_ACTS|"
                                                // and put a space before the pipe after FISCAL, e.g.
                                                // NAT_ACTS|2024|M03 |P1|F1|A1|U1|C1|R1|1500.00. The
                                                // NAT_ACTS group reads the NT_ key columns and all
                                                // others read the AG_ ones. A database null prints
                                                // as an empty field.
                                                if (strGroupingCode == "NAT_ACTS")
                                                {
                                                    sw.WriteLine(
                                                      "NAT_ACTS|" + row["FIN_YEAR"].ToString().Trim() + "|" + row["FISCAL"]?.ToString() + " |"
                                                           + row["NT_PROJECT"]?.ToString() + "|"
                                                           + row["NT_FUNCTION"]?.ToString() + "|"
                                                          + row["NT_ACCOUNT"]?.ToString() + "|"
                                                          + row["NT_FUNDING"]?.ToString() + "|"
                                                           + row["NT_COSTING"]?.ToString() + "|"
                                                           + row["NT_REGIONAL"]?.ToString() + "|"
                                                          + row[strGroupingCode]?.ToString()
                                                          );
                                                }
                                                else
                                                {

                                                    sw.WriteLine(
                                                      "NAT_ACTS|" + row["FIN_YEAR"].ToString().Trim() + "|" + row["FISCAL"]?.ToString() + " |"
                                                           + row["AG_PROJECT"]?.ToString() + "|"
                                                           + row["AG_COST_CENT"]?.ToString()+"|"
                                                          + row["AG_ACCOUNT"]?.ToString() + "|"
                                                          + row["AG_FUNDING"]?.ToString() + "|"
                                                           + row["AG_COSTING"]?.ToString() + "|"
                                                           + row["AG_REGIONAL"]?.ToString() + "|"
                                                          + row[strGroupingCode]?.ToString()
                                                          );

                                                 
                                                }


                                            }
                                            catch (Exception ex)
                                            {
                                                // A missing column throws inside the row; the error
                                                // is logged, only that row is lost, and the loop
                                                // goes on.
                                                SyvoFenImportClass.WriteToLogFile(ex.ToString());
                                            }
                                        }
                                        iTrackNumbers++;
                                    }
                                    iResultCount++;
                                }
                            }
                        }
                    }

                    sqlCon.CloseConnection(oDBCon);
                    SyvoFenImportClass.WriteToLogFile("DB Disconnect Closed");
                    //Remove Notification
                    SyvoFenImportClass.dispose(oNotifyIcon);


                }
                catch (Exception ex)
                {
                    // Any failure from setting the CVDB value through writing the files lands here
                    // and ends the run with a notification and a log entry, before SyvoFenImport
                    // is called.
                    NotifyIcon oNotifyIcon = SyvoFenImportClass.DisplayNotifications("Error", "Error Connecting to database");
                    SyvoFenImportClass.WriteToLogFile(ex.ToString());
                    SyvoFenImportClass.dispose(oNotifyIcon);
                    // The import does not run on data files that the error left empty or incomplete.
                    SyvoFenImportClass.RemoveCVDBValue(cwConnectString);
                    return;
                }

                //Import values into files.
                try
                {

                    //Import file with values into syvofen.
                    //Call the CWClient function
                    SyvoFenImportClass.WriteToLogFile("Start of Full integration Into Syvofen");
                    string strResult;
                    if (blnIsLocal)
                    {
                        strResult = SyvoFenImportClass.SyvoFenImport(strNewFilePath, cwConnectString, strFiscal, blnIsLocal, "", null);

                    }
                    else
                    {
                        strResult = SyvoFenImportClass.SyvoFenImport(strNewFilePath, cwConnectString, "", false, "", null);

                    }
                    SyvoFenImportClass.WriteToLogFile("Remove the CVDB value");
                    SyvoFenImportClass.RemoveCVDBValue(cwConnectString);

                    SyvoFenImportClass.WriteToLogFile("End Of CW Integration");

                    // Only the exact string "true" counts as success; in both outcomes
                    // RemoveCVDBValue has already run and the listed documents are opened.
                    if (strResult == "true")
                    {

                        SyvoFenImportClass.WriteToLogFile("Start Of CW Open File Sequence");
                        SyvoFenImportClass.OpenCVDocument(cwConnectString, cwDocuments);
                        SyvoFenImportClass.WriteToLogFile("End of CW Open File Sequence");
                        NotifyIcon oNotifyIconEnd = SyvoFenImportClass.DisplayNotifications("SyvoFen Synchronization Completed", "Data has been synchronized");
                        SyvoFenImportClass.WriteToLogFile("C# App closed");
                        SyvoFenImportClass.dispose(oNotifyIconEnd);

                    }
                    else
                    {
                        NotifyIcon oNotifyIconEnd = SyvoFenImportClass.DisplayNotifications("SyvoFen Synchronization Error", "Data has not been synchronized");
                        SyvoFenImportClass.dispose(oNotifyIconEnd);
                        SyvoFenImportClass.OpenCVDocument(cwConnectString, cwDocuments);
                    }
                }
                catch (Exception ex)
                {
                    NotifyIcon oNotifyIconEnd = SyvoFenImportClass.DisplayNotifications("Error", "Import into CW Errors");
                    SyvoFenImportClass.dispose(oNotifyIconEnd);
                    SyvoFenImportClass.WriteToLogFile(ex.ToString());
                }

            }
            catch (Exception ex)
            {
                // Reached for bad or missing parameters and for failures in opening the client
                // file, preparing the folder or opening the client, which lie outside the inner
                // try blocks.
                NotifyIcon oNotifyIcon = SyvoFenImportClass.DisplayNotifications("Error", "Failed with the variable declaration");
                SyvoFenImportClass.WriteToLogFile(ex.ToString());
                SyvoFenImportClass.dispose(oNotifyIcon);
            }

        }
    }
}
