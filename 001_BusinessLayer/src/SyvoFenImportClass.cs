using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using DataLayer;

using RestSharp;
using Newtonsoft.Json;
using System.ComponentModel;
using System.Threading;
using SyvoFen;
using Oracle.ManagedDataAccess.Client;

namespace BusinessLayer
{
    public partial class SyvoFenImportClass
    {
        /// <summary>
        /// Runs the whole synchronization and returns "true", "false" or "No Files". Any exception
        /// that reaches the outer catch is logged and turned into "false", so callers never see it.
        /// The worker, when given, gets progress 30, 45, 60 and 80 in that order.
        /// </summary>
        public static string SyvoFenImport(string fileSavePath, string CWFilePath,string sCurrentPeriod= "",bool bIntegrateCurrentPeriodOnly=false,string sTypeOfCall="",BackgroundWorker worker=null)
        {
            NotifyIcon trayIcon = null;
            try
            {
                trayIcon = DisplayNotifications("SyvoFen Synchronization Started", "Synchronizing data between Databases");

                DateTime t1 = new DateTime();
                WriteToLogFile(fileSavePath +"|"+ CWFilePath);
                CWApplication theApp = new CWApplication();
                CWClient theClient = CreateoClient(CWFilePath, sTypeOfCall);
                if (theClient.TemplateToolbarButtons.Get("ACC") == null)
                {
                    CWTemplateToolbarButton autoAssign = theClient.TemplateToolbarButtons.Add("ACC");
                    // The script writes one line per account to script\ImportedACC.txt: the
                    // account id, a comma, then five balances or descriptions joined by '?'. That
                    // file is passed later to MscoaCreateBigImportFile as sACCtxtPath.
                    autoAssign.Script = @"//debugger
var oCWP = Application;
fso = new ActiveXObject(""Scripting.FileSystemObject"");
var  sExportPath = Client.FilePath + ""\\script\\"" + ""ImportedACC.txt""
f = fso.OpenTextFile(sExportPath, 2, true)
//oDoc = document;

var oClient = Client;



var Accounts = oClient.Accounts//.Get(sAccountNo)
if (Accounts)
{
    try {
        eAccounts = new Enumerator(Accounts); //Enumerate the accounts
    }
    catch(e) {

    }
}

while (!eAccounts.atEnd()) {
    var account = eAccounts.item();
    dPYFinalBalance = account.Balances.ReportBalance(ytPrior1, btYearly);
    dPYMonth12 = account.Balances.ReportBalance(ytPrior1, btMonthly, ptPeriod12, false, true, true, true);
    exDesc = account.ExDescription;
    dCYFinal = account.Balances.ReportBalance(ytCurrent, btMonthly, ptPeriod12, true, true, true, true);
    dCYMount12 = account.Balances.ReportBalance(ytCurrent, btMonthly, ptPeriod12, false, true, true, true);
    f.WriteLine(account.id+"",""+dPYFinalBalance+""?""+dPYMonth12+""?""+exDesc+""?""+dCYFinal+""?""+dCYMount12);
    eAccounts.moveNext();
}
f.close();
f=null;
fso=null;
oCWP=null;
oClient=null;
Accounts=null;";
                    autoAssign.Execute(CWScriptExecuteFlag.sefAll);
                }
                else
                {
                    // An existing "ACC" button is run as it is and its script is not replaced.
                    // Edits to the script text above only reach clients that have no "ACC" button
                    // yet.
                    theClient.TemplateToolbarButtons.Get("ACC").Execute(CWScriptExecuteFlag.sefAll);

                }

                // Fixed pause after the script is started and before the client is read again.
                System.Threading.Thread.Sleep(3000);
                SetCVDBValue(theClient, "", "", "IMPORTSTATUS", "Step 1 of 13", CWFilePath);

                string sClientExlRates = theClient.FileName;
                string sImportLocation = theClient.FilePath + @"\script\Datastrings\";
                string sACCtxtPath = theClient.FilePath + @"\script\ImportedACC.txt";

                string sTempDirectory = sImportLocation + @"\Temp\";
                string sLastImportLocation = sImportLocation + @"LastImported\";
                string sImportTobeImportedLocation = sImportLocation + @"To Be Imported\";

                // Same folders as the call after the import, so To Be Imported is emptied into
                // LastImported before this run fills it again.
                CopyFilesAfterImport(sImportTobeImportedLocation, sLastImportLocation);
                SetCVDBValue(theClient, "", "", "IMPORTSTATUS", "Step 2 of 13", CWFilePath);
                System.Threading.Thread.Sleep(5000);

                ArrayList aNames = new ArrayList();
                ArrayList aNewDataStrings = new ArrayList();
                ArrayList aSubLedgerDatastrings = new ArrayList();
                Dictionary<string, MonthlyMovements> MonthlyMovementsDict = new Dictionary<string, MonthlyMovements>();

                bool bThereAreSubLedg = false;
                string sCurrentYearShort = theClient.ClientProfile.YearEndDate.Year.ToString();
                if (worker != null)
                {
                    worker.ReportProgress(30);
                }

                WriteToLogFile("separate the normal datastrings from the subledger datatrings");
                string sSubLedgerToBeImportedLocation = sImportLocation + @"To Be Imported Subledger\",
                    sSubLedgerLastImportLocation = sImportLocation + @"LastImported Subledger\";

                //separate the normal datastrings from the subLedger datastrings
                SetCVDBValue(theClient, "", "", "IMPORTSTATUS", "Step 3 of 13", CWFilePath);
                SeparateDataStringFiles(fileSavePath, sSubLedgerToBeImportedLocation, sSubLedgerLastImportLocation, sCurrentYearShort, sTempDirectory);
                WriteToLogFile("writing SubLedger DS contents to a Dictionary");
                SetCVDBValue(theClient, "", "", "IMPORTSTATUS", "Step 4 of 13", CWFilePath);
                System.Threading.Thread.Sleep(5000);
                MonthlyMovementsDict = ReadFromSubLedgerCY(sSubLedgerToBeImportedLocation, sImportLocation, sCurrentYearShort);
                // A null or empty dictionary means no subledger data. bThereAreSubLedg later
                // decides whether an empty normal list returns "No Files" or "true".
                if (MonthlyMovementsDict != null && MonthlyMovementsDict.Count() != 0)
                {
                    bThereAreSubLedg = true;
                    t1.CompareTo(new DateTime());
                    SetCVDBValue(theClient, "", "", "SubledgerImports", "1", CWFilePath);
                    SetCVDBValue(theClient, "", "", "SubledgerImports", "1", CWFilePath);
                    SetCVDBValue(theClient, "", "", "SubledgerImports", "1", CWFilePath);
                }
                WriteToLogFile("writing SubLedger dictionary contents to BigImport file in SubLedger LastImported directory");
                mSCOACreateSubBigImportFile(MonthlyMovementsDict, sImportLocation);
                SetCVDBValue(null, "", "", "IMPORTSTATUS", "Step 5 of 13", CWFilePath);

                System.Threading.Thread.Sleep(5000);

                SetCVDBValue(null, "", "", "IMPORTSTATUS", "Step 6 of 13", CWFilePath);
                
                WriteToLogFile("Logic 1");
                // Passing null starts a new list with entries "name?extension?year?format", built
                // from the first line of each file in fileSavePath.
                aNames = MscoaGetTheNamesOfTheFilesInTheFolder2(fileSavePath, null);
                // This runs before LastImported is scanned in the next step, so anything it
                // removes there is not picked up.
                DeleteFileswithsameName(aNames, sLastImportLocation);

                //if import current year only is ticked only work with files in the to be imported folder
                //if import current year only is not ticked also work with the files in the last imported folder
                WriteToLogFile("Logic 2");
                if (!bIntegrateCurrentPeriodOnly)
                {
                    // This appends to the same list. A LastImported file whose format and year are
                    // already listed is not added, and the scan deletes it from LastImported.
                    aNames = MscoaGetTheNamesOfTheFilesInTheFolder2(sLastImportLocation, aNames);
                }
                SetCVDBValue(null, "", "", "IMPORTSTATUS", "Step 7 of 13", CWFilePath);

                WriteToLogFile("Logic 3");
                // Returns a new list, not the one passed in. It also sets PVariables.BRaud and
                // PVariables.BTabbOrgb, which pick the vtb below. The shown code only ever sets
                // them to true.
                aNames = MscoaDetermineIfAnyOfTheseFilesNeedToBeExcludedFromTheImport2(aNames, sCurrentYearShort);
                SetCVDBValue(null, "", "", "IMPORTSTATUS", "Step 8 of 13", CWFilePath);

                // Disposed before the early returns so that the "No Files" and "true" exits also
                // release the icon.
                dispose(trayIcon);

                if (aNames.Count == 0 && bThereAreSubLedg == false)
                {
                    WriteToLogFile("No Files to import");
                    return "No Files";
                }
                if (aNames.Count == 0)
                {
                    if (bThereAreSubLedg == true)
                    {
                        WriteToLogFile("No Normal subledger Files to import, subledger has completed.");
                        return "true";
                    }
                }

                if (worker != null)
                {
                    worker.ReportProgress(45);
                }

                //copy the files into the ToBeImportedFolder
                SetCVDBValue(null, "", "", "IMPORTSTATUS", "Step 9 of 13", CWFilePath);
                // After the exclusion step each entry has five '?' parts: name, extension, year,
                // format and a CY/PY tag. Index 4 is that tag, whatever sDir suggests. An entry
                // with fewer parts throws here and the run returns "false".
                for (int i = 0; i < aNames.Count; i++)
                {
                    string sTextFileDSNumber = aNames[i].ToString().Split('?')[0].Trim();
                    string sTextFileExtension = aNames[i].ToString().Split('?')[1].Trim();
                    string sTextFileTbYear = aNames[i].ToString().Split('?')[2].Trim();
                    string sTextFileFormat = aNames[i].ToString().Split('?')[3].Trim();
                    string sDir = aNames[i].ToString().Split('?')[4].Trim();
                    string sTextFileFormat1 = MscoaDetermineWhichFileFormat2(sTextFileFormat);
                    // The field order changes here to name?format?year?tag?extension, with the
                    // format normalized a second time.
                    aNewDataStrings.Add(sTextFileDSNumber + "?" + sTextFileFormat1 + "?" + sTextFileTbYear + "?" + sDir + "?" + sTextFileExtension);

                    string sTextFileNameWOExtension = sTextFileDSNumber;
                    string sCompleteDataStringsDirectory = fileSavePath;
                    string sToBeImportedLocation = sImportLocation + @"To Be Imported\";
                    // Source priority is fileSavePath first, then LastImported. A copy already in
                    // To Be Imported is deleted first because File.Copy without overwrite throws
                    // when the target exists. If neither source has the file, the deleted copy is
                    // not replaced. Each copy followed by a delete acts as a move.
                    try
                    {
                        if (File.Exists(sToBeImportedLocation + "\\" + sTextFileNameWOExtension + sTextFileExtension))
                        {
                            File.Delete(sToBeImportedLocation + "\\" + sTextFileNameWOExtension + sTextFileExtension);
                            if (File.Exists(sCompleteDataStringsDirectory + "\\" + sTextFileNameWOExtension + sTextFileExtension))
                            {
                                File.Copy(sCompleteDataStringsDirectory + "\\" + sTextFileNameWOExtension + sTextFileExtension, sToBeImportedLocation + "\\" + sTextFileNameWOExtension + sTextFileExtension);
                                WriteToLogFile("copied:" + sToBeImportedLocation + "\\" + sTextFileNameWOExtension);
                                File.Delete(sCompleteDataStringsDirectory + "\\" + sTextFileNameWOExtension + sTextFileExtension);
                                WriteToLogFile("copied:" + sToBeImportedLocation + "\\" + sTextFileNameWOExtension);
                            }
                            else if (File.Exists(sLastImportLocation + "\\" + sTextFileNameWOExtension + sTextFileExtension))
                            {
                                File.Copy(sLastImportLocation + "\\" + sTextFileNameWOExtension + sTextFileExtension, sToBeImportedLocation + "\\" + sTextFileNameWOExtension + sTextFileExtension);
                                WriteToLogFile("copied:" + sToBeImportedLocation + "\\" + sTextFileNameWOExtension);
                                File.Delete(sLastImportLocation + "\\" + sTextFileNameWOExtension + sTextFileExtension);
                                WriteToLogFile("copied:" + sToBeImportedLocation + "\\" + sTextFileNameWOExtension);
                            }
                        }
                        else if (File.Exists(sCompleteDataStringsDirectory + "\\" + sTextFileNameWOExtension + sTextFileExtension))
                        {
                            File.Copy(sCompleteDataStringsDirectory + "\\" + sTextFileNameWOExtension + sTextFileExtension, sToBeImportedLocation + "\\" + sTextFileNameWOExtension + sTextFileExtension);
                            WriteToLogFile("copied:" + sToBeImportedLocation + "\\" + sTextFileNameWOExtension);
                            File.Delete(sCompleteDataStringsDirectory + "\\" + sTextFileNameWOExtension + sTextFileExtension);
                            WriteToLogFile("copied:" + sToBeImportedLocation + "\\" + sTextFileNameWOExtension);
                        }
                        else if (File.Exists(sLastImportLocation + "\\" + sTextFileNameWOExtension + sTextFileExtension))
                        {
                            File.Copy(sLastImportLocation + "\\" + sTextFileNameWOExtension + sTextFileExtension, sToBeImportedLocation + "\\" + sTextFileNameWOExtension + sTextFileExtension);
                            WriteToLogFile("copied:" + sToBeImportedLocation + "\\" + sTextFileNameWOExtension);
                            File.Delete(sLastImportLocation + "\\" + sTextFileNameWOExtension + sTextFileExtension);
                            WriteToLogFile("copied:" + sToBeImportedLocation + "\\" + sTextFileNameWOExtension);
                        }
                    }

                    catch (Exception ex)
                    {

                        WriteToLogFile(ex.ToString());
                        // A failed move is rethrown to the outer catch, so the run returns "false"
                        // and files moved so far stay where they are.
                        throw;
                    }
                }

                // Every file left in fileSavePath is removed, including ones the exclusion step
                // dropped. A failure here is only logged, and the import continues.
                try
                {
                    //Delete files in the fileSavePath
                    DirectoryInfo downloadedMessageInfo = new System.IO.DirectoryInfo(fileSavePath);
                    foreach (FileInfo file in downloadedMessageInfo.GetFiles())
                    {
                        file.Delete();
                    }
                }
                catch (Exception ex)
                {

                    WriteToLogFile(ex.ToString());
                }
                if (aNewDataStrings.Count == 0)
                {
                    t1.CompareTo(new DateTime());

                    WriteToLogFile("No Files to import");
                    return "No Files";
                }

                t1.CompareTo(new DateTime());

                WriteToLogFile("Create import file");
                SetCVDBValue(null, "", "", "IMPORTSTATUS", "Step 10 of 13", CWFilePath);
                System.Threading.Thread.Sleep(5000);
                string sBigImportFile = MscoaCreateBigImportFile(sImportLocation, aNewDataStrings, sCurrentYearShort, CWFilePath, theClient,sACCtxtPath);

                // The import runs on a second client from CreateoClient, not on the one used to
                // build the import file.
                theClient = null;
                SetCVDBValue(null, "", "", "IMPORTSTATUS", "Step 11 of 13", CWFilePath);
                System.Threading.Thread.Sleep(5000);
                CWClient activeClient = CreateoClient(CWFilePath, sTypeOfCall);
                if (worker != null)
                {
                    worker.ReportProgress(60);
                }
                try
                {
                    WriteToLogFile("Import start");
                    string sVTBPath;

                    WriteToLogFile("Determining which vtb to use");
                    // The vtb choice depends on flags set by
                    // MscoaDetermineIfAnyOfTheseFilesNeedToBeExcludedFromTheImport2. With neither
                    // flag set, the default vtb is used whatever bIntegrateCurrentPeriodOnly is.
                    // With either flag set and bIntegrateCurrentPeriodOnly true, the last branch
                    // builds a modified vtb.
                    if (!PVariables.BTabbOrgb && !PVariables.BRaud)
                    {
                        //use the default vtb without ORGB and TABB
                        sVTBPath = sImportLocation + @"Import Components\BigImportVTBCYNoBudgetForecastandPY.vtb";
                        WriteToLogFile("Using the vtb:"+ sVTBPath);
                    }
                    else if (!bIntegrateCurrentPeriodOnly && PVariables.BTabbOrgb && !PVariables.BRaud)
                    {
                        sVTBPath = sImportLocation + @"Import Components\BigImportVTBCYBudgetForcastNoPY.vtb";
                        WriteToLogFile("Using the original vtb:" + sVTBPath);
                    }
                    else if (!bIntegrateCurrentPeriodOnly && PVariables.BRaud && !PVariables.BTabbOrgb)
                    {
                        sVTBPath = sImportLocation + @"Import Components\BigImportVTBCYPY12NoBudgetForecast.vtb";
                        WriteToLogFile("Using the original vtb:" + sVTBPath);
                    }
                    else if(!bIntegrateCurrentPeriodOnly && PVariables.BRaud && PVariables.BTabbOrgb)
                    {
                        sVTBPath = sImportLocation + @"Import Components\BigImportVTBCY.vtb";
                        WriteToLogFile("Using the original vtb:" + sVTBPath);
                    }
                    else
                    {
                        string sVTBPathTemplate = sImportLocation + @"Import Components\SingleImportVTBCY.vtb";
                        sVTBPath = sImportLocation + @"Import Components\ModifiedImportVTBCY.vtb";
                        // sCurrentPeriod must then hold an integer. Its default of "" makes
                        // int.Parse throw, which ends the run with "false". The parsed value goes
                        // unchanged to MSCOADynamicallyChangeVTB as iPeriod.
                        int iCurrentPeriodPlusOne = int.Parse(sCurrentPeriod);
                        MSCOADynamicallyChangeVTB(sVTBPathTemplate, iCurrentPeriodPlusOne, sVTBPath);
                        WriteToLogFile("Using the modified vtb" + sVTBPath);

                    }

                    SetCVDBValue(activeClient, "", "", "IMPORTSTATUS", "Step 12 of 13", CWFilePath);

                    CWImport theImport = activeClient.get_Import(CWImportPackage.ipASCII);
                    // When get_Import returns null, nothing is imported, yet "Import end" is
                    // logged, the files are still moved and "true" is returned.
                    if (theImport != null)
                    {
                        theImport.ASCIIDataFile = sBigImportFile;
                        theImport.ASCIILayoutFile = sVTBPath;
                        theImport.ImportComponents = CWImportComponents.icTrialBalance;
                        theImport.RunImport();
                    }
                    theApp.UpdateUI();
                    WriteToLogFile("Import end");

                    activeClient = null;
                    theApp = null;

                    if (worker != null)
                    {
                        worker.ReportProgress(80);
                    }
                }
                catch (Exception ex)
                {

                    WriteToLogFile(ex.ToString());
                    throw;
                }

                //after import, move all the files from the To Be Imported to the LastImported
                CopyFilesAfterImport(sImportTobeImportedLocation, sLastImportLocation);
                SetCVDBValue(null, "", "", "IMPORTSTATUS", "Step 13 of 13", CWFilePath);
                return "true";
            }
            catch (Exception ex)
            {
                WriteToLogFile(ex.ToString());
                if (trayIcon != null)
                {
                    dispose(trayIcon);
                }
                return "false";
            }
        }//end of SyvoFenImport

