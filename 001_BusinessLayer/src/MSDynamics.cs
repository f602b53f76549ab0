/*
 * Pulls trial-balance data from a SQL Server database through two stored procedures, writes it to
 * a pipe-delimited text file and imports that file into a SyvoFen client file.
 * Start_MSDynamics_Import drives the whole path: it opens the client to find its folders, reads
 * the balance-sheet result sets over one connection and the income-statement result sets over a
 * second connection opened through DataLayer.SQLConnectionClass, turns blank cells into zero,
 * reshapes the month columns according to YTD, writes balance rows then income rows, and hands the
 * file to runImport with one of four layout files. The remaining static methods build or open
 * connections and write or read back a file holding a Base64-encoded login plus server and
 * database names.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using System.ComponentModel;
using System.Configuration;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using DataLayer;

namespace BusinessLayer
{
    /// <summary>
    /// Every member except getConnection is static, and no fields exist, so nothing is shared
    /// between calls apart from the files on disk.
    /// </summary>
    public class MSDynamics
    {
        /// <summary>
        /// Expects parameters to hold at least six entries: index 1 the client file path, 2 the
        /// server, 3 the database, 4 the user name and 5 the password; index 0 is not read. Returns
        /// "complete" on success, "failed2" when anything after the first connection opens throws
        /// (including runImport, which rethrows), and "failed" when opening that connection or any
        /// earlier step throws. Progress is reported to worker at 40, 80 and 95.
        /// </summary>
        public static string Start_MSDynamics_Import(string[] parameters, bool bUseManualLogins, BackgroundWorker worker, bool YTD, bool PYasCY)
        {
            string sStatus = "";
            try
            {
                string sFilePath = parameters[1];
                string sDataSource = parameters[2];
                string sDBName = parameters[3];
                string sUserName = parameters[4];
                string sPwrd = parameters[5];
                SyvoFenImportClass.WriteToLogFile("Start of MSDynamics Import");
                SyvoFen.CWApplication cwApp = new SyvoFen.CWApplication();
                // The login for the client comes from the SyvoFenUser and SyvoFenPassword app
                // settings; the opened client supplies the results folder here and is later passed
                // to the mapping check.
                SyvoFen.CWClient cwClient = cwApp.Clients.Open(sFilePath, ConfigurationManager.AppSettings["SyvoFenUser"], ConfigurationManager.AppSettings["SyvoFenPassword"]);
                // No separator is inserted before "script", so the folder lands inside the
                // client's directory only when FilePath ends with a backslash.
                string CWResultsFolder = cwClient.FilePath + $"script\\MSDynamics VTB";
                string sAppPath = cwApp["ProgramPath"] + $"Scripts\\SA IFRS\\Remote Scripts\\ImportCentre\\MSDynamics";
                // sFilePathTxt is both the file written below and the data file handed to the
                // import; sFilePathIM is only passed to the mapping check and logged.
                string sFilePathTxt = (CWResultsFolder + $"\\Import.txt");
                // Four layout files live under the program's script folder; the choice between
                // them is made after the mapping check near the end of the method.
                string sVTB = (sAppPath + $"\\MSDynamicsVTB1.vtb");
                string sVTBPY = (sAppPath + $"\\MSDynamicsVTB2.vtb");
                string sVTBPYasCY = (sAppPath + $"\\MSDynamicsVTB4.vtb");
                string sVTBExcel = (sAppPath + $"\\MSDynamicsVTB3.vtb");
                string sFilePathIM = (CWResultsFolder + $"\\FileToImport.txt");

                // StreamWriter does not create missing directories, so the folder must exist
                // before the text file is written.
                if (!Directory.Exists(CWResultsFolder))
                {
                    Directory.CreateDirectory(CWResultsFolder);
                }
                string connection = "";
                // The same string is reused for the second connection; Connection Timeout is in
                // seconds and bounds only the time to open, not the time each command may run.
                connection = "Persist Security Info=False;User ID=" + sUserName + ";Password=" + sPwrd + ";Initial Catalog=" + sDBName + ";Server=" + sDataSource + ";Connection Timeout=3000;";
                SyvoFenImportClass.WriteToLogFile($"About to start the connection");
                try
                {
                    // Only the balance-sheet procedure is read over this connection; the
                    // income-statement procedure is read later over a second one.
                    string Procname = "SP_CWP_TRIALBALANCE_BALANCESHEET";

                    DataTable table = new DataTable();
                    DataSet data2 = new DataSet();

                    System.Data.SqlClient.SqlConnection sqlConn = new System.Data.SqlClient.SqlConnection(connection);
                    SyvoFenImportClass.WriteToLogFile($"Before Connection Open");
                    // A failed Open throws, which skips to the catch that shows the "Access
                    // denied" notification and returns "failed".
                    sqlConn.Open();
                    SyvoFenImportClass.WriteToLogFile($"After Connection Open");
                    try
                    {
                        {
                            ConnectionState State = sqlConn.State;
                            SyvoFenImportClass.WriteToLogFile(State.ToString());
                            State = sqlConn.State;
                            // When the state is not Open the notification is shown but execution
                            // carries on with data2 still empty, so an empty balance-sheet block
                            // is written.
                            if (State.ToString() != "Open")
                            {
                                SyvoFenImportClass.dispose(SyvoFenImportClass.DisplayNotifications($"Login failed", $"The database: {sDBName} is not accessible"));
                                SyvoFenImportClass.WriteToLogFile($"Error Could not open a connection to the database");
                            }
                            else
                            {
                                SyvoFenImportClass.WriteToLogFile($"Connected To DB");
                                SyvoFenImportClass.DisplayNotifications("Connected", "Connected to Database for synchronization.");
                                worker.ReportProgress(40);

                                System.Data.SqlClient.SqlDataReader reader = null;
                                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(Procname, sqlConn);
                                // CommandTimeout is in seconds and limits how long the procedure
                                // may run before ExecuteReader throws.
                                cmd.CommandTimeout = 240;
                                SyvoFenImportClass.WriteToLogFile($"About to execute Stored Proce");
                                reader = cmd.ExecuteReader();

                                // DataTable.Load moves the reader on to the next result set and
                                // closes it after the last one, so each result set returned by the
                                // procedure becomes its own table in data2 and the loop ends once
                                // all are read.
                                while (!reader.IsClosed)
                                {
                                    data2.Tables.Add().Load(reader);
                                }
                            }
                        }
                        SyvoFenImportClass.WriteToLogFile($"Done running:" + Procname);
                        // The first connection is closed here, before the second one opens, so
                        // only one connection is held at a time.
                        sqlConn.Close();


                        DataLayer.SQLConnectionClass sqlConnectionClass;
                        System.Data.SqlClient.SqlConnection SqlCon;
                        {

                            // This connection must stay open until SQLDataReaderStoredProc has
                            // read the income procedure, and it is closed straight after that
                            // call.
                            sqlConnectionClass = new DataLayer.SQLConnectionClass();
                            SqlCon = sqlConnectionClass.OpenConnection(connection);
                            ConnectionState State = SqlCon.State;
                            SyvoFenImportClass.WriteToLogFile(State.ToString());
                        }
                        string incomeProcname = "SP_CWP_TRIALBALANCE_INCOMESTATEMENT";
                        SyvoFenImportClass.WriteToLogFile($"Data retrieved from the database1");
                        int i = 0;
                        int ii = 0;
                        int iii = 0;
                        int data1a = 0;
                        int data2a = 0;
                        int balWrites = 0;

                        // DBNull and empty strings both turn into "" through ToString, and
                        // double.Parse below throws on "", so every blank cell in every
                        // balance-sheet table is set to 0.0 first. ReadOnly is cleared on the
                        // column because columns loaded from a reader can come back read-only and
                        // would refuse the assignment.
                        for (; iii < data2.Tables.Count; iii++)
                        {
                            foreach (DataRow r in data2.Tables[iii].Rows)
                            {
                                for (int z = 0; z < data2.Tables[iii].Columns.Count; z++)
                                {
                                    if (r[z].ToString() == "")
                                    {
                                        data2.Tables[iii].Columns[z].ReadOnly = false;
                                        r[z] = 0.0;
                                    }
                                }
                            }
                        }

                        //Stored Proc Gets data from DB and adds it to a dataset
                        DataSet data = sqlConnectionClass.SQLDataReaderStoredProc(incomeProcname, SqlCon);
                        sqlConnectionClass.CloseConnection(SqlCon);
                        SyvoFenImportClass.WriteToLogFile($"Data retrieved from the database2");
                        SyvoFenImportClass.WriteToLogFile($"data2 row count" + data.Tables.Count);
                        // Same blank-to-zero pass for the income-statement tables; it has to
                        // finish before the YTD sums below parse these cells.
                        for (; data2a < data.Tables.Count; data2a++)
                        {
                            foreach (DataRow r in data.Tables[data2a].Rows)
                            {
                                for (int z = 0; z < data.Tables[data2a].Columns.Count; z++)
                                {
                                    if (r[z].ToString() == "")
                                    {
                                        data.Tables[data2a].Columns[z].ReadOnly = false;
                                        r[z] = 0.0;
                                    }
                                }
                            }
                        }
                        // Both writers below open the file in append mode, so the old file is
                        // deleted first to keep results of an earlier run out of this one.
                        if (File.Exists(sFilePathTxt))
                        {
                            File.Delete(sFilePathTxt);
                        }
                                //Adding that data to a file
                                using (StreamWriter sw = new StreamWriter(sFilePathTxt, true))
                        {
                            // Balance-sheet tables go first in the file; the income-statement rows
                            // are appended after them by the second writer.
                            for (; i < data2.Tables.Count; i++)
                            {
                                foreach (DataColumn col in data2.Tables[i].Columns)
                                {
                                    // Every column is unlocked because the month values are
                                    // overwritten in place before the row is written.
                                    col.ReadOnly = false;
                                }
                                // With YTD false each balance month from 2 to 12 becomes its
                                // difference from the previous month, while month 1 is kept. For
                                // CYM01=100, CYM02=150, CYM03=180 the written values are 100, 50,
                                // 30. All eleven differences are computed before any are written
                                // back, so each one subtracts original values; writing back as it
                                // went would subtract figures already turned into differences.
                                if (!YTD)
                                {
                                    foreach (DataRow r in data2.Tables[i].Rows)
                                    {
                                        // Parsing the cell text works whether the column is
                                        // numeric or a string; a value that is not a number throws
                                        // and ends up in the "failed2" catch.
                                        double Prev1 = double.Parse(r["CYM02"].ToString()) - double.Parse(r["CYM01"].ToString());
                                        double Prev2 = double.Parse(r["CYM03"].ToString()) - double.Parse(r["CYM02"].ToString());
                                        double Prev3 = double.Parse(r["CYM04"].ToString()) - double.Parse(r["CYM03"].ToString());
                                        double Prev4 = double.Parse(r["CYM05"].ToString()) - double.Parse(r["CYM04"].ToString());
                                        double Prev5 = double.Parse(r["CYM06"].ToString()) - double.Parse(r["CYM05"].ToString());
                                        double Prev6 = double.Parse(r["CYM07"].ToString()) - double.Parse(r["CYM06"].ToString());
                                        double Prev7 = double.Parse(r["CYM08"].ToString()) - double.Parse(r["CYM07"].ToString());
                                        double Prev8 = double.Parse(r["CYM09"].ToString()) - double.Parse(r["CYM08"].ToString());
                                        double Prev9 = double.Parse(r["CYM10"].ToString()) - double.Parse(r["CYM09"].ToString());
                                        double Prev10 = double.Parse(r["CYM11"].ToString()) - double.Parse(r["CYM10"].ToString());
                                        double Prev11 = double.Parse(r["CYM12"].ToString()) - double.Parse(r["CYM11"].ToString());

                                        r["CYM02"] = Prev1;
                                        r["CYM03"] = Prev2;
                                        r["CYM04"] = Prev3;
                                        r["CYM05"] = Prev4;
                                        r["CYM06"] = Prev5;
                                        r["CYM07"] = Prev6;
                                        r["CYM08"] = Prev7;
                                        r["CYM09"] = Prev8;
                                        r["CYM10"] = Prev9;
                                        r["CYM11"] = Prev10;
                                        r["CYM12"] = Prev11;

                                        // Same month-to-month differencing for the prior-year
                                        // columns PYM01 to PYM12.
                                        double PYPrev1 = double.Parse(r["PYM02"].ToString()) - double.Parse(r["PYM01"].ToString());
                                        double PYPrev2 = double.Parse(r["PYM03"].ToString()) - double.Parse(r["PYM02"].ToString());
                                        double PYPrev3 = double.Parse(r["PYM04"].ToString()) - double.Parse(r["PYM03"].ToString());
                                        double PYPrev4 = double.Parse(r["PYM05"].ToString()) - double.Parse(r["PYM04"].ToString());
                                        double PYPrev5 = double.Parse(r["PYM06"].ToString()) - double.Parse(r["PYM05"].ToString());
                                        double PYPrev6 = double.Parse(r["PYM07"].ToString()) - double.Parse(r["PYM06"].ToString());
                                        double PYPrev7 = double.Parse(r["PYM08"].ToString()) - double.Parse(r["PYM07"].ToString());
                                        double PYPrev8 = double.Parse(r["PYM09"].ToString()) - double.Parse(r["PYM08"].ToString());
                                        double PYPrev9 = double.Parse(r["PYM10"].ToString()) - double.Parse(r["PYM09"].ToString());
                                        double PYPrev10 = double.Parse(r["PYM11"].ToString()) - double.Parse(r["PYM10"].ToString());
                                        double PYPrev11 = double.Parse(r["PYM12"].ToString()) - double.Parse(r["PYM11"].ToString());
                                        r["PYM02"] = PYPrev1;
                                        r["PYM03"] = PYPrev2;
                                        r["PYM04"] = PYPrev3;
                                        r["PYM05"] = PYPrev4;
                                        r["PYM06"] = PYPrev5;
                                        r["PYM07"] = PYPrev6;
                                        r["PYM08"] = PYPrev7;
                                        r["PYM09"] = PYPrev8;
                                        r["PYM10"] = PYPrev9;
                                        r["PYM11"] = PYPrev10;
                                        r["PYM12"] = PYPrev11;

                                        // Same differencing for the P2YM columns, the third block
                                        // of twelve months.
                                        double P2YPrev1 = double.Parse(r["P2YM02"].ToString()) - double.Parse(r["P2YM01"].ToString());
                                        double P2YPrev2 = double.Parse(r["P2YM03"].ToString()) - double.Parse(r["P2YM02"].ToString());
                                        double P2YPrev3 = double.Parse(r["P2YM04"].ToString()) - double.Parse(r["P2YM03"].ToString());
                                        double P2YPrev4 = double.Parse(r["P2YM05"].ToString()) - double.Parse(r["P2YM04"].ToString());
                                        double P2YPrev5 = double.Parse(r["P2YM06"].ToString()) - double.Parse(r["P2YM05"].ToString());
                                        double P2YPrev6 = double.Parse(r["P2YM07"].ToString()) - double.Parse(r["P2YM06"].ToString());
                                        double P2YPrev7 = double.Parse(r["P2YM08"].ToString()) - double.Parse(r["P2YM07"].ToString());
                                        double P2YPrev8 = double.Parse(r["P2YM09"].ToString()) - double.Parse(r["P2YM08"].ToString());
                                        double P2YPrev9 = double.Parse(r["P2YM10"].ToString()) - double.Parse(r["P2YM09"].ToString());
                                        double P2YPrev10 = double.Parse(r["P2YM11"].ToString()) - double.Parse(r["P2YM10"].ToString());
                                        double P2YPrev11 = double.Parse(r["P2YM12"].ToString()) - double.Parse(r["P2YM11"].ToString());
                                        r["P2YM02"] = P2YPrev1;
                                        r["P2YM03"] = P2YPrev2;
                                        r["P2YM04"] = P2YPrev3;
                                        r["P2YM05"] = P2YPrev4;
                                        r["P2YM06"] = P2YPrev5;
                                        r["P2YM07"] = P2YPrev6;
                                        r["P2YM08"] = P2YPrev7;
                                        r["P2YM09"] = P2YPrev8;
                                        r["P2YM10"] = P2YPrev9;
                                        r["P2YM11"] = P2YPrev10;
                                        r["P2YM12"] = P2YPrev11;

                                        // Each line has 38 pipe-separated fields: account number,
                                        // description, then twelve CYM, twelve PYM and twelve P2YM
                                        // values in that order; the layout files read this order.
                                        sw.WriteLine($"{r["G_L Account No_"]?.ToString()}" + "|" + $"{r["Description"]?.ToString()}" + "|" + $"{r["CYM01"]?.ToString()}" + "|" + $"{r["CYM02"]?.ToString()}" + "|" + $"{r["CYM03"]?.ToString()}" + "|" + $"{r["CYM04"]?.ToString()}" + "|" + $"{r["CYM05"]?.ToString()}" + "|" + $"{r["CYM06"]?.ToString()}" + "|" + $"{r["CYM07"]?.ToString()}" + "|" + $"{r["CYM08"]?.ToString()}" + "|" + $"{r["CYM09"]?.ToString()}" + "|" + $"{r["CYM10"]?.ToString()}" + "|" + $"{r["CYM11"]?.ToString()}" + "|" + $"{r["CYM12"]?.ToString()}" + "|" + $"{r["PYM01"]?.ToString()}" + "|" + $"{r["PYM02"]?.ToString()}" + "|" + $"{r["PYM03"]?.ToString()}" + "|" + $"{r["PYM04"]?.ToString()}" + "|" + $"{r["PYM05"]?.ToString()}" + "|" + $"{r["PYM06"]?.ToString()}" + "|" + $"{r["PYM07"]?.ToString()}" + "|" + $"{r["PYM08"]?.ToString()}" + "|" + $"{r["PYM09"]?.ToString()}" + "|" + $"{r["PYM10"]?.ToString()}" + "|" + $"{r["PYM11"]?.ToString()}" + "|" + $"{r["PYM12"]?.ToString()}" + "|" + $"{r["P2YM01"]?.ToString()}" + "|" + $"{r["P2YM02"]?.ToString()}" + "|" + $"{r["P2YM03"]?.ToString()}" + "|" + $"{r["P2YM04"]?.ToString()}" + "|" + $"{r["P2YM05"]?.ToString()}" + "|" + $"{r["P2YM06"]?.ToString()}" + "|" + $"{r["P2YM07"]?.ToString()}" + "|" + $"{r["P2YM08"]?.ToString()}" + "|" + $"{r["P2YM09"]?.ToString()}" + "|" + $"{r["P2YM10"]?.ToString()}" + "|" + $"{r["P2YM11"]?.ToString()}" + "|" + $"{r["P2YM12"]?.ToString()}");
                                        ii++;
                                    }
                                }
                                else
                                foreach (DataRow r in data2.Tables[i].Rows)
                                {
                                    sw.WriteLine($"{r["G_L Account No_"]?.ToString()}" + "|" + $"{r["Description"]?.ToString()}" + "|" + $"{r["CYM01"]?.ToString()}" + "|" + $"{r["CYM02"]?.ToString()}" + "|" + $"{r["CYM03"]?.ToString()}" + "|" + $"{r["CYM04"]?.ToString()}" + "|" + $"{r["CYM05"]?.ToString()}" + "|" + $"{r["CYM06"]?.ToString()}" + "|" + $"{r["CYM07"]?.ToString()}" + "|" + $"{r["CYM08"]?.ToString()}" + "|" + $"{r["CYM09"]?.ToString()}" + "|" + $"{r["CYM10"]?.ToString()}" + "|" + $"{r["CYM11"]?.ToString()}" + "|" + $"{r["CYM12"]?.ToString()}" + "|" + $"{r["PYM01"]?.ToString()}" + "|" + $"{r["PYM02"]?.ToString()}" + "|" + $"{r["PYM03"]?.ToString()}" + "|" + $"{r["PYM04"]?.ToString()}" + "|" + $"{r["PYM05"]?.ToString()}" + "|" + $"{r["PYM06"]?.ToString()}" + "|" + $"{r["PYM07"]?.ToString()}" + "|" + $"{r["PYM08"]?.ToString()}" + "|" + $"{r["PYM09"]?.ToString()}" + "|" + $"{r["PYM10"]?.ToString()}" + "|" + $"{r["PYM11"]?.ToString()}" + "|" + $"{r["PYM12"]?.ToString()}" + "|" + $"{r["P2YM01"]?.ToString()}" + "|" + $"{r["P2YM02"]?.ToString()}" + "|" + $"{r["P2YM03"]?.ToString()}" + "|" + $"{r["P2YM04"]?.ToString()}" + "|" + $"{r["P2YM05"]?.ToString()}" + "|" + $"{r["P2YM06"]?.ToString()}" + "|" + $"{r["P2YM07"]?.ToString()}" + "|" + $"{r["P2YM08"]?.ToString()}" + "|" + $"{r["P2YM09"]?.ToString()}" + "|" + $"{r["P2YM10"]?.ToString()}" + "|" + $"{r["P2YM11"]?.ToString()}" + "|" + $"{r["P2YM12"]?.ToString()}");
                                    ii++;
                                }
                            }
                        }
                        // Opened in append mode, so the income-statement rows follow the
                        // balance-sheet rows in the same file.
                        using (StreamWriter sw = new StreamWriter(sFilePathTxt, true))
                        {
                            for (; data1a < data.Tables.Count; data1a++)
                            {
                                foreach (DataColumn col in data.Tables[data1a].Columns)
                                {
                                    col.ReadOnly = false;
                                }
                                foreach (DataRow r in data.Tables[data1a].Rows)
                                {
                                    // With YTD true each income month from 2 to 12 becomes the
                                    // running total up to that month, while month 1 is kept. For
                                    // CYM01=10, CYM02=20, CYM03=30 the written values are 10, 30,
                                    // 60. Each sum builds on the previous one, so the chain must
                                    // run in month order. With YTD false the income rows are
                                    // written as returned.
                                    if (YTD)
                                    {
                                        double Prev1 = double.Parse(r["CYM01"].ToString()) + double.Parse(r["CYM02"].ToString());
                                        double Prev2 = Prev1 + double.Parse(r["CYM03"].ToString());
                                        double Prev3 = Prev2 + double.Parse(r["CYM04"].ToString());
                                        double Prev4 = Prev3 + double.Parse(r["CYM05"].ToString());
                                        double Prev5 = Prev4 + double.Parse(r["CYM06"].ToString());
                                        double Prev6 = Prev5 + double.Parse(r["CYM07"].ToString());
                                        double Prev7 = Prev6 + double.Parse(r["CYM08"].ToString());
                                        double Prev8 = Prev7 + double.Parse(r["CYM09"].ToString());
                                        double Prev9 = Prev8 + double.Parse(r["CYM10"].ToString());
                                        double Prev10 = Prev9 + double.Parse(r["CYM11"].ToString());
                                        double Prev11 = Prev10 + double.Parse(r["CYM12"].ToString());
                                        r["CYM02"] = Prev1;
                                        r["CYM03"] = Prev2;
                                        r["CYM04"] = Prev3;
                                        r["CYM05"] = Prev4;
                                        r["CYM06"] = Prev5;
                                        r["CYM07"] = Prev6;
                                        r["CYM08"] = Prev7;
                                        r["CYM09"] = Prev8;
                                        r["CYM10"] = Prev9;
                                        r["CYM11"] = Prev10;
                                        r["CYM12"] = Prev11;

                                        // Same running total for the prior-year columns.
                                        double PYPrev1 = double.Parse(r["PYM01"].ToString()) + double.Parse(r["PYM02"].ToString());
                                        double PYPrev2 = PYPrev1 + double.Parse(r["PYM03"].ToString());
                                        double PYPrev3 = PYPrev2 + double.Parse(r["PYM04"].ToString());
                                        double PYPrev4 = PYPrev3 + double.Parse(r["PYM05"].ToString());
                                        double PYPrev5 = PYPrev4 + double.Parse(r["PYM06"].ToString());
                                        double PYPrev6 = PYPrev5 + double.Parse(r["PYM07"].ToString());
                                        double PYPrev7 = PYPrev6 + double.Parse(r["PYM08"].ToString());
                                        double PYPrev8 = PYPrev7 + double.Parse(r["PYM09"].ToString());
                                        double PYPrev9 = PYPrev8 + double.Parse(r["PYM10"].ToString());
                                        double PYPrev10 = PYPrev9 + double.Parse(r["PYM11"].ToString());
                                        double PYPrev11 = PYPrev10 + double.Parse(r["PYM12"].ToString());
                                        r["PYM02"] = PYPrev1;
                                        r["PYM03"] = PYPrev2;
                                        r["PYM04"] = PYPrev3;
                                        r["PYM05"] = PYPrev4;
                                        r["PYM06"] = PYPrev5;
                                        r["PYM07"] = PYPrev6;
                                        r["PYM08"] = PYPrev7;
                                        r["PYM09"] = PYPrev8;
                                        r["PYM10"] = PYPrev9;
                                        r["PYM11"] = PYPrev10;
                                        r["PYM12"] = PYPrev11;

                                        // Same running total for the P2YM columns.
                                        double P2YPrev1 = double.Parse(r["P2YM01"].ToString()) + double.Parse(r["P2YM02"].ToString());
                                        double P2YPrev2 = P2YPrev1 + double.Parse(r["P2YM03"].ToString());
                                        double P2YPrev3 = P2YPrev2 + double.Parse(r["P2YM04"].ToString());
                                        double P2YPrev4 = P2YPrev3 + double.Parse(r["P2YM05"].ToString());
                                        double P2YPrev5 = P2YPrev4 + double.Parse(r["P2YM06"].ToString());
                                        double P2YPrev6 = P2YPrev5 + double.Parse(r["P2YM07"].ToString());
                                        double P2YPrev7 = P2YPrev6 + double.Parse(r["P2YM08"].ToString());
                                        double P2YPrev8 = P2YPrev7 + double.Parse(r["P2YM09"].ToString());
                                        double P2YPrev9 = P2YPrev8 + double.Parse(r["P2YM10"].ToString());
                                        double P2YPrev10 = P2YPrev9 + double.Parse(r["P2YM11"].ToString());
                                        double P2YPrev11 = P2YPrev10 + double.Parse(r["P2YM12"].ToString());
                                        r["P2YM02"] = P2YPrev1;
                                        r["P2YM03"] = P2YPrev2;
                                        r["P2YM04"] = P2YPrev3;
                                        r["P2YM05"] = P2YPrev4;
                                        r["P2YM06"] = P2YPrev5;
                                        r["P2YM07"] = P2YPrev6;
                                        r["P2YM08"] = P2YPrev7;
                                        r["P2YM09"] = P2YPrev8;
                                        r["P2YM10"] = P2YPrev9;
                                        r["P2YM11"] = P2YPrev10;
                                        r["P2YM12"] = P2YPrev11;
                                    }
                                    // Uses the same 38-field order as the balance-sheet lines, so
                                    // one layout file reads both blocks.
                                    sw.WriteLine($"{r["G_L Account No_"]?.ToString()}" + "|" + $"{r["Description"]?.ToString()}" + "|" + $"{r["CYM01"]?.ToString()}" + "|" + $"{r["CYM02"]?.ToString()}" + "|" + $"{r["CYM03"]?.ToString()}" + "|" + $"{r["CYM04"]?.ToString()}" + "|" + $"{r["CYM05"]?.ToString()}" + "|" + $"{r["CYM06"]?.ToString()}" + "|" + $"{r["CYM07"]?.ToString()}" + "|" + $"{r["CYM08"]?.ToString()}" + "|" + $"{r["CYM09"]?.ToString()}" + "|" + $"{r["CYM10"]?.ToString()}" + "|" + $"{r["CYM11"]?.ToString()}" + "|" + $"{r["CYM12"]?.ToString()}" + "|" + $"{r["PYM01"]?.ToString()}" + "|" + $"{r["PYM02"]?.ToString()}" + "|" + $"{r["PYM03"]?.ToString()}" + "|" + $"{r["PYM04"]?.ToString()}" + "|" + $"{r["PYM05"]?.ToString()}" + "|" + $"{r["PYM06"]?.ToString()}" + "|" + $"{r["PYM07"]?.ToString()}" + "|" + $"{r["PYM08"]?.ToString()}" + "|" + $"{r["PYM09"]?.ToString()}" + "|" + $"{r["PYM10"]?.ToString()}" + "|" + $"{r["PYM11"]?.ToString()}" + "|" + $"{r["PYM12"]?.ToString()}" + "|" + $"{r["P2YM01"]?.ToString()}" + "|" + $"{r["P2YM02"]?.ToString()}" + "|" + $"{r["P2YM03"]?.ToString()}" + "|" + $"{r["P2YM04"]?.ToString()}" + "|" + $"{r["P2YM05"]?.ToString()}" + "|" + $"{r["P2YM06"]?.ToString()}" + "|" + $"{r["P2YM07"]?.ToString()}" + "|" + $"{r["P2YM08"]?.ToString()}" + "|" + $"{r["P2YM09"]?.ToString()}" + "|" + $"{r["P2YM10"]?.ToString()}" + "|" + $"{r["P2YM11"]?.ToString()}" + "|" + $"{r["P2YM12"]?.ToString()}");
                                        balWrites++;
                                }
                            }
                            sw.Close();
                        }
                        // The text file is complete and closed at this point, which the mapping
                        // check below relies on since it reads the file.
                        worker.ReportProgress(80);

                        //Logging txt file results of query
                        SyvoFenImportClass.WriteToLogFile(sFilePathTxt);
                        SyvoFenImportClass.WriteToLogFile(sFilePathIM);



                        // Handling the import section

                        bool bCheckComplete = SyvoFenImportClass.GetMSDynamicsMapping(new StreamReader(sFilePathTxt), cwClient, sFilePathIM);
                        SyvoFenImportClass.WriteToLogFile($"About to run Import");
                        if (bCheckComplete)
                        {
                            if (PYasCY)
                            {
                                // In every branch the data file passed on is sFilePathTxt, and the
                                // client is reopened by path inside runImport.
                                runImport(sVTBExcel, sFilePathTxt, sFilePath);
                            }
                            else
                            {
                                runImport(sVTB, sFilePathTxt, sFilePath);
                            }
                        }
                        else
                        {
                            if (PYasCY)
                            {
                                runImport(sVTBPYasCY, sFilePathTxt, sFilePath);
                            }
                            else
                            {
                                runImport(sVTBPY, sFilePathTxt, sFilePath);
                            }
                        }
                        // Reached only when runImport returns normally, since it rethrows any
                        // failure.
                        sStatus = "complete";
                        worker.ReportProgress(95);
                    }
                    catch (Exception e)
                    {
                        // Covers everything from reading the first procedure through the import,
                        // including exceptions rethrown by runImport.
                        sStatus = "failed2";
                        SyvoFenImportClass.WriteToLogFile(e.ToString());
                    }
                }
                catch (Exception e)
                {
                    // Reached when the first connection cannot be opened, so the user sees an
                    // access message and the method returns "failed".
                    SyvoFenImportClass.dispose(SyvoFenImportClass.DisplayNotifications($"Access denied", $"Database: {sDBName} is not accessible"));
                    SyvoFenImportClass.WriteToLogFile(e.ToString());
                    sStatus = "failed";
                }
            }
            catch (Exception e)
            {
                // Catches failures before any database work, such as a parameters array shorter
                // than six entries or the client file failing to open.
                SyvoFenImportClass.WriteToLogFile(e.ToString());
                sStatus = "failed";
            }
            return sStatus;
        }




        /// <summary>
        /// Returns a new connection that is not yet opened; the caller opens and disposes it.
        /// </summary>
        public System.Data.SqlClient.SqlConnection getConnection(string connection)
        {
            return new System.Data.SqlClient.SqlConnection(connection);
        }

        /// <summary>
        /// Opens its own application and client on CWFilePath, then runs an ASCII trial-balance
        /// import of sTxtImportFile using the layout in sVTB. Any exception is logged and rethrown,
        /// so Start_MSDynamics_Import records it as "failed2".
        /// </summary>
        public static void runImport(string sVTB, string sTxtImportFile, string CWFilePath)
        {
            try
            {
                SyvoFen.CWApplication cwApp = new SyvoFen.CWApplication();
                SyvoFen.CWClient cwClient = cwApp.Clients.Open(CWFilePath, ConfigurationManager.AppSettings["SyvoFenUser"], ConfigurationManager.AppSettings["SyvoFenPassword"]);
                // Asks the client for its ASCII import package, which reads a delimited text file
                // according to a layout file.
                SyvoFen.CWImport cwImp = cwClient.get_Import(SyvoFen.CWImportPackage.ipASCII);
                // The data file, layout and components are set and the import run only when an
                // import object is returned.
                if(cwImp != null)
                {
                    cwImp.ASCIIDataFile = sTxtImportFile;
                    cwImp.ASCIILayoutFile = sVTB;
                    // Limits the import to trial-balance data.
                    cwImp.ImportComponents = SyvoFen.CWImportComponents.icTrialBalance;
                    cwImp.RunImport();
                }
                SyvoFenImportClass.WriteToLogFile($"import done");
                // Refreshes the application's display after the import.
                cwApp.UpdateUI();
                SyvoFenImportClass.WriteToLogFile("all objects nulled");
                SyvoFenImportClass.DisplayNotifications($"Notification", $"Import has completed successfully");
            }
            catch (Exception e)
            {
                SyvoFenImportClass.WriteToLogFile(e.ToString());
                // Rethrowing keeps the original stack trace and lets the caller set its failure
                // status.
                throw;
            }
        }



        /// <summary>
        /// Builds a connection string against the master database, so only the server and login are
        /// checked, not access to a particular database.
        /// </summary>
        public static System.Data.SqlClient.SqlConnection testConnection(string sDataSource, bool bUseManualLogins, string sUserName, string sPwrd)
        {

            System.Data.SqlClient.SqlConnection testConn = new System.Data.SqlClient.SqlConnection();
            try
            {
                string connectionOverride = "Persist Security Info=False;User ID=" + sUserName + ";Password=" + sPwrd + ";Initial Catalog=master;Server=" + sDataSource;
                DataLayer.SQLConnectionClass sqlConnectionClass = new DataLayer.SQLConnectionClass();
                testConn = sqlConnectionClass.OpenConnection(connectionOverride);
                return testConn;
            }
            catch (Exception ex)
            {
                SyvoFenImportClass.WriteToLogFile(ex.ToString());
            }
            
            // On failure this is the unopened connection created at the start, with no connection
            // string, so callers must check State rather than rely on an exception.
            return testConn;
        }
        /// <summary>
        /// Writes three lines to sFilePath: the Base64 text of the ASCII bytes of "user:password",
        /// then the server name, then the database name. The format is reversible by decrypt
        /// without any key.
        /// </summary>
        public static void encrypt(string sUsername, string sPwrd, string sFilePath, string sDataSource, string sDBName)
        {
            try
            {
                string sPlain = sUsername + ":" + sPwrd;
                // Encoding.ASCII turns characters outside ASCII into '?', so only ASCII user names
                // and passwords come back unchanged.
                string sEncrypted = System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(sPlain));
                // CreateText overwrites any existing file at sFilePath.
                StreamWriter sw = System.IO.File.CreateText(sFilePath);
                sw.WriteLine(sEncrypted);
                sw.WriteLine(sDataSource);
                sw.WriteLine(sDBName);
                sUsername = null;
                sPwrd = null;
                sPlain = null;
                sEncrypted = null;
                sDataSource = null;
                sDBName = null;

                sw.Close();
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so the caller gets no sign that the file was
                // not written.
                SyvoFenImportClass.WriteToLogFile(e.ToString());
            }
        }


        /// <summary>
        /// Reads the file written by encrypt and returns "user:password:server:database"; for a
        /// user "u", password "p", server "srv" and database "db1" it returns "u:p:srv:db1".
        /// </summary>
        public static string decrypt(string sFilePath)
        {

            // The file must have at least three lines; a shorter file, a missing file or invalid
            // Base64 throws to the caller, as there is no catch here.
            string[] sValues = File.ReadAllLines(sFilePath);
            var sDecrypted = System.Convert.FromBase64String(sValues[0]);
            string sServer = sValues[1];
            string sDatabaseName = sValues[2];
            string sDecryptedUserNameAndPassword = System.Text.Encoding.ASCII.GetString(sDecrypted);
            return (sDecryptedUserNameAndPassword + ":" + sServer + ":" + sDatabaseName);

        }
    }
}
