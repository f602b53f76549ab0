/*
 * Drives an import through the SyvoFen CWApplication and CWClient types and moves pipe-delimited
 * data-string text files between folders. OpenCVDocument reads the report kind through
 * VerifyReport, opens a client with CreateoClient and sets an import flag through SetCVDBValue;
 * RemoveCVDBValue later deletes two flags from the same client file. SeparateDataStringFiles sorts
 * the files of an input folder by the pipe count of their first line, hands some to MoveDSFiles,
 * keeps only the highest-count debtor and creditor files and renames them into their own
 * subfolders. CopyFilesAfterImport and DeleteFileswithsameName manage a last-imported folder. Most
 * methods log failures through WriteToLogFile and carry on; OpenCVDocument rethrows after logging.
 */
using SyvoFen;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BusinessLayer
{
    public partial class SyvoFenImportClass
    {
        /// <summary>
        /// Parses with Double.Parse under the current culture and turns any failure into 0,
        /// including null, empty or malformed input, so a caller cannot tell a real zero from a bad
        /// string.
        /// </summary>
        public static double ConvertStringToDouble(string sAmount)
        {
            try
            {
                return Double.Parse(sAmount);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Opens the client file at CWFilePath, finds which report is being imported from the first
        /// entry of Reports and sets the matching IMPORT flag on that client. Only Reports[0] is
        /// read. It is indexed before the try, so an empty array throws without a log line.
        /// Failures inside the switch are logged and rethrown to the caller.
        /// </summary>
        public static void OpenCVDocument(string CWFilePath, string[] Reports)
        {
            string sCWDocName = "";

            SyvoFen.CWApplication syvoFen = new SyvoFen.CWApplication();

            SyvoFen.CWClient oClient = CreateoClient(CWFilePath);
            // Keeps the part before the first dot of the client file name, e.g. "Town.ac" gives
            // "Town"; a name with no dot is kept whole.
            string cwClientName = oClient.FileName.Split('.')[0];
            string cwDocName = "";            
            // VerifyReport returns "" when it finds no known tag, and no case below matches "", so
            // then nothing is flagged or logged.
            string cwfile = VerifyReport(Reports[0].ToString());
            try
            {
                switch (cwfile)
                {
                    case "AFS":

                        // Only the AFS case builds a concrete document name: with client name
                        // "Town" the logged name is "TownFSNG0000ZAFS.cvw". Within this case the
                        // name is used only for the log line.
                        sCWDocName = "FSNG0000ZAFS.cvw";
                        sCWDocName = cwClientName + sCWDocName;
                        // Passing the open client makes SetCVDBValue write through it instead of
                        // opening a second one; empty group and form with id IMPORTAFS are the
                        // indexer keys, and the value written is an empty string.
                        SetCVDBValue(oClient, "", "", "IMPORTAFS", "", CWFilePath);
                        WriteToLogFile(sCWDocName);

                        break;
                    case "SCHA":
                        // cwDocName is still "" here, so the logged name is just the client name.
                        sCWDocName = cwDocName;
                        sCWDocName = cwClientName + sCWDocName;
                        WriteToLogFile(sCWDocName);
                        SetCVDBValue(oClient, "", "", "IMPORTSCHA", "", CWFilePath);
                        break;
                    case "SCHB":
                        // As in the SCHA case, the logged name reduces to the client name, and
                        // only the flag id differs.
                        sCWDocName = cwDocName;
                        sCWDocName = cwClientName + sCWDocName;
                        WriteToLogFile(sCWDocName);
                        SetCVDBValue(oClient, "", "", "IMPORTSCHB", "", CWFilePath);
                        break;
                    case "SCHC":
                        // Unlike the other cases, the logged name starts with the full CWFilePath
                        // followed by the client name.
                        sCWDocName = CWFilePath + cwClientName + cwDocName;
                        WriteToLogFile(sCWDocName);
                        SetCVDBValue(oClient, "", "", "IMPORTSCHC", "", CWFilePath);
                        break;
                }
            }
            catch (Exception exx)
            {
                WriteToLogFile(exx.Message);
                throw;
            }
        }

        /// <summary>
        /// Writes one CaseViewData entry keyed by group, form and id. With a client it writes
        /// through that client. With null it opens its own client from CWFilePath and passes a
        /// non-empty call type, so CreateoClient takes its second Open form. Any failure, including
        /// a failed open, is logged and swallowed, so callers get no sign that the value was not
        /// set.
        /// </summary>
        public static void SetCVDBValue(SyvoFen.CWClient oClient = null, string sCVGroup = "", string sCVForm = "",
                                string sCVDbId = "", string sCVDbValue = "", string CWFilePath = "")
        {

            try
            {
                if (null != oClient)
                {
                    oClient.CaseViewData[sCVGroup, sCVForm, sCVDbId] = sCVDbValue;
                }
                else
                {
                    SyvoFen.CWApplication syvoFen = new SyvoFen.CWApplication();

                    // Only the fact that "x" is non-empty matters, since CreateoClient compares
                    // the call type with "" and nothing else.
                    SyvoFen.CWClient NewoClient = CreateoClient(CWFilePath, "x");

                    if (null != NewoClient)
                    {
                        NewoClient.CaseViewData[sCVGroup, sCVForm, sCVDbId] = sCVDbValue;
                    }
                }
            }
            catch (Exception ex)
            {

                WriteToLogFile(ex.ToString());
            }
        }

        /// <summary>
        /// Opens the client at CWFilePath and deletes the MSPINNER and IMPORTSTATUS entries under
        /// empty group and form. If the first delete fails, the second is skipped, and the failure
        /// is logged rather than thrown. The open sits outside the try, so an exception from
        /// CreateoClient's retry reaches the caller.
        /// </summary>
        public static void RemoveCVDBValue(string CWFilePath)
        {
            SyvoFen.CWApplication syvoFen = new SyvoFen.CWApplication();

            SyvoFen.CWClient oClient = CreateoClient(CWFilePath, "x");
            try
            {
                try
                {
                    oClient.CaseViewData.DeleteGroupFormId("", "", "MSPINNER");
                    oClient.CaseViewData.DeleteGroupFormId("", "", "IMPORTSTATUS");
                }
                catch (Exception ex)
                {

                    WriteToLogFile(ex.ToString());
                }

                // Clearing the local variable only drops this method's reference; it does not
                // close the client.
                oClient = null;



            }
            catch (Exception ex)
            {
                WriteToLogFile(ex.ToString());

            }
        }

        /// <summary>
        /// Shows an information balloon from a tray icon that uses the standard application icon;
        /// 8500 is the timeout in milliseconds given to ShowBalloonTip. The icon stays in the
        /// notification area after the balloon fades, until the caller passes the returned object
        /// to dispose.
        /// </summary>
        public static NotifyIcon DisplayNotifications(string Title, string Message)
        {
            NotifyIcon notifyIcon = new NotifyIcon();
            notifyIcon.Visible = true;
            notifyIcon.Icon = System.Drawing.SystemIcons.Application;
            notifyIcon.Visible = true;

            notifyIcon.ShowBalloonTip(8500, Title, Message, ToolTipIcon.Info);

            return notifyIcon;

        }

        /// <summary>
        /// Disposing the NotifyIcon removes it from the notification area; a null argument throws.
        /// </summary>
        public static void dispose(NotifyIcon notifyIcon)
        {
            notifyIcon.Dispose();
        }
        /// <summary>
        /// Appends one timestamped line to a fixed log file and creates C:\Temp first when it is
        /// missing. Each line ends with "\r\n".
        /// </summary>
        public static void WriteToLogFile(string status)
        {
            string path = @"C:\Temp\LogFile.txt";
            string dpath = @"C:\Temp\";

            // File.AppendAllText creates LogFile.txt when it is missing but does not create its
            // folder, which is why the directory is checked first.
            if (Directory.Exists(dpath))
            {
                // DateTime.Now.ToString() follows the current culture's date and time format, so
                // the line prefixes differ between machines.
                File.AppendAllText(path, DateTime.Now.ToString() + " :   " + status + "\r\n");
            }
            else
            {
                Directory.CreateDirectory(dpath);
                File.AppendAllText(path, DateTime.Now.ToString() + " :   " + status + "\r\n");
            }


        }

        /// <summary>
        /// Replaces the whole content of spath with status on every call and adds neither a
        /// timestamp nor a line break, so the file holds only the latest status. Unlike
        /// WriteToLogFile, it creates no folder and catches no errors.
        /// </summary>
        public static void WriteToLogFileSteps(string status, string spath)
        {

            File.WriteAllText(spath, status);
        }

        public static bool YearEndMatch(string MunsoftYearEnd)
        {
            return true;
        }

        /// <summary>
        /// Maps a report identifier to one of four tags by case-sensitive substring search in the
        /// fixed order AFS, SCHA, SCHB, SCHC, and the first hit wins. For example "Town_SCHB.txt"
        /// gives "SCHB", and a string holding both "SCHA" and "AFS" gives "AFS". Anything else
        /// yields "", and a null Report throws.
        /// </summary>
        public static string VerifyReport(string Report)
        {
            string Report2Import = "";

            if (Report.Contains("AFS"))
            {
                Report2Import = "AFS";
            }
            else if (Report.Contains("SCHA"))
            {
                Report2Import = "SCHA";
            }
            else if (Report.Contains("SCHB"))
            {
                Report2Import = "SCHB";
            }
            else if (Report.Contains("SCHC"))
            {
                Report2Import = "SCHC";
            }

            return Report2Import;

        }

        /// <summary>
        /// Opens a client file through a new CWApplication. An empty call type leaves the optional
        /// open arguments out with Type.Missing, and any other value passes two literal strings
        /// instead. If that open throws, the error is logged and the open is tried once more with
        /// the arguments left out; if the retry fails too, its exception reaches the caller.
        /// </summary>
        public static SyvoFen.CWClient CreateoClient(string sPath2File, string sTypeOfCall = "")
        {
            try
            {
                SyvoFen.CWApplication syvoFen = new SyvoFen.CWApplication();

                if (sTypeOfCall == "")
                {
                    return syvoFen.Clients.Open(sPath2File, System.Type.Missing, System.Type.Missing);
                }
                else
                {
                    return syvoFen.Clients.Open(sPath2File, "USERNAME", "PASSWORD");
                }

            }
            catch (Exception exc)
            {
                WriteToLogFile(exc.ToString());
                SyvoFen.CWApplication syvoFen = new SyvoFen.CWApplication();
                // The retry leaves the optional arguments out whichever form failed, so a failed
                // call with the literal strings falls back to the plain open.
                return syvoFen.Clients.Open(sPath2File, System.Type.Missing, System.Type.Missing);
            }

        }
        /// <summary>
        /// Moves each top-level file of sFromPath into sToPath by copy then delete, and creates
        /// sToPath when needed. A file whose name already exists in sToPath stays in sFromPath
        /// untouched. Both paths are joined by plain concatenation, so each must end with a
        /// separator: "C:\In\" and "a.txt" give "C:\In\a.txt". The first failure is logged and
        /// stops the remaining files.
        /// </summary>
        public static void CopyFilesAfterImport(string sFromPath, string sToPath)
        {
            try
            {
                WriteToLogFile("Copying the files to the last imported folder");
                // GetFiles returns full paths, so the bare name is split off and joined again to
                // each folder.
                var files = Directory.GetFiles(sFromPath);
                if (files.Count() > 0)
                {

                    foreach (var file in files)
                    {
                        string sFileName = Path.GetFileName(file);
                        string sFromFile = sFromPath + sFileName;


                        if (!File.Exists(sToPath + sFileName))
                        {
                            if (Directory.Exists(sToPath))
                            {
                                if (File.Exists(sToPath + sFileName))
                                {
                                    File.Delete(sToPath + sFileName);
                                }
                                File.Copy(sFromFile, sToPath + sFileName);
                                // The source is deleted only after the copy returns, so a failed
                                // copy leaves the file where it was.
                                File.Delete(sFromFile);
                            }
                            else
                            {
                                Directory.CreateDirectory(sToPath);
                                if (File.Exists(sToPath + sFileName))
                                {
                                    File.Delete(sToPath + sFileName);
                                }
                                File.Copy(sFromFile, sToPath + sFileName);
                                File.Delete(sFromFile);
                            }
                        }

                    }

                }

            }
            catch (Exception ex)
            {

                WriteToLogFile(ex.ToString());
            }
        }
        /// <summary>
        /// Deletes from sToPath each file named by an entry of aNewDataStrings. An entry is split
        /// on '?': field 0 is the name and field 1 the extension, joined directly, so "Ledger ?
        /// .txt" targets sToPath\Ledger.txt. A backslash is inserted before the name here, unlike
        /// the methods that expect a trailing separator. An entry without '?' throws on field 1,
        /// and that failure is logged and ends the loop.
        /// </summary>
        public static void DeleteFileswithsameName(ArrayList aNewDataStrings, string sToPath)
        {
            try
            {
                WriteToLogFile("Deleting files last imported folder that have the same name of files we importing");
                for (int x = 0; x < aNewDataStrings.Count; x++)
                {
                    string sTextFileNameWOExtension = aNewDataStrings[x].ToString().Split('?')[0].Trim();
                    string sTextFileExtension = aNewDataStrings[x].ToString().Split('?')[1].Trim();
                    if (Directory.Exists(sToPath) && (File.Exists(sToPath + "\\" + sTextFileNameWOExtension + sTextFileExtension)))
                    {

                        File.Delete(sToPath + "\\" + sTextFileNameWOExtension + sTextFileExtension);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile(ex.ToString());
            }
        }

        /// <summary>
        /// Sorts the data-string files of sFromPath. A file whose first line lacks exactly nine
        /// pipes is moved into sSubToCopyPath. The names listed for that folder are then split into
        /// debtor files (15 pipes), creditor files (12 pipes), header files (the first three fields
        /// form the marker) and the rest. The highest-count debtor and creditor file go into
        /// Debtors and Creditors subfolders under versioned names, and header files are renamed in
        /// place. Folder arguments are joined by concatenation and need a trailing separator. The
        /// first uncaught failure is logged and ends the method.
        /// </summary>
        public static void SeparateDataStringFiles(string sFromPath, string sSubToCopyPath, string sSubLastImportPath,
             string sFileYearEndDate, string sTemp)
        {

            try
            {
                string[] files = Directory.GetFiles(sFromPath);
                // The staging folder sits inside sFromPath and is removed at the end; MoveDSFiles
                // holds each file there only briefly before passing it on.
                string sSubLedgerDir = sFromPath + "Subledger";

                ArrayList alDataSourceNames = new ArrayList();

                if (!Directory.Exists(sSubLedgerDir))
                {
                    Directory.CreateDirectory(sSubLedgerDir);
                }
                if (!Directory.Exists(sSubToCopyPath))
                {
                    Directory.CreateDirectory(sSubToCopyPath);
                }


                if (!Directory.Exists(sSubLastImportPath))
                {
                    Directory.CreateDirectory(sSubLastImportPath);
                }
                if (files.Count() > 0)
                {
                    foreach (var FileName in files)
                    {
                        StreamReader sr = new StreamReader(FileName);
                        //Read the first line of text
                        string line = sr.ReadLine();

                        // An empty file has no first line and stays in sFromPath.
                        if (line == null)
                        {
                            sr.Close();
                            continue;
                        }
                        else if (line.Split('|').Length - 1 != 9)
                        {
                            // The reader is closed before MoveDSFiles moves the file, because an
                            // open stream would block the move.
                            sr.Close();
                            MoveDSFiles(sFromPath, sSubLedgerDir, FileName, sSubToCopyPath, sSubLastImportPath);
                        }

                        else
                        {
                            // A first line with exactly nine pipes, that is ten fields, leaves the
                            // file in sFromPath.
                            sr.Close();
                            continue;
                        }

                    }


                    // Each returned entry is a '?'-separated string; this method uses field 0 as
                    // the file name without ".txt", characters 1 and 2 of field 3 as a count and
                    // field 4 as a version suffix.
                    alDataSourceNames = MscoaGetTheNamesOfTheFilesInTheFolderSubLedger(sSubToCopyPath, null, sFileYearEndDate);
                    string[] f = Directory.GetFiles(sSubToCopyPath);


                    string sDebtorsPath = sSubToCopyPath + "Debtors\\";
                    string sCreditorsPath = sSubToCopyPath + "Creditors\\";

                    if (!Directory.Exists(sDebtorsPath))
                    {
                        Directory.CreateDirectory(sDebtorsPath);
                    }
                    if (!Directory.Exists(sCreditorsPath))
                    {
                        Directory.CreateDirectory(sCreditorsPath);
                    }

                    // fDebtors and fCreditors hold the highest count seen so far. A file joins its
                    // list only when its count is strictly higher, so each list ends with its
                    // highest-count file.
                    int fDebtors = 0, fCreditors = 0;
                    ArrayList fallDebtors = new ArrayList();
                    ArrayList fallCreditors = new ArrayList();
                    ArrayList aFilesToCopy = new ArrayList();
                    for (int i = 0; i < alDataSourceNames.Count; i++)
                    {
                        // Field 0 plus ".txt" names the file inside sSubToCopyPath, which is why
                        // that folder path must end with a separator.
                        string sFileName = alDataSourceNames[i].ToString().Split('?')[0].Trim() + ".txt";

                        // Takes the two characters after the first one of the trimmed field, e.g.
                        // "v07" gives "07" and so 7 when parsed below. A field shorter than three
                        // characters throws here, and non-digits throw in Int32.Parse; either ends
                        // the whole method through the outer catch.
                        string sCount = alDataSourceNames[i].ToString().Split('?')[3].Trim().Substring(1, 2);

                        StreamReader sr = new StreamReader(sSubToCopyPath + sFileName);
                        //Read the first line of text
                        string line = sr.ReadLine();
                        // These three fields are the header marker shared by all three tests
                        // below. Files with 15 pipes and no marker collect into fallDebtors, and
                        // files with 12 pipes into fallCreditors.
                        if ((line.Split('|').Length - 1 == 15) && (line.Split('|')[0] + line.Split('|')[1] + line.Split('|')[2] != "FORMYEAR ENDMUNCDE"))
                        {
                            //Debtors
                            int fTemp = Int32.Parse(sCount);
                            // Example: counts 3, 5 and 4 in that order add 3 (max 3), add 5 (max
                            // 5) and skip 4. Since the start value is 0, a count of 0 is never
                            // collected. A skipped file is neither copied nor deleted below and
                            // stays in sSubToCopyPath.
                            if (fTemp > fDebtors)
                            {

                                fDebtors = fTemp;
                                fallDebtors.Add(alDataSourceNames[i]);
                            }
                        }
                        else if ((line.Split('|').Length - 1 == 12) && (line.Split('|')[0] + line.Split('|')[1] + line.Split('|')[2] != "FORMYEAR ENDMUNCDE"))
                        {
                            //Creditors
                            int fTemp = Int32.Parse(sCount);
                            if (fTemp > fCreditors)
                            {
                                fCreditors = fTemp;
                                fallCreditors.Add(alDataSourceNames[i]);
                            }
                        }
                        else
                        {
                            // Files that match neither test, header files with the marker
                            // included, go straight to the second pass.
                            aFilesToCopy.Add(alDataSourceNames[i]);
                        }
                        sr.Close();
                    }
                    if (fallDebtors.Count >= 1)
                    {
                        // The last entry has the highest count and is kept; the file of every
                        // earlier entry is deleted from sSubToCopyPath, so only one debtor file
                        // reaches the Debtors folder.
                        int fMyindex = fallDebtors.Count - 1;
                        aFilesToCopy.Add(fallDebtors[fMyindex]);


                        if (fallDebtors.Count > 1)
                        {
                            for (int i = 0; i < fallDebtors.Count - 1; i++)
                            {
                                string sFileName = fallDebtors[i].ToString().Split('?')[0].Trim() + ".txt";
                                File.Delete(sSubToCopyPath + sFileName);
                            }
                        }

                    }
                    if (fallCreditors.Count >= 1)
                    {
                        // Creditors follow the same rule: the last, highest-count file is kept and
                        // the files of the earlier entries are deleted.
                        int fMyindex = fallCreditors.Count - 1;
                        aFilesToCopy.Add(fallCreditors[fMyindex]);
                        if (fallCreditors.Count > 1)
                        {
                            for (int i = 0; i < fallCreditors.Count - 1; i++)
                            {
                                string sFileName = fallCreditors[i].ToString().Split('?')[0].Trim() + ".txt";
                                File.Delete(sSubToCopyPath + sFileName);
                            }
                        }

                    }

                    // The branches close the reader before deleting or moving the file, because the
                    // open stream would block that; a file that no branch moves is closed after them.
                    for (int i = 0; i < aFilesToCopy.Count; i++)
                    {
                        string sFileName = aFilesToCopy[i].ToString().Split('?')[0].Trim() + ".txt";
                        // Field 4 becomes the suffix of the final name, e.g. version "2" renames a
                        // debtor file to Debtors2.txt.
                        string sSubMVersion = aFilesToCopy[i].ToString().Split('?')[4].Trim();


                        StreamReader sr = new StreamReader(sSubToCopyPath + sFileName);

                        //Read the first line of text
                        string line = sr.ReadLine();



                        // The same pipe counts and marker test as the first pass decide where each
                        // kept file goes.
                        if (line.Split('|').Length - 1 == 15 && (line.Split('|')[0] + line.Split('|')[1] + line.Split('|')[2] != "FORMYEAR ENDMUNCDE"))
                        {
                            //Debtors





                            if (File.Exists(sDebtorsPath + sFileName))
                            {
                                // File.Copy refuses an existing destination, so the older copy
                                // under the same name is removed first. The copy comes from
                                // sSubToCopyPath or, failing that, from sSubLastImportPath, and
                                // the source is deleted once copied.
                                File.Delete(sDebtorsPath + sFileName);
                                if (File.Exists(sSubToCopyPath + sFileName))
                                {
                                    File.Copy(sSubToCopyPath + sFileName, sDebtorsPath + sFileName);
                                    WriteToLogFile("copied:" + sDebtorsPath + sFileName);
                                    sr.Close();
                                    File.Delete(sSubToCopyPath + sFileName);
                                    try
                                    {
                                        // Any earlier file with the versioned name is deleted so
                                        // that File.Move can take the name; a failure here is
                                        // logged and leaves the copy under its original name.
                                        File.Delete(sDebtorsPath + "Debtors" + sSubMVersion + ".txt");
                                        File.Move(sDebtorsPath + sFileName, sDebtorsPath + "Debtors" + sSubMVersion + ".txt");

                                    }
                                    catch (Exception exz)
                                    {
                                        WriteToLogFile(exz.ToString());
                                    }
                                    WriteToLogFile("copied:" + sDebtorsPath + sFileName);
                                }
                                else if (File.Exists(sSubLastImportPath + sFileName))
                                {
                                    File.Copy(sSubLastImportPath + sFileName, sDebtorsPath + sFileName);
                                    WriteToLogFile("copied:" + sDebtorsPath + sFileName);
                                    sr.Close();
                                    File.Delete(sSubLastImportPath + sFileName);
                                    try
                                    {
                                        File.Delete(sDebtorsPath + "Debtors" + sSubMVersion + ".txt");
                                        File.Move(sDebtorsPath + sFileName, sDebtorsPath + "Debtors" + sSubMVersion + ".txt");
                                    }
                                    catch (Exception exz)
                                    {
                                        WriteToLogFile(exz.ToString());
                                    }
                                    WriteToLogFile("copied:" + sDebtorsPath + sFileName);
                                }
                            }
                            else
                            {
                                // With no old copy in Debtors, the same copy, delete and rename
                                // steps run without the first delete.
                                if (File.Exists(sSubToCopyPath + sFileName))
                                {
                                    File.Copy(sSubToCopyPath + sFileName, sDebtorsPath + sFileName);
                                    WriteToLogFile("copied:" + sDebtorsPath + sFileName);
                                    sr.Close();
                                    File.Delete(sSubToCopyPath + sFileName);
                                    try
                                    {
                                        File.Delete(sDebtorsPath + "Debtors" + sSubMVersion + ".txt");
                                        File.Move(sDebtorsPath + sFileName, sDebtorsPath + "Debtors" + sSubMVersion + ".txt");
                                    }
                                    catch (Exception exz)
                                    {
                                        WriteToLogFile(exz.ToString());
                                    }
                                    WriteToLogFile("copied:" + sDebtorsPath + sFileName);
                                }
                                else if (File.Exists(sSubLastImportPath + sFileName))
                                {
                                    File.Copy(sSubLastImportPath + sFileName, sDebtorsPath + sFileName);
                                    WriteToLogFile("copied:" + sDebtorsPath + sFileName);
                                    sr.Close();
                                    File.Delete(sSubLastImportPath + sFileName);
                                    try
                                    {
                                        File.Delete(sDebtorsPath + "Debtors" + sSubMVersion + ".txt");
                                        File.Move(sDebtorsPath + sFileName, sDebtorsPath + "Debtors" + sSubMVersion + ".txt");
                                    }
                                    catch (Exception exz)
                                    {
                                        WriteToLogFile(exz.ToString());
                                    }
                                    WriteToLogFile("copied:" + sDebtorsPath + sFileName);
                                }
                            }


                        }
                        else if (line.Split('|').Length - 1 == 12 && (line.Split('|')[0] + line.Split('|')[1] + line.Split('|')[2] != "FORMYEAR ENDMUNCDE"))
                        {
                            //Creditors

                            if (File.Exists(sCreditorsPath + sFileName))
                            {
                                // Creditor files go through the same steps as debtor files, using
                                // the Creditors folder and a "Creditors" prefix for the new name.
                                File.Delete(sCreditorsPath + sFileName);
                                if (File.Exists(sSubToCopyPath + sFileName))
                                {
                                    File.Copy(sSubToCopyPath + sFileName, sCreditorsPath + sFileName);
                                    WriteToLogFile("copied:" + sCreditorsPath + sFileName);
                                    sr.Close();
                                    File.Delete(sSubToCopyPath + sFileName);
                                    try
                                    {
                                        File.Delete(sCreditorsPath + "Creditors" + sSubMVersion + ".txt");
                                        File.Move(sCreditorsPath + sFileName, sCreditorsPath + "Creditors" + sSubMVersion + ".txt");
                                    }
                                    catch (Exception exz)
                                    {
                                        WriteToLogFile(exz.ToString());
                                    }
                                    WriteToLogFile("copied:" + sCreditorsPath + sFileName);
                                }

                                else if (File.Exists(sSubLastImportPath + sFileName))
                                {
                                    File.Copy(sSubLastImportPath + sFileName, sCreditorsPath + sFileName);
                                    WriteToLogFile("copied:" + sCreditorsPath + sFileName);
                                    sr.Close();
                                    File.Delete(sSubLastImportPath + sFileName);
                                    try
                                    {
                                        File.Delete(sCreditorsPath + "Creditors" + sSubMVersion + ".txt");
                                        File.Move(sCreditorsPath + sFileName, sCreditorsPath + "Creditors" + sSubMVersion + ".txt");
                                    }
                                    catch (Exception exz)
                                    {
                                        WriteToLogFile(exz.ToString());
                                    }
                                    WriteToLogFile("copied:" + sCreditorsPath + sFileName);
                                }

                            }
                            else
                            {
                                if (File.Exists(sSubToCopyPath + sFileName))
                                {
                                    File.Copy(sSubToCopyPath + sFileName, sCreditorsPath + sFileName);
                                    WriteToLogFile("copied:" + sCreditorsPath + sFileName);
                                    sr.Close();
                                    File.Delete(sSubToCopyPath + sFileName);
                                    try
                                    {
                                        File.Delete(sCreditorsPath + "Creditors" + sSubMVersion + ".txt");
                                        File.Move(sCreditorsPath + sFileName, sCreditorsPath + "Creditors" + sSubMVersion + ".txt");
                                    }
                                    catch (Exception exz)
                                    {
                                        WriteToLogFile(exz.ToString());
                                    }
                                    WriteToLogFile("copied:" + sCreditorsPath + sFileName);
                                }

                                else if (File.Exists(sSubLastImportPath + sFileName))
                                {
                                    File.Copy(sSubLastImportPath + sFileName, sCreditorsPath + sFileName);
                                    WriteToLogFile("copied:" + sCreditorsPath + sFileName);
                                    sr.Close();
                                    File.Delete(sSubLastImportPath + sFileName);
                                    try
                                    {
                                        File.Delete(sCreditorsPath + "Creditors" + sSubMVersion + ".txt");
                                        File.Move(sCreditorsPath + sFileName, sCreditorsPath + "Creditors" + sSubMVersion + ".txt");
                                    }
                                    catch (Exception exz)
                                    {
                                        WriteToLogFile(exz.ToString());
                                    }
                                    WriteToLogFile("copied:" + sCreditorsPath + sFileName);
                                }


                            }

                        }
                        else if (line.Split('|')[0] + line.Split('|')[1] + line.Split('|')[2] == "FORMYEAR ENDMUNCDE")
                        {
                            try
                            {
                                sr.Close();
                                // Header files stay in sSubToCopyPath and are renamed to "Schedule
                                // A Datastring" plus the version, replacing any file that already
                                // has that name. Each step logs its own failure, and the loop goes
                                // on.
                                File.Delete(sSubToCopyPath + "Schedule A Datastring" + sSubMVersion + ".txt");
                            }
                            catch (Exception exz)
                            {
                                WriteToLogFile(exz.ToString());
                            }
                            try
                            {
                                File.Move(sSubToCopyPath + sFileName, sSubToCopyPath + "Schedule A Datastring" + sSubMVersion + ".txt");
                            }
                            catch (Exception exz)
                            {
                                WriteToLogFile(exz.ToString());
                            }



                        }
                        // Closes the reader for files no branch handled; closing a reader that a
                        // branch already closed has no further effect.
                        sr.Close();

                    }

                }

                // Directory.Delete without recursion works only on an empty folder; MoveDSFiles
                // deletes each staged file after copying it. A failure here is logged by the catch
                // below.
                Directory.Delete(sSubLedgerDir);
            }
            catch (Exception ex)
            {
                WriteToLogFile(ex.ToString());
            }
        }
        /// <summary>
        /// Moves one file out of the input folder in two steps: first into the Subledger staging
        /// folder, then by copy and delete into sToPath, replacing any same-named file there. If
        /// the staged file is missing, the same-named file in sSubLastImportPath is copied instead
        /// and then deleted. sToPath and sSubLastImportPath are joined by concatenation and need a
        /// trailing separator. Any failure is logged and swallowed.
        /// </summary>
        public static void MoveDSFiles(string sFromPath, string sSubLedgerDir, string FileName, string sToPath, string sSubLastImportPath)
        {
            try
            {
                // File.Move throws when a file of the same name is already staged, and the file
                // then stays in the input folder.
                File.Move(FileName, sSubLedgerDir + "\\" + Path.GetFileName(FileName));
                string sSubFile = sSubLedgerDir + "\\" + Path.GetFileName(FileName);
                if (File.Exists(sToPath + Path.GetFileName(FileName)))
                {
                    // The existing target is removed first because File.Copy with two arguments
                    // does not overwrite.
                    File.Delete(sToPath + Path.GetFileName(FileName));
                    if (File.Exists(sSubFile))
                    {
                        File.Copy(sSubFile, sToPath + Path.GetFileName(FileName));
                        WriteToLogFile("copied:" + sToPath + Path.GetFileName(FileName));
                        File.Delete(sSubFile);
                        WriteToLogFile("copied:" + sToPath + Path.GetFileName(FileName));
                    }
                    else if (File.Exists(sSubLastImportPath + Path.GetFileName(FileName)))
                    {
                        File.Copy(sSubLastImportPath + Path.GetFileName(FileName), sToPath + Path.GetFileName(FileName));
                        WriteToLogFile("copied:" + sToPath + Path.GetFileName(FileName));
                        File.Delete(sSubLastImportPath + Path.GetFileName(FileName));
                        WriteToLogFile("copied:" + sToPath + Path.GetFileName(FileName));
                    }

                }
                else
                {
                    if (File.Exists(sSubFile))
                    {
                        File.Copy(sSubFile, sToPath + Path.GetFileName(FileName));
                        WriteToLogFile("copied:" + sToPath + Path.GetFileName(FileName));
                        File.Delete(sSubFile);
                        WriteToLogFile("copied:" + sToPath + Path.GetFileName(FileName));
                    }
                    else if (File.Exists(sSubLastImportPath + Path.GetFileName(FileName)))
                    {
                        File.Copy(sSubLastImportPath + Path.GetFileName(FileName), sToPath + Path.GetFileName(FileName));
                        WriteToLogFile("copied:" + sToPath + Path.GetFileName(FileName));
                        File.Delete(sSubLastImportPath + Path.GetFileName(FileName));
                        WriteToLogFile("copied:" + sToPath + Path.GetFileName(FileName));
                    }

                }

            }
            catch (Exception ex)
            {
                WriteToLogFile(ex.ToString());
            }
        }
    }
}