        /// <summary>
        /// Sets the client layout to MSCOASPINNER. Failures are only logged.
        /// </summary>
        public static void spinnerLayout(string cwPath)
        {
            try
            {
                CWApplication theApp = new CWApplication();

                CWClient theClient = CreateoClient(cwPath, "x");
                theClient.ClientOptions.Layout = "MSCOASPINNER";

                theClient.ClientOptions.Layout = "MSCOASPINNER";

                theApp.UpdateUI();

                theApp.UpdateUI();
            }
            catch (Exception ex)
            {
                WriteToLogFile(ex.ToString());
            }
        }

        /// <summary>
        /// Returns the first line of txtPath. A missing file gives "", and an empty or unreadable
        /// file is logged and also gives "".
        /// </summary>
        public static string GetDSPath(string txtPath)
        {
            try
            {
                string sPath = "";
                if (File.Exists(txtPath))
                    sPath = File.ReadAllLines(txtPath)[0].ToString();
                return sPath;
            }
            catch (Exception ex)
            {
                WriteToLogFile(ex.ToString());
                WriteToLogFile("failed to read the configuration file");
                return "";
            }

        }

        /// <summary>
        /// Adds an entry for each file whose normalized format and year are not yet in the list. It
        /// mutates and returns myArray itself when one is given. The first line is split on '|':
        /// field 1 is the year and field 2 the format. For example, "X|2024|TM03" gives year "2024"
        /// and format "TABB".
        /// </summary>
        public static ArrayList MscoaGetTheNamesOfTheFilesInTheFolder2(string fileSavePath, ArrayList myArray)
        {
            string[] saNamesFound = new string[] { };

            ArrayList aNames = new ArrayList();
            try
            {
                if (myArray != null)
                {
                    aNames = myArray;
                }

                bool bExists = false;
                ArrayList sToDelete = new ArrayList();
                string[] sDataStringFiles = Directory.GetFiles(fileSavePath);
                if (sDataStringFiles.Count() > 0)
                {

                    string TextFileNameWOExtension;
                    string TextFileExtension;
                    string TextFileTbYear;
                    string sFirstLine;
                    string CurrentTextFileFormat;
                    foreach (string f in sDataStringFiles)
                    {
                        TextFileNameWOExtension = Path.GetFileNameWithoutExtension(f);
                        TextFileExtension = Path.GetExtension(f);
                        try
                        {
                            // An empty or unreadable file makes First or ReadLines throw. It is
                            // logged and skipped.
                            sFirstLine = File.ReadLines(f).First();
                        }
                        catch (Exception ex)
                        {

                            WriteToLogFile(ex.ToString());
                            continue;
                        }

                        // A first line with fewer than three '|' fields throws into the outer
                        // catch. Files not yet scanned are then skipped, and the list built so far
                        // is returned.
                        TextFileTbYear = sFirstLine.Split('|')[1].Trim();

                        CurrentTextFileFormat = sFirstLine.Split('|')[2].Trim();

                        bExists = false;

                        CurrentTextFileFormat = MscoaDetermineWhichFileFormat2(CurrentTextFileFormat);

                        if (aNames != null)
                        {
                            int iCurrentDataStringsCount = 0;
                            // On an empty list this loop does not run, and the check below adds
                            // the entry. Otherwise the entry is added on the last pass only if
                            // nothing matched. Either way a file is added once.
                            for (int i = 0; i < aNames.Count; i++)
                            {
                                string sTextFileFormat = aNames[i].ToString().Split('?')[3].Trim();
                                string sTextFileTbYear = aNames[i].ToString().Split('?')[2].Trim();
                                if (sTextFileFormat == CurrentTextFileFormat && sTextFileTbYear == TextFileTbYear)
                                {
                                    bExists = true;
                                    if (TextFileNameWOExtension != "BigImportFileCY" && CurrentTextFileFormat != "false")
                                    {
                                        sToDelete.Add(TextFileNameWOExtension);
                                    }
                                }

                                if (bExists == false && i == aNames.Count - 1 && TextFileNameWOExtension != "BigImportFileCY" && CurrentTextFileFormat != "false")
                                {
                                    aNames.Add(TextFileNameWOExtension + "?" + TextFileExtension + "?" + TextFileTbYear + "?" + CurrentTextFileFormat);
                                    saNamesFound.Append(TextFileNameWOExtension + "?" + TextFileExtension + "?" + TextFileTbYear + "?" + CurrentTextFileFormat);
                                    bExists = true;
                                    break;
                                }
                            }
                            // BigImportFileCY is never listed and is always deleted from the
                            // scanned folder.
                            if (TextFileNameWOExtension == "BigImportFileCY" && CurrentTextFileFormat != "false")
                            {
                                sToDelete.Add(TextFileNameWOExtension);
                            }
                            if (bExists == false && TextFileNameWOExtension != "BigImportFileCY" && CurrentTextFileFormat != "false")
                            {
                                aNames.Add(TextFileNameWOExtension + "?" + TextFileExtension + "?" + TextFileTbYear + "?" + CurrentTextFileFormat);
                                saNamesFound.Append(TextFileNameWOExtension + "?" + TextFileExtension + "?" + TextFileTbYear + "?" + CurrentTextFileFormat);
                                iCurrentDataStringsCount++;
                            }
                            foreach (string sTempDSN in sToDelete)
                            {
                                // Deletion assumes a ".txt" extension whatever the real one is.
                                // sToDelete grows across files and is replayed after each one.
                                // File.Delete does not throw for a file that is already gone.
                                File.Delete(fileSavePath + @"\" + sTempDSN + ".txt");
                            }
                        }
                    }
                }
                WriteToLogFile("Passed:" + aNames.ToString());
                return aNames;
            }
            catch (Exception ex)
            {
                WriteToLogFile(ex.ToString());
                WriteToLogFile("Failed:" + aNames.ToString());
                return aNames;
            }
        }

        /// <summary>
        /// sFileYearEndDate is the client year-end year, Y. Files of year Y and Y+1 go through the
        /// first branch, and of year Y-1 only RAUD is kept. Other years, non-text extensions and
        /// entries named "BigImportFileCY.txt" are dropped. A non-numeric year makes int.Parse
        /// throw, and an empty list is returned.
        /// </summary>
        public static ArrayList MscoaDetermineIfAnyOfTheseFilesNeedToBeExcludedFromTheImport2(ArrayList aNewDataStrings, string sFileYearEndDate)
        {
            try
            {
                ArrayList aDataStringsFound = new ArrayList();
                bool bBudgetORGBExists = false;
                bool bForcastORGBExists = false;
                bool bCYPSAUD = false;
                bool bPYPSAUD = false;
                bool bCYRAUD = false;
                bool bPYRAUD = false;

                string sCurrentFirstACCOUNTBALANCES4FFF = "";
                string sPrevFirstACCOUNTBALANCES4FFF = "";
                string sBudgetForecastOrgbCY = "";
                string sBudgetOrgbCY = "";
                string sPrevRAUD = "";
                for (int i = 0; i < aNewDataStrings.Count; i++)
                {
                    string sTextFileDSNumber = aNewDataStrings[i].ToString().Split('?')[0].Trim();
                    string sTextFileExtension = aNewDataStrings[i].ToString().Split('?')[1].Trim();

                    if (sTextFileDSNumber != "BigImportFileCY.txt")
                    {
                        if (sTextFileExtension == "Text Document" || sTextFileExtension == "Text Source File" || sTextFileExtension == ".txt" || sTextFileExtension == ".TXT")
                        {
                            string sTextFileFormat = aNewDataStrings[i].ToString().Split('?')[3].Trim();
                            // Any format still containing PM, TM or AM is folded into ORGB, TABB
                            // or ADJB. AM is checked last, so it wins.
                            bool bContainsPM = sTextFileFormat.Contains("PM");
                            bool bContainsTM = sTextFileFormat.Contains("TM");
                            bool bContainsAM = sTextFileFormat.Contains("AM");
                            int iTextFileTbYear = int.Parse(aNewDataStrings[i].ToString().Split('?')[2].Trim());
                            int iFileYearEndDate = int.Parse(sFileYearEndDate);
                            if (iTextFileTbYear == iFileYearEndDate + 1 || iTextFileTbYear == iFileYearEndDate)
                            {
                                if (bContainsPM)
                                {
                                    sTextFileFormat = "ORGB";
                                }
                                if (bContainsTM)
                                {
                                    sTextFileFormat = "TABB";
                                }
                                if (bContainsAM)
                                {
                                    sTextFileFormat = "ADJB";
                                }
                                // Of these audit formats only AUDA or PAUD of year Y is
                                // remembered. Both are tagged "?CY", and the others are dropped.
                                if (sTextFileFormat == "PRTA" || sTextFileFormat == "PROR" || sTextFileFormat == "PRAD" || sTextFileFormat == "PAUD" || sTextFileFormat == "AUDA" || sTextFileFormat=="RAUD")
                                {
                                    if (sTextFileFormat == "AUDA" && iTextFileTbYear == iFileYearEndDate)
                                    {
                                        bCYPSAUD = true;
                                        sCurrentFirstACCOUNTBALANCES4FFF = aNewDataStrings[i].ToString() + "?CY";

                                    }
                                    if (sTextFileFormat == "PAUD" && iTextFileTbYear == iFileYearEndDate)
                                    {
                                        bPYPSAUD = true;
                                        sPrevFirstACCOUNTBALANCES4FFF = aNewDataStrings[i].ToString() + "?CY";
                                    }
                                }
                                else if (sTextFileFormat == "TABB" && iTextFileTbYear == iFileYearEndDate)
                                {
                                    string sdatastring = aNewDataStrings[i].ToString() + "?PY";
                                }
                                else if (sTextFileFormat == "TABB" && iTextFileTbYear == iFileYearEndDate + 1)
                                {
                                    bBudgetORGBExists = true;
                                    sBudgetForecastOrgbCY = aNewDataStrings[i].ToString() + "?CY";
                                }
                                else if (sTextFileFormat == "ORGB" && iTextFileTbYear == iFileYearEndDate)
                                {
                                    string sdatastring = aNewDataStrings[i].ToString() + "?PY";
                                }
                                else if (sTextFileFormat == "ORGB" && iTextFileTbYear == iFileYearEndDate + 1)
                                {
                                    bForcastORGBExists = true;
                                    sBudgetOrgbCY = aNewDataStrings[i].ToString() + "?CY";
                                }
                                else
                                {
                                    string sAppendString = "";
                                    if(iTextFileTbYear==iFileYearEndDate)
                                    {
                                        sAppendString= aNewDataStrings[i].ToString() + "?CY";
                                        aDataStringsFound.Add(sAppendString);
                                    }
                                }
                            }
                            else if (iTextFileTbYear == iFileYearEndDate - 1)
                            {
                                if(sTextFileFormat == "RAUD" && iTextFileTbYear == iFileYearEndDate - 1)
                                {
                                    PVariables.BRaud = true;
                                    bPYRAUD = true;
                                    sPrevRAUD = aNewDataStrings[i].ToString() + "?PY";
                                }
                                if(sTextFileFormat == "RAUD" && iTextFileTbYear == iFileYearEndDate)
                                {
                                    PVariables.BRaud = true;
                                    bCYRAUD = true;
                                    string sDatastring= aNewDataStrings[i].ToString() + "?CY";
                                }
                                if(sTextFileFormat=="RAUD")
                                {
                                    if(bCYRAUD)
                                    {
                                        if(bPYRAUD)
                                        {
                                            if(sPrevRAUD!="")
                                            {
                                                PVariables.BRaud = true;
                                                aDataStringsFound.Add(sPrevRAUD);
                                            }
                                        }
                                    }
                                }
                                if(sTextFileFormat=="RAUD" && !bCYRAUD)
                                {
                                    if (bPYRAUD)
                                    {
                                        if (sPrevRAUD != "")
                                        {
                                            PVariables.BRaud = true;
                                            aDataStringsFound.Add(sPrevRAUD);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // An ORGB of year Y+1 is kept when present. The TABB of year Y+1 is kept only when
                // no ORGB exists. Either one sets PVariables.BTabbOrgb.
                if (bBudgetORGBExists)
                {
                    if(bForcastORGBExists)
                    {
                        if(sBudgetOrgbCY!="")
                        {
                            PVariables.BTabbOrgb = true;
                            aDataStringsFound.Add(sBudgetOrgbCY);
                        }
                    }
                }
                if (!bBudgetORGBExists)
                {
                    if (bForcastORGBExists)
                    {
                        if (sBudgetOrgbCY != "")
                        {
                            PVariables.BTabbOrgb = true;
                            aDataStringsFound.Add(sBudgetOrgbCY);
                        }
                    }
                }
                
                if (bBudgetORGBExists && !bForcastORGBExists)
                {
                    if(sBudgetForecastOrgbCY!="")
                    {
                        PVariables.BTabbOrgb = true;
                        aDataStringsFound.Add(sBudgetForecastOrgbCY);
                    }
                }
                // The three blocks below keep AUDA when it exists and PAUD only when there is no
                // AUDA. At most one audit entry is added, after the ORGB or TABB entry.
                if(bCYPSAUD && !bPYPSAUD)
                {
                    if(sCurrentFirstACCOUNTBALANCES4FFF!="")
                    {
                        aDataStringsFound.Add(sCurrentFirstACCOUNTBALANCES4FFF);
                    }
                }
                if(!bCYPSAUD)
                {
                    if (bPYPSAUD)
                    {
                        if (sPrevFirstACCOUNTBALANCES4FFF != "")
                        {
                            aDataStringsFound.Add(sPrevFirstACCOUNTBALANCES4FFF);
                        }
                    }
                }
                if(bCYPSAUD)
                {
                    if(bPYPSAUD)
                    {
                        if (sCurrentFirstACCOUNTBALANCES4FFF != "")
                        {
                            aDataStringsFound.Add(sCurrentFirstACCOUNTBALANCES4FFF);
                        }
                    }
                }
               
                WriteToLogFile("Passed:" + aDataStringsFound.ToString());
                return aDataStringsFound;
            }
            catch (Exception ex)
            {
                WriteToLogFile(ex.ToString());
                WriteToLogFile("Failed");
                return new ArrayList();
            }
        }

        /// <summary>
        /// Maps ITY1, ITY2 and TM01–TM12 to TABB, IBY1, IBY2 and PM01–PM12 to ORGB, and AM01–AM12
        /// to ADJB. Any other value, including lower case, comes back unchanged.
        /// </summary>
        public static string MscoaDetermineWhichFileFormat2(string sTextFileFormat)
        {
            try
            {
                string sFormat = "unknown";
                if (sTextFileFormat == "ITY1" || sTextFileFormat == "ITY2" || sTextFileFormat == "TABB" || sTextFileFormat == "TM01" || sTextFileFormat == "TM02" || sTextFileFormat == "TM03" || sTextFileFormat == "TM04" || sTextFileFormat == "TM05" || sTextFileFormat == "TM06" || sTextFileFormat == "TM07" || sTextFileFormat == "TM08" || sTextFileFormat == "TM09" || sTextFileFormat == "TM10" || sTextFileFormat == "TM11" || sTextFileFormat == "TM12")
                {
                    sFormat = "TABB";
                }
                else if (sTextFileFormat == "IBY1" || sTextFileFormat == "IBY2" || sTextFileFormat == "ORGB" || sTextFileFormat == "PM01" || sTextFileFormat == "PM02" || sTextFileFormat == "PM03" || sTextFileFormat == "PM04" || sTextFileFormat == "PM05" || sTextFileFormat == "PM06" || sTextFileFormat == "PM07" || sTextFileFormat == "PM08" || sTextFileFormat == "PM09" || sTextFileFormat == "PM10" || sTextFileFormat == "PM11" || sTextFileFormat == "PM12")
                {
                    sFormat = "ORGB";
                }
                else if (sTextFileFormat == "ADJB" || sTextFileFormat == "AM01" || sTextFileFormat == "AM02" || sTextFileFormat == "AM03" || sTextFileFormat == "AM04" || sTextFileFormat == "AM05" || sTextFileFormat == "AM06" || sTextFileFormat == "AM07" || sTextFileFormat == "AM08" || sTextFileFormat == "AM09" || sTextFileFormat == "AM10" || sTextFileFormat == "AM11" || sTextFileFormat == "AM12")
                {
                    sFormat = "ADJB";
                }
                else
                {
                    sFormat = sTextFileFormat;
                }
                return sFormat;
            }
            catch
            {
                return "false";
            }
        }

        /// <summary>
        /// Line-based, not a JSON parser. Braces, quotes and commas are stripped, and a line is
        /// split on ':'. For example, "1000": "Sales", gives key 1000 and value Sales. The first
        /// occurrence of a key wins, and text after a second ':' is lost.
        /// </summary>
        public static Dictionary<string, string> MscoaLoadAutoAssignJson(string sPathToFile)
        {
            Dictionary<string, string> arrAccounts = new Dictionary<string, string>();
            string[] TextLine = ReadFromCSVclose(sPathToFile);
            try
            {
                for (int i = 0; i < TextLine.Length; i++)
                {
                    string sLine = TextLine[i];
                    if (sLine != null && sLine != "")
                    {
                        sLine = sLine.ToString().Replace('{', ' ');
                        sLine = sLine.ToString().Replace('}', ' ');
                        sLine = sLine.Trim();
                        string[] sParts = sLine.ToString().Split(':');
                        if (sParts.Length < 2)
                        {
                            continue;
                        }
                        string sFirstItem = sParts[0];
                        sFirstItem = sFirstItem.Replace('"', ' ').Trim();
                        string sSecondItem = sParts[1];
                        sSecondItem = sSecondItem.Replace('"', ' ').Trim();
                        if (!arrAccounts.ContainsKey(sFirstItem))
                        {
                            sSecondItem = sSecondItem.Replace(',', ' ').Trim();
                            arrAccounts.Add(sFirstItem, sSecondItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile(ex.ToString());
                throw;
            }
            return arrAccounts;
        }

        /// <summary>
        /// Splits on '\n' only, so lines from CRLF files keep a trailing '\r', and empty lines are
        /// kept. After the first "//" line is found, every line starting with "//" is removed at
        /// once, so later passes find none. A missing file is logged and rethrown.
        /// </summary>
        public static string[] ReadFromCSVclose(string sFileName)
        {
            string[] TextLine = new string[] { };
            try
            {
                TextLine = File.ReadAllText(sFileName).Split('\n');

                if (TextLine != null)
                {
                    for (int i = 0; i < TextLine.Length; i++)
                    {
                        string sLine = TextLine[i];
                        if (sLine != null && sLine != "")
                        {
                            string[] sParts = sLine.Split('\t');
                            if (sParts != null)
                            {
                                string sFirstItem = sParts[0].Trim();
                                string sCommentSymbol = sFirstItem.Length >= 2 ? sFirstItem.Substring(0, 2) : sFirstItem;
                                if (sCommentSymbol == "//")
                                {
                                    TextLine = TextLine.Where(val => !val.TrimStart().StartsWith("//")).ToArray();
                                }
                            }
                        }
                    }
                    return TextLine;
                }
                return TextLine;
            }
            catch (Exception ex)
            {
                WriteToLogFile(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Copies the template to sFileName2, overwriting it, and rewrites two keys as 14
        /// comma-separated values for periods 0 to 13. With iPeriod 3, dbt becomes -1,-1,-1,12,-1,…
        /// and poscred becomes 0,0,0,1,0,…. With iPeriod 13, both end in a trailing comma. An
        /// iPeriod outside 0 to 13 gives all -1 and all 0.
        /// </summary>
        public static string MSCOADynamicallyChangeVTB(string sFileName, int iPeriod, string sFileName2)
        {
            try
            {
                string[] TextLine = new string[] { };
                try
                {
                    TextLine = File.ReadAllText(sFileName).Split('\n');
                    using (StreamWriter o = new StreamWriter(sFileName2, false, Encoding.Default, 65536))
                    {
                        if (TextLine != null)
                        {
                            for (int i = 0; i < TextLine.Length; i++)
                            {
                                string sLine = TextLine[i];
                                // Truly empty lines are dropped. A blank CRLF line is "\r" and is
                                // written as an empty line.
                                if (sLine != null && sLine != "")
                                {
                                    // Only the text between the first and second '=' is kept as
                                    // the value. Trimming both sides also removes the '\r' from
                                    // CRLF lines.
                                    string[] sParts = sLine.Split('=');
                                    if (sParts != null && sParts.Length > 1)
                                    {
                                        string sLeft = sParts[0].Trim();
                                        string sRight = sParts[1].Trim();
                                        if (sLeft == "Current Year Balance_dbt")
                                        {
                                            string sNewRight = "";
                                            for (int j = 0; j <= 13; j++)
                                            {
                                                if (j == iPeriod)
                                                {
                                                    int iTemp = iPeriod + 9;
                                                    sNewRight += iTemp.ToString() + ",";
                                                }
                                                else
                                                {
                                                    string sAppendix = j==13?"-1":"-1,";
                                                    sNewRight += sAppendix;

                                                }
                                            }
                                            string sNewString = sLeft + "=" + sNewRight;
                                            o.WriteLine(sNewString);
                                        }

                                        else if (sLeft == "Current Year Balance_poscred")
                                        {
                                            string sNewRight = "";
                                            for (int j = 0; j <= 13; j++)
                                            {
                                                if (j == iPeriod)
                                                {
                                                    sNewRight += "1,";
                                                }
                                                else
                                                {
                                                    string sAppendix = j == 13 ? "0" : "0,";
                                                    sNewRight += sAppendix;
                                                }
                                            }
                                            string sNewString = sLeft + "=" + sNewRight;
                                            o.WriteLine(sNewString);
                                        }
                                        else
                                        {
                                            string sNewLine = sLeft + "=" + sRight;
                                            o.WriteLine(sNewLine);
                                        }
                                    }
                                    else
                                        o.WriteLine(sLine.Replace('\r', ' ').Trim());

                                }
                            }

                        }
                    }
                    return sFileName2;
                }
                catch (Exception ex)
                {
                    WriteToLogFile(ex.Message);
                    throw;
                }

            }
            catch (Exception ex)
            {

                WriteToLogFile(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns whatever CWUtilities.ShortenAccountNumber gives for param.
        /// </summary>
        public static string CWGUIDMD5(string param)
        {
            CWUtilities objCCW;
            objCCW = new CWUtilities();
            return objCCW.ShortenAccountNumber(param);
        }

        /// <summary>
        /// Returns two balances joined by '?', formatted with the current culture, so the decimal
        /// separator may be a comma. RAUD reads prior-year period 12 twice with a different fourth
        /// flag, and other formats read current-year values. Any failure, such as an unknown
        /// account, gives "0?0".
        /// </summary>
        public static string mSCOAGetFinalBalance(string sAccNumber, CWClient oClient, string sFormat = "")
        {
            try
            {


                double dCurMonPY = 0.0;
                double dCurMonCY = 0.0;
                if (sFormat == "RAUD")
                {
                    var account = oClient.Accounts.Get(sAccNumber);
                    if (dCurMonPY == 0)
                    {
                        dCurMonPY = account.Balances[CWYearType.ytPrior1, CWBucketType.btMonthly, CWPeriodType.ptPeriod12, true, true, true, true];
                    }
                    if (dCurMonCY == 0)
                    {
                        dCurMonCY = account.Balances[CWYearType.ytPrior1, CWBucketType.btMonthly, CWPeriodType.ptPeriod12, false, true, true, true];
                    }

                }
                else
                {



                    var account = oClient.Accounts.Get(sAccNumber);
                    if (dCurMonPY == 0)
                    {
                        dCurMonPY = account.Balances[CWYearType.ytCurrent, CWBucketType.btDefault, CWPeriodType.ptDefault, true, false, false, false];
                    }
                    if (dCurMonCY == 0)
                    {
                        dCurMonCY = account.Balances[CWYearType.ytCurrent, CWBucketType.btMonthly, CWPeriodType.ptPeriod12, false, true, true, true];
                    }
                }
                return dCurMonPY.ToString() + "?" + dCurMonCY.ToString();
            }
            catch
            {
                double dCurMonPY = 0.0;
                double dCurMonCY = 0.0;
                return dCurMonPY.ToString() + "?" + dCurMonCY.ToString();
            }
        }

        public static string MscoaGetAutoAssignResult(object jsonObj, string param)
        {
            try
            {
                return "";
            }
            catch
            {
                return "sAssignTo";
            }
        }

    }

}
