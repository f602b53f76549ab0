/*
 * Runs a configuration-driven import. GET_APICall fetches a JSON configuration, and
 * Start_Vesta_Import takes the client path, views, documents, year and SQL Server login from its
 * first Results entry. It opens the client file, switches its layout, recreates a DataStrings
 * folder beside it and writes each view's rows, for one or more years, into numbered
 * pipe-delimited text files. After the connection closes, SyvoFenImport loads the folder,
 * IMPORTSTATUS values report progress, documents are opened and the layout is set back.
 * GET_APICall2 and POST_APICall send credentials to a REST API and keep nothing from the reply.
 */
using SyvoFen;
using DataLayer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace BusinessLayer
{
    public class Vesta
    {
        /// <summary>
        /// Same bracket stripping as in the Munsoft importer: "[v1,v2]" becomes "v1,v2".
        /// </summary>
        public static string RemoveBracesFromArrayParameter(string input)
        {

            Regex rx = new Regex("[\\[\\]]");
            return rx.Replace(input, String.Empty);
        }

        /// <summary>
        /// Builds an HTTP Basic Authorization header from "user:password", encoded as ASCII and
        /// then Base64, so "u:p" becomes "dTpw"; ASCII encoding turns any character outside ASCII
        /// into '?'. The parsed Results value is not returned and every exception is swallowed, so
        /// the caller learns nothing about the outcome.
        /// </summary>
        public static void GET_APICall2(string authUserName, string authUserPword)
        {

            try
            {



                // The constructor ignores its arguments, so the object initializer is what fills
                // UserName and Password.
                UserDetails oUserDetails = new UserDetails(authUserName, authUserPword)
                {
                    UserName = authUserName,
                    Password = authUserPword,
                };




                string svcCredentials = oUserDetails.UserName + ":" + oUserDetails.Password;
                var credentials = Convert.ToBase64String(System.Text.ASCIIEncoding.ASCII.GetBytes(svcCredentials));



                var client = new RestClient("https://resellers.accounting.sageone.co.za/api/2.0.0/Company/Get?apikey={API_KEY}");
                client.Timeout = -1;
                var request = new RestRequest(Method.GET);
                request.AddHeader("Authorization", "Basic " + credentials);
                IRestResponse response = client.Execute(request);
                

                if (response.IsSuccessful)
                {
                    string sResponse = response.Content;
                    // JObject.Parse throws for a body that is not a JSON object, and the empty
                    // catch below absorbs that too.
                    dynamic result = JObject.Parse(sResponse);
                    var results = result["Results"];

                }

                byte[] data = System.Convert.FromBase64String(credentials);
                credentials = null;
                data = null;

            }
            catch (Exception ex) { }


        }




        /// <summary>
        /// Posts the user name and password as a JSON body built with JObject, which escapes quotes
        /// and backslashes in either value. The success flag stays in a local and exceptions are
        /// swallowed, so nothing is reported back.
        /// </summary>
        public static void POST_APICall(string authUserName, string authUserPword)
        {
      

            try
            {



                UserDetails oUserDetails = new UserDetails(authUserName, authUserPword)
                {
                    UserName = authUserName,
                    Password = authUserPword,
                };


          

               
                var client = new RestClient("https://resellers.accounting.sageone.co.za/api/2.0.0/Login/Validate?apikey={API_KEY}");
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/json");
                var body = new JObject { ["Username"] = oUserDetails.UserName, ["Password"] = oUserDetails.Password }.ToString();
                request.AddParameter("application/json", body, ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                bool bIsSuccessful = response.IsSuccessful;


            }
            catch (Exception ex) { }


        }




        /// <summary>
        /// Inverse of Base64Encode: "YWJj" gives "abc". Input that is not valid Base64 throws
        /// FormatException to the caller.
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /// <summary>
        /// Encodes the UTF-8 bytes of the text, so "abc" becomes "YWJj".
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }




        /// <summary>
        /// Sends a GET to sURL with sToken appended directly and returns the parsed JSON object on
        /// success. Failures come back as a JObject rather than as an exception. An HTTP error
        /// gives ErrorCode set to the numeric status, e.g. "404", plus the status text and client
        /// error. Any thrown exception, including a body that is not a JSON object, gives ErrorCode
        /// "-1".
        /// </summary>
        public static JToken GET_APICall(string sURL, string sToken)
        {
            try
            {
                var client = new RestClient(sURL + sToken);
                client.Timeout = -1;
                var request = new RestRequest(Method.GET);
                IRestResponse response = client.Execute(request);

                if (response.IsSuccessful)
                {
                    string sResponse = response.Content;
                    dynamic result = JObject.Parse(sResponse);

                    return result;
                }
                else
                {
                    return new JObject { ["ErrorCode"] = ((int)response.StatusCode).ToString(), ["ErrorMessage"] = "The configuration request failed: " + response.StatusDescription + response.ErrorMessage };
                }
            }
            catch (Exception ex)
            {
                return new JObject { ["ErrorCode"] = "-1", ["ErrorMessage"] = "The configuration request failed: " + ex.Message };
            }
        }

        /// <summary>
        /// Takes parameters[1] as the configuration URL and parameters[2] as the token appended to
        /// it; everything else comes from the configuration.
        /// </summary>
        public static void Start_Vesta_Import(string[] parameters)
        {
            // Declared outside the try so the outer catch can tell whether a client path was read
            // and, if so, reset that client's layout.
            string sCWPath = null;
            try
            {
                SyvoFenImportClass.WriteToLogFile("StartOfApp");
                string sDataSource;
                string sInitialCatalog;
                string[] sTables ;
                string[] sDocuments;


                string sDBUserID;
                string sDBPassword;

                string sYear;
                try
                {

                    // To reach the success branch, the configuration must itself carry ErrorCode
                    // and ErrorMessage, both empty. A missing key makes ToString throw, which is
                    // logged and rethrown to the outer catch.
                    JToken results = GET_APICall(parameters[1], parameters[2]);
                    JToken oFirstResult = results["Results"];
                    string sErrorCode = (results["ErrorCode"]).ToString();
                    string sErrorMessage = (results["ErrorMessage"]).ToString();

                    // A non-empty ErrorCode, as GET_APICall sets on failure, or a non-empty
                    // ErrorMessage ends the run with a notification before anything is opened.
                    if (sErrorCode == "")
                    {

                        if (sErrorMessage == "")
                        {
                            // Only the first Results entry is used. Each of Authenticate, CWPath,
                            // Views, Document, Year, DataSource, InitialCatalog, UserID and
                            // Password must be present, or ToString on the missing value throws.
                            JToken result = oFirstResult[0];
                            SyvoFenImportClass.WriteToLogFile("Authentication is:" + (result["Authenticate"]).ToString());

                            sCWPath = (result["CWPath"]).ToString();
                            // With Views given as the string "[view_A,view_B]", the list becomes
                            // {"view_A","view_B"}. Trim applies to the whole string, not to each
                            // name, and Document is split without trimming.
                            sTables = RemoveBracesFromArrayParameter(((result["Views"]).ToString())).Trim().Split(',');
                            sDocuments = RemoveBracesFromArrayParameter(((result["Document"]).ToString())).Split(',');
                            sYear = (result["Year"]).ToString();
                            sDataSource = (result["DataSource"]).ToString();
                            sInitialCatalog = (result["InitialCatalog"]).ToString();
                            sDBUserID = (result["UserID"]).ToString().ToUpper();
                            sDBPassword = (result["Password"]).ToString();




                            SyvoFenImportClass.WriteToLogFile(sCWPath);
                            // Split returns at least one element even for an empty string, so
                            // sTables[0] and sDocuments[0] always exist; the second table is
                            // logged only when present.
                            SyvoFenImportClass.WriteToLogFile(sTables[0].ToString());
                            if (sTables.Length > 1)
                            {
                                SyvoFenImportClass.WriteToLogFile(sTables[1].ToString());
                            }
                            SyvoFenImportClass.WriteToLogFile(sDocuments[0].ToString());
                            SyvoFenImportClass.WriteToLogFile(sYear);
                            SyvoFenImportClass.WriteToLogFile(sDataSource);
                            SyvoFenImportClass.WriteToLogFile(sInitialCatalog);



                        }
                        else
                        {
                            SyvoFenImportClass.WriteToLogFile(sErrorMessage);
                            NotifyIcon oNotifyIconErrors = SyvoFenImportClass.DisplayNotifications("Error", sErrorMessage);
                            SyvoFenImportClass.dispose(oNotifyIconErrors);

                            return;
                        }

                    }
                    else
                    {

                        SyvoFenImportClass.WriteToLogFile(sErrorMessage);
                        NotifyIcon oNotifyIconErrors = SyvoFenImportClass.DisplayNotifications("Error", sErrorMessage);
                        SyvoFenImportClass.dispose(oNotifyIconErrors);

                        return;
                    }





                }
                catch (Exception ex)
                {
                    SyvoFenImportClass.WriteToLogFile(ex.ToString());
                    throw;
                }

                // Example: DataSource "srv", InitialCatalog "db", UserID "SVC" and Password "pw"
                // give "Data Source=srv;Initial Catalog=db;User ID=SVC;Password=pw".
                string sdb = "Data Source=" + sDataSource + ";Initial Catalog=" + sInitialCatalog + ";User ID=" + sDBUserID + ";Password=" + sDBPassword;

                //import filepath
                string strNewFilePath = sCWPath;

                // "C:\Data\Budget.ac" gives "C:\Data\Budgetimportcenter.txt" for step logging and
                // "C:\Data\BudgetDataStrings" for the export folder.
                strNewFilePath = Path.ChangeExtension(strNewFilePath, null);


                string strLogFilePath = strNewFilePath + "importcenter.txt";
                strNewFilePath = strNewFilePath + "DataStrings";


                //Open Syvofen
                ProcessStartInfo processInfo = new ProcessStartInfo(sCWPath);
                processInfo.WindowStyle = ProcessWindowStyle.Maximized;
                Process.Start(processInfo);
               
                // The writers below append, so the folder is deleted with its contents and
                // recreated so each run starts empty.
                if (Directory.Exists(strNewFilePath))
                {
                    Directory.Delete(strNewFilePath, true);
                }
               
                Directory.CreateDirectory(strNewFilePath);


                SyvoFenImportClass.WriteToLogFile("About to start the connection");

                CWApplication oCloseApp = new CWApplication();
                CWClient oCWClient = oCloseApp.Clients.Open(sCWPath);

                // The client is switched to the "mSCOASpinner" layout for the import, and UpdateUI
                // refreshes the application. The later exit paths, the finally block and the outer
                // catch assign "SANationalTreasury" again and call UpdateUI.
                oCWClient.ClientOptions.Layout = "mSCOASpinner";
                oCWClient.ClientOptions.Layout = "mSCOASpinner";

                oCloseApp.UpdateUI();

                //Get Dataset and import table values into a file with values

                try
                {


                    #region "CW open files before connecting to DB"
                    //setcvdb
                    SyvoFenImportClass.WriteToLogFile("Add the CVDB value");

                    // IMPORTSTATUS is cleared and MSPINNER set to "1" before the database work;
                    // IMPORTSTATUS then carries progress text while MSPINNER stays until
                    // RemoveCVDBValue is called.
                    SyvoFenImportClass.SetCVDBValue(oCWClient, "", "", "IMPORTSTATUS", "", sCWPath);
                    SyvoFenImportClass.SetCVDBValue(oCWClient, "", "", "MSPINNER", "1", sCWPath);
                    #endregion
                    SyvoFenImportClass.WriteToLogFile("Start Connection To DB");
                    SyvoFenImportClass.WriteToLogFileSteps("Step 1 of 1", strLogFilePath);

                    SQLConnectionClass sqlCon = new SQLConnectionClass();
                    SqlConnection oDBCon = sqlCon.OpenConnection(sdb);
                    // The state is compared by name. A connection returned in any state other than
                    // Open gets an error notice, entries in both logs and the layout reset, and
                    // the run stops before any view is read. A null connection throws here instead
                    // and goes to the catch below.
                    if (oDBCon.State.ToString() != "Open")
                    {

                        SyvoFenImportClass.dispose(SyvoFenImportClass.DisplayNotifications("Error", "Error Connecting to database"));
                        SyvoFenImportClass.WriteToLogFile("Error Could not open a connection to the database");
                        SyvoFenImportClass.WriteToLogFileSteps("Error Could not open a connection to the database", strLogFilePath);
                        oCWClient.ClientOptions.Layout = "SANationalTreasury";
                        oCWClient.ClientOptions.Layout = "SANationalTreasury";
                        oCloseApp.UpdateUI();
                        return;
                    }

                    SyvoFenImportClass.WriteToLogFileSteps("Step 1 of 2", strLogFilePath);

                    SyvoFenImportClass.WriteToLogFile("Connected To DB");
                    //Open Notification
                    NotifyIcon oNotifyIcon = SyvoFenImportClass.DisplayNotifications("Connected", "Connected to Database for synchronization.");

                    SyvoFenImportClass.SetCVDBValue(oCWClient, "", "", "IMPORTSTATUS", "Step 1 of 5", sCWPath);
                    // Thread.Sleep blocks the calling thread, so the run pauses five seconds after
                    // each of the first two progress updates.
                    Thread.Sleep(5000);
                    //for each tables 
                    for (int i = 0; i < sTables.Length; i++)
                    {
                        SyvoFenImportClass.WriteToLogFile("Start Pre Processing of " + sTables[i]);
                        // The name goes into the SQL text, so only letters, digits, '_', '.', '$',
                        // '#' and '"' with optional surrounding white space pass; other names are
                        // logged and skipped.
                        if (!Regex.IsMatch(sTables[i], "^\\s*[A-Za-z0-9_.$#\"]+\\s*$"))
                        {
                            SyvoFenImportClass.WriteToLogFile("Invalid table name: " + sTables[i]);
                            continue;
                        }

                        // Names are compared exactly, so a quoted or space-padded entry takes the
                        // generic branch. The two budget views are read for three years from the
                        // configured one: Year "2024" gives queries for 2024, 2025 and 2026.
                        // Int32.Parse throws on a non-numeric year, which ends the whole export in
                        // the catch below.
                        if (sTables[i] == "view_MSCOASTRINGS_TABB_BUDGET"
                            || sTables[i] == "view_MSCOASTRINGS_ORGB_BUDGET"

                            )
                        {


                            int year1 = 2;
                            string strSQLQueryYear = "";
                            string cwViews = "";
                            int ayear = 0;
                            for (int j = 0; j <= year1; j++)
                            {

                                if (j == 0)
                                {
                                    ayear = Int32.Parse(sYear);
                                    strSQLQueryYear = "SELECT  * FROM " + sTables[i] + " WHERE Year=" + ayear;
                                    cwViews = sTables[i] + ayear;
                                }
                                else if (j > 0)
                                {
                                    ayear = Int32.Parse(sYear) + j;
                                    strSQLQueryYear = "SELECT  * FROM " + sTables[i] + " WHERE Year=" + ayear;
                                    cwViews = sTables[i] + ayear;
                                }


                                SyvoFenImportClass.WriteToLogFile("Retrieving the data from the table called: " + sTables[i]);
                                DataSet dsResult = sqlCon.SQLDataReader(strSQLQueryYear, oDBCon);
                                SyvoFenImportClass.WriteToLogFile("Data retrieved from the table called: " + sTables[i]);
                                int iTrackNumbers = 0;
                                int iResultCount = 0;

                                SyvoFenImportClass.WriteToLogFile("Writing the data of table called: " + cwViews + " to a text file.");
                                // The file is named by the view's position in the list, not its
                                // name, e.g. 0TempImport.txt for the first view; since it is
                                // opened for appending, it collects every year queried for that
                                // view.
                                using (StreamWriter sw = new StreamWriter(strNewFilePath + "\\" + i + "TempImport.txt", true, Encoding.UTF8, 65536))
                                {
                                    //Loop Tables.
                                    while (iResultCount < dsResult.Tables.Count)
                                    {

                                        foreach (DataRow row in dsResult.Tables[iResultCount].Rows)
                                        {
                                            // Only rows of a ten-column result are written, as
                                            // Demarcationcode|Year|Type
                                            // |Project|Function|Item|Fund|Cost|Region|Amount with
                                            // each value trimmed and a space before the pipe after
                                            // Type. With no per-row catch, a missing column ends
                                            // the export; a database null prints as an empty
                                            // field.
                                            if (row.Table.Columns.Count == 10)
                                            {

                                                sw.WriteLine(row["Demarcationcode"].ToString().Trim() + "|" + row["Year"].ToString().Trim() + "|"
                                                     + row["Type"].ToString().Trim() + " |" + row["Project"].ToString().Trim() + "|"
                                                     + row["Function"].ToString().Trim() + "|" + row["Item"].ToString().Trim() + "|"
                                                     + row["Fund"].ToString().Trim() + "|" + row["Cost"].ToString().Trim() + "|"
                                                     + row["Region"].ToString().Trim() + "|" + row["Amount"].ToString().Trim()
                                                     );


                                            }

                                            iTrackNumbers++;
                                        }

                                        iResultCount++;
                                    }
                                }


                            }


                        }
                        else if (sTables[i] == "view_MSCOASTRINGS_NAT_ACCTS")
                        {

                            // Reads the configured year and the year before: Year "2024" gives
                            // Year=2024, then Year=2023, both appended to the same numbered file.
                            int year1 = 1;
                            string strSQLQueryYear = "";
                            string cwViews = "";
                            int ayear = 0;
                            for (int j = 0; j <= year1; j++)
                            {

                                if (j == 0)
                                {
                                    ayear = Int32.Parse(sYear);
                                    strSQLQueryYear = "SELECT  * FROM " + sTables[i] + " WHERE Year=" + ayear;
                                    cwViews = sTables[i] + ayear;
                                }
                                else if (j > 0)
                                {
                                     ayear = Int32.Parse(sYear) - j;
                                    strSQLQueryYear = "SELECT  * FROM " + sTables[i] + " WHERE Year=" + ayear;
                                    cwViews = sTables[i] + ayear;
                                }


                                SyvoFenImportClass.WriteToLogFile("Retrieving the data from the table called: " + sTables[i]);
                                DataSet dsResult = sqlCon.SQLDataReader(strSQLQueryYear, oDBCon);
                                SyvoFenImportClass.WriteToLogFile("Data retrieved from the table called: " + sTables[i]);
                                int iTrackNumbers = 0;
                                int iResultCount = 0;

                                SyvoFenImportClass.WriteToLogFile("Writing the data of table called: " + cwViews + " to a text file.");
                                using (StreamWriter sw = new StreamWriter(strNewFilePath + "\\" + i + "TempImport.txt", true, Encoding.UTF8, 65536))
                                {
                                    //Loop Tables.
                                    while (iResultCount < dsResult.Tables.Count)
                                    {

                                        foreach (DataRow row in dsResult.Tables[iResultCount].Rows)
                                        {
                                            if (row.Table.Columns.Count == 10)
                                            {

                                                sw.WriteLine(row["Demarcationcode"].ToString().Trim() + "|" + row["Year"].ToString().Trim() + "|"
                                                     + row["Type"].ToString().Trim() + " |" + row["Project"].ToString().Trim() + "|"
                                                     + row["Function"].ToString().Trim() + "|" + row["Item"].ToString().Trim() + "|"
                                                     + row["Fund"].ToString().Trim() + "|" + row["Cost"].ToString().Trim() + "|"
                                                     + row["Region"].ToString().Trim() + "|" + row["Amount"].ToString().Trim()
                                                     );


                                            }

                                            iTrackNumbers++;
                                        }

                                        iResultCount++;
                                    }
                                }


                            }

                        }
                        else
                        {
                            int iYear;
                            // Unlike the yearly branches, a non-numeric year here only skips this
                            // view after a log entry, and the remaining views still run.
                            if (!int.TryParse(sYear, out iYear))
                            {
                                SyvoFenImportClass.WriteToLogFile("Invalid year: " + sYear);
                                continue;
                            }
                            // The parsed integer, not the raw text, goes into the SQL, so only the
                            // digits of the year reach the query.
                            string strSQLQuery = "SELECT  * FROM " + sTables[i] + " WHERE Year=" + iYear;
                            //Get Dataset and import table values into a file with values
                            SyvoFenImportClass.WriteToLogFile("Retrieving the data from the table called: " + sTables[i]);
                            DataSet dsResult = sqlCon.SQLDataReader(strSQLQuery, oDBCon);
                            SyvoFenImportClass.WriteToLogFile("Data retrieved from the table called: " + sTables[i]);
                            int iTrackNumbers = 0;
                            int iResultCount = 0;

                            // Double quotes are stripped only in this log message; the query and
                            // the file name are unaffected.
                            SyvoFenImportClass.WriteToLogFile("Writing the data of table called: " + sTables[i].ToString().Replace("\"", "") + " to a text file.");
                            using (StreamWriter sw = new StreamWriter(strNewFilePath + "\\" + i + "TempImport.txt", true, Encoding.UTF8, 65536))
                            {
                                //Loop Tables.
                                while (iResultCount < dsResult.Tables.Count)
                                {
                                    //Loop rows of tables.
                                    foreach (DataRow row in dsResult.Tables[iResultCount].Rows)
                                    {
                                        if (row.Table.Columns.Count == 10)
                                        {

                                            sw.WriteLine(row["Demarcationcode"].ToString().Trim() + "|" + row["Year"].ToString().Trim() + "|"
                                                 + row["Type"].ToString().Trim() + " |" + row["Project"].ToString().Trim() + "|"
                                                 + row["Function"].ToString().Trim() + "|" + row["Item"].ToString().Trim() + "|"
                                                 + row["Fund"].ToString().Trim() + "|" + row["Cost"].ToString().Trim() + "|"
                                                 + row["Region"].ToString().Trim() + "|" + row["Amount"].ToString().Trim()
                                                 );


                                        }

                                        iTrackNumbers++;
                                    }

                                    iResultCount++;
                                }
                            }
                        }
                    }


                    // Each writer was disposed at the end of its using block, so every file is
                    // complete when the connection is closed here.
                    sqlCon.CloseConnection(oDBCon);
                    SyvoFenImportClass.WriteToLogFile("DB Disconnect Closed");
                    //Remove Notification
                    SyvoFenImportClass.dispose(oNotifyIcon);


                }
                catch (Exception ex)
                {
                    // Any failure from the first CVDB update through the export lands here: the
                    // user is notified, the layout is put back and the run stops before
                    // SyvoFenImport.
                    NotifyIcon oNotifyIcon = SyvoFenImportClass.DisplayNotifications("Error", "Error Connecting to database");
                    SyvoFenImportClass.WriteToLogFile(ex.ToString());
                    SyvoFenImportClass.dispose(oNotifyIcon);
                    oCWClient.ClientOptions.Layout = "SANationalTreasury";
                    oCWClient.ClientOptions.Layout = "SANationalTreasury";
                    oCloseApp.UpdateUI();
                    // The import does not run on data files that the error left incomplete.
                    SyvoFenImportClass.RemoveCVDBValue(sCWPath);
                    return;
                }

                //Import values into files.
                try
                {
                    //Import file with values into syvofen.
                    //Call the CWClient function
                    SyvoFenImportClass.SetCVDBValue(oCWClient, "", "", "IMPORTSTATUS", " Step 2 of 5", sCWPath);
                    // Step 2 is recorded before SyvoFenImport reads the folder, followed by the
                    // second five-second pause.
                    Thread.Sleep(5000);
                    SyvoFenImportClass.WriteToLogFile("Start of Full integration Into Syvofen");
                    string strResult;
                    // Passes the folder of numbered files and the client path with an empty period
                    // and false, the non-local form of the call.
                    strResult = SyvoFenImportClass.SyvoFenImport(strNewFilePath, sCWPath,"",false,"",null);

                    SyvoFenImportClass.WriteToLogFile("Remove the CVDB value");
                    // Whatever the import returned, IMPORTSTATUS is cleared, then set to "Step 5
                    // of 5", and RemoveCVDBValue is called for the client path.
                    SyvoFenImportClass.SetCVDBValue(oCWClient, "", "", "IMPORTSTATUS", "", sCWPath);
                    SyvoFenImportClass.SetCVDBValue(oCWClient, "", "", "IMPORTSTATUS", "Step 5 of 5", sCWPath);

                    SyvoFenImportClass.RemoveCVDBValue(sCWPath);

                    SyvoFenImportClass.WriteToLogFile("End Of CW Integration");
                    // Only the exact string "true" counts as success; in either case the listed
                    // documents are opened and the layout is reset.
                    if (strResult == "true")
                    {

                        SyvoFenImportClass.WriteToLogFile("Start Of CW Open File Sequence");
                        SyvoFenImportClass.OpenCVDocument(sCWPath, sDocuments);

                        oCWClient.ClientOptions.Layout = "SANationalTreasury";
                        oCWClient.ClientOptions.Layout = "SANationalTreasury";
                        oCloseApp.UpdateUI();

                        SyvoFenImportClass.WriteToLogFile("End of CW Open File Sequence");
                        NotifyIcon oNotifyIconEnd = SyvoFenImportClass.DisplayNotifications("SyvoFen Synchronization Completed", "Data has been synchronized");
                        SyvoFenImportClass.WriteToLogFile("C# App closed");
                        SyvoFenImportClass.dispose(oNotifyIconEnd);


                    }
                    else
                    {
                        NotifyIcon oNotifyIconEnd = SyvoFenImportClass.DisplayNotifications("SyvoFen Synchronization Error", "Data has not been synchronized");
                        SyvoFenImportClass.dispose(oNotifyIconEnd);
                        SyvoFenImportClass.OpenCVDocument(sCWPath, sDocuments);
                        oCWClient.ClientOptions.Layout = "SANationalTreasury";
                        oCWClient.ClientOptions.Layout = "SANationalTreasury";
                        oCloseApp.UpdateUI();
                    }
                }
                catch (Exception ex)
                {
                    // Failures in the import, the status updates or opening documents are logged
                    // here, and the finally block still resets the layout.
                    NotifyIcon oNotifyIconEnd = SyvoFenImportClass.DisplayNotifications("Error", "Import into CW Errors");
                    SyvoFenImportClass.dispose(oNotifyIconEnd);
                    SyvoFenImportClass.WriteToLogFile(ex.ToString());
                }
                finally
                {
                    // Runs after success, failure and the catch alike, so the layout is reset even
                    // when a branch above already did so; the local references are then cleared.
                    oCWClient.ClientOptions.Layout = "SANationalTreasury";
                    oCWClient.ClientOptions.Layout = "SANationalTreasury";
                    oCloseApp.UpdateUI();
                    //get rid of the unused objects.
                    oCWClient = null;
                    oCloseApp = null;
                }


            }
            catch (Exception ex)
            {
                // Receives rethrown configuration errors and failures in opening the client file,
                // preparing the folder or switching the layout. When a client path was read, a new
                // application object opens that client to restore the layout, and an error there
                // is only logged.
                NotifyIcon oNotifyIcon = SyvoFenImportClass.DisplayNotifications("Error", "Failed with the variable declaration");
                SyvoFenImportClass.WriteToLogFile(ex.ToString());
                SyvoFenImportClass.dispose(oNotifyIcon);


                //Reset the Syvofen layout of the client named in the configuration, once it was read
                if (sCWPath != null)
                {
                    try
                    {
                        CWApplication oCloseApp = new CWApplication();
                        CWClient oCWClient = oCloseApp.Clients.Open(sCWPath);
                        oCWClient.ClientOptions.Layout = "SANationalTreasury";
                        oCWClient.ClientOptions.Layout = "SANationalTreasury";
                        oCloseApp.UpdateUI();
                    }
                    catch (Exception exReset)
                    {
                        SyvoFenImportClass.WriteToLogFile(exReset.ToString());
                    }
                }



            }

        }
    }
}
