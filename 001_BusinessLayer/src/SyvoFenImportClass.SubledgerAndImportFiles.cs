/*
 * Reads debtor and creditor subledger text files, sorts each into current year, prior year or
 * neither, and merges their monthly values into one dictionary that is then written out as a
 * pipe-delimited import file. A second path does the same for the main datastrings:
 * compareAccounts maps each line's six-field segment key to an account identifier, and
 * MscoaCreateBigImportFile sums amounts per identifier into five fixed blocks of fourteen period
 * slots. The remaining methods open a working paper through the SyvoFen client to read balances
 * and descriptions, write an account mapping file, or zero forecast balances. The expected order
 * is: MscoaGetTheNamesOfTheFilesInTheFolderSubLedger builds "name?ext?year?code?CY|PY|NY" entries,
 * ReadFromSubLedgerCY consumes them, and mSCOACreateSubBigImportFile writes the result. All
 * methods are static and share no fields, only folders and files on disk.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Net.Mail;
using System.Net.Security;
using System.IO.Compression;
using SyvoFen;

namespace BusinessLayer
{
    public partial class SyvoFenImportClass
    {
        // subledger
        // function to read the To be imported sub ledger file and return a dictionary
        public static Dictionary<string, MonthlyMovements> ReadFromSubLedgerCY(string sCopiedTo, string sClientFilePath, string sFileYearEndDate)
        {
            // Reused for every file read below, so after the loops it holds only the last file's
            // lines.
            string[] lines = new string[0];

            try
            {
                // Both lists are built from folders under sCopiedTo, but the files are opened
                // below under sClientFilePath, so the same file names must exist in its "To Be
                // Imported Subledger" folder.
                ArrayList myArray = MscoaGetTheNamesOfTheFilesInTheFolderSubLedger(sCopiedTo + "Debtors\\", null, sFileYearEndDate);
                ArrayList myArray2 = MscoaGetTheNamesOfTheFilesInTheFolderSubLedger(sCopiedTo + "Creditors\\", null, sFileYearEndDate);
                // Only the entries that
                // MscoaDetermineIfAnyOfTheseFilesNeedToBeExcludedFromTheImport2 returns for the
                // year-end date are read.
                myArray = MscoaDetermineIfAnyOfTheseFilesNeedToBeExcludedFromTheImport2(myArray, sFileYearEndDate);
                myArray2 = MscoaDetermineIfAnyOfTheseFilesNeedToBeExcludedFromTheImport2(myArray2, sFileYearEndDate);
                // Debtor and creditor keys share this dictionary. A debtor line and a creditor
                // line that build the same key write into one entry.
                Dictionary<string, MonthlyMovements> dSubDictionary = new Dictionary<string, MonthlyMovements>();

                if (myArray.Count > 0)
                {
                    for (int l = 0; l < myArray.Count; l++)
                    {
                        // Index 4 holds the CY, PY or NY marker. An entry with any value other
                        // than CY or PY is neither read nor cleaned up in LastImported Subledger.
                        string sCYPY = myArray[l].ToString().Split('?')[4].Trim();
                        if (sCYPY == "CY")
                        {
                            string sItem = sClientFilePath + "To Be Imported Subledger\\" + "Debtors" + "\\" + myArray[l].ToString().Split('?')[0].Trim() + ".txt";
                            // Index 3 is matched against "M01" to "M12" to choose which month
                            // property gets the values. Any other text means the file is still
                            // read and keys are still created, but no month is filled.
                            string sStartPeriod = myArray[l].ToString().Split('?')[3].Trim();
                            // Lines are split on '\n' only. Every field is trimmed before use, so
                            // a trailing '\r' from CRLF endings does not reach a key or a stored
                            // value.
                            lines = System.IO.File.ReadAllText(sItem).Split('\n');
                            if (lines != null)
                            {
                                // Only the first 17 lines of a debtor file are read, and later
                                // lines are ignored. A file with fewer lines throws at lines[i];
                                // the outer catch logs the error and rethrows it, and the whole
                                // import stops.
                                for (int i = 0; i < 17; i++)
                                {
                                    string line = lines[i];
                                    // Starting j at 5 maps columns 1 to 9 onto fields 5 to 13, so
                                    // a debtor line needs at least 14 '|' fields.
                                    int j = 5;
                                    if (line != "")
                                    {
                                        for (int c = 1; c <= 9; c++, j++)
                                        {
                                            // The key joins fields 3 and 4 and adds "//" and the
                                            // column number. For example, "a|b|c|100|A|5|0|7|..."
                                            // gives "100A//1" = "5", skips "100A//2" because its
                                            // value is "0", and gives "100A//3" = "7".
                                            string dictinaryReference = line.ToString().Split('|')[3].Trim() + line.ToString().Split('|')[4].Trim() + "//" + c.ToString();
                                            // The entry is created before the value is checked, so
                                            // every column key of every non-blank line appears in
                                            // the output even if all its months stay empty.
                                            if (!dSubDictionary.ContainsKey(dictinaryReference))
                                            {
                                                dSubDictionary.Add(dictinaryReference, new MonthlyMovements { M01 = "", M02 = "", M03 = "", M04 = "", M05 = "", M06 = "", M07 = "", M08 = "", M09 = "", M10 = "", M11 = "", M12 = "", M01PY = "", M02PY = "", M03PY = "", M04PY = "", M05PY = "", M06PY = "", M07PY = "", M08PY = "", M09PY = "", M10PY = "", M11PY = "", M12PY = "" });
                                            }
                                            string TxtValue = line.ToString().Split('|')[j].Trim();
                                            // A "0" or blank value never overwrites. A later
                                            // non-zero value for the same key from another file
                                            // replaces an earlier one in the month that file
                                            // selects.
                                            if ((TxtValue != "0") && (TxtValue != ""))
                                            {
                                                switch (sStartPeriod)
                                                {
                                                    case "M01":
                                                        dSubDictionary[dictinaryReference].M01 = TxtValue;
                                                        break;
                                                    case "M02":
                                                        dSubDictionary[dictinaryReference].M02 = TxtValue;
                                                        break;
                                                    case "M03":
                                                        dSubDictionary[dictinaryReference].M03 = TxtValue;
                                                        break;
                                                    case "M04":
                                                        dSubDictionary[dictinaryReference].M04 = TxtValue;
                                                        break;
                                                    case "M05":
                                                        dSubDictionary[dictinaryReference].M05 = TxtValue;
                                                        break;
                                                    case "M06":
                                                        dSubDictionary[dictinaryReference].M06 = TxtValue;
                                                        break;
                                                    case "M07":
                                                        dSubDictionary[dictinaryReference].M07 = TxtValue;
                                                        break;
                                                    case "M08":
                                                        dSubDictionary[dictinaryReference].M08 = TxtValue;
                                                        break;
                                                    case "M09":
                                                        dSubDictionary[dictinaryReference].M09 = TxtValue;
                                                        break;
                                                    case "M10":
                                                        dSubDictionary[dictinaryReference].M10 = TxtValue;
                                                        break;
                                                    case "M11":
                                                        dSubDictionary[dictinaryReference].M11 = TxtValue;
                                                        break;
                                                    case "M12":
                                                        dSubDictionary[dictinaryReference].M12 = TxtValue;
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // The copy of this file in LastImported Subledger is removed only
                            // after the file has been read without an exception.
                            if (File.Exists(sClientFilePath + "LastImported Subledger\\" + Path.GetFileName(sItem)))
                            {
                                File.Delete(sClientFilePath + "LastImported Subledger\\" + Path.GetFileName(sItem));
                            }
                        }
                        else if (sCYPY == "PY")
                        {
                            // This branch is the same as the CY branch except that values go to
                            // the M01PY to M12PY properties.
                            string sItem = sClientFilePath + "To Be Imported Subledger\\" + "Debtors" + "\\" + myArray[l].ToString().Split('?')[0].Trim() + ".txt";
                            string sStartPeriod = myArray[l].ToString().Split('?')[3].Trim();
                            lines = System.IO.File.ReadAllText(sItem).Split('\n');
                            if (lines != null)
                            {
                                // The same 17-line limit and 14-field requirement apply here.
                                for (int i = 0; i < 17; i++)
                                {
                                    string line = lines[i];
                                    int j = 5;
                                    if (line != "")
                                    {
                                        for (int c = 1; c <= 9; c++, j++)
                                        {
                                            string dictinaryReference = line.ToString().Split('|')[3].Trim() + line.ToString().Split('|')[4].Trim() + "//" + c.ToString();
                                            if (!dSubDictionary.ContainsKey(dictinaryReference))
                                            {
                                                dSubDictionary.Add(dictinaryReference, new MonthlyMovements { M01 = "", M02 = "", M03 = "", M04 = "", M05 = "", M06 = "", M07 = "", M08 = "", M09 = "", M10 = "", M11 = "", M12 = "", M01PY = "", M02PY = "", M03PY = "", M04PY = "", M05PY = "", M06PY = "", M07PY = "", M08PY = "", M09PY = "", M10PY = "", M11PY = "", M12PY = "" });
                                            }
                                            string TxtValue = line.ToString().Split('|')[j].Trim();
                                            if ((TxtValue != "0") && (TxtValue != ""))
                                            {
                                                switch (sStartPeriod)
                                                {
                                                    case "M01":
                                                        dSubDictionary[dictinaryReference].M01PY = TxtValue;
                                                        break;
                                                    case "M02":
                                                        dSubDictionary[dictinaryReference].M02PY = TxtValue;
                                                        break;
                                                    case "M03":
                                                        dSubDictionary[dictinaryReference].M03PY = TxtValue;
                                                        break;
                                                    case "M04":
                                                        dSubDictionary[dictinaryReference].M04PY = TxtValue;
                                                        break;
                                                    case "M05":
                                                        dSubDictionary[dictinaryReference].M05PY = TxtValue;
                                                        break;
                                                    case "M06":
                                                        dSubDictionary[dictinaryReference].M06PY = TxtValue;
                                                        break;
                                                    case "M07":
                                                        dSubDictionary[dictinaryReference].M07PY = TxtValue;
                                                        break;
                                                    case "M08":
                                                        dSubDictionary[dictinaryReference].M08PY = TxtValue;
                                                        break;
                                                    case "M09":
                                                        dSubDictionary[dictinaryReference].M09PY = TxtValue;
                                                        break;
                                                    case "M10":
                                                        dSubDictionary[dictinaryReference].M10PY = TxtValue;
                                                        break;
                                                    case "M11":
                                                        dSubDictionary[dictinaryReference].M11PY = TxtValue;
                                                        break;
                                                    case "M12":
                                                        dSubDictionary[dictinaryReference].M12PY = TxtValue;
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (File.Exists(sClientFilePath + "LastImported Subledger\\" + Path.GetFileName(sItem)))
                            {
                                File.Delete(sClientFilePath + "LastImported Subledger\\" + Path.GetFileName(sItem));
                            }
                        }
                    }
                }

                // Creditor files differ from debtor files in three ways: every line is read,
                // values start one field earlier, and the key uses field 3 only.
                if (myArray2.Count > 0)
                {
                    for (int l = 0; l < myArray2.Count; l++)
                    {
                        string sCYPY = myArray2[l].ToString().Split('?')[4].Trim();
                        if (sCYPY == "CY")
                        {
                            string sItem = sClientFilePath + "To Be Imported Subledger\\" + "Creditors" + "\\" + myArray2[l].ToString().Split('?')[0].Trim() + ".txt";
                            string sStartPeriod = myArray2[l].ToString().Split('?')[3].Trim();
                            lines = System.IO.File.ReadAllText(sItem).Split('\n');
                            if (lines != null)
                            {
                                // All lines are read. The empty element left after a final '\n'
                                // fails the blank check and is skipped.
                                for (int i = 0; i < lines.Length; i++)
                                {
                                    string line = lines[i];
                                    // Starting j at 4 maps columns 1 to 9 onto fields 4 to 12, so
                                    // a creditor line needs at least 13 fields.
                                    int j = 4;
                                    if (line != "")
                                    {
                                        for (int c = 1; c <= 9; c++, j++)
                                        {
                                            // For example, "a|b|c|200|9|..." gives the keys
                                            // "200//1" to "200//9", with "9" as the value for
                                            // column 1.
                                            string dictinaryReference = line.ToString().Split('|')[3].Trim() + "//" + c.ToString();
                                            if (!dSubDictionary.ContainsKey(dictinaryReference))
                                            {
                                                dSubDictionary.Add(dictinaryReference, new MonthlyMovements { M01 = "", M02 = "", M03 = "", M04 = "", M05 = "", M06 = "", M07 = "", M08 = "", M09 = "", M10 = "", M11 = "", M12 = "", M01PY = "", M02PY = "", M03PY = "", M04PY = "", M05PY = "", M06PY = "", M07PY = "", M08PY = "", M09PY = "", M10PY = "", M11PY = "", M12PY = "" });

                                            }
                                            string TxtValue = line.ToString().Split('|')[j].Trim();
                                            if ((TxtValue != "0") && (TxtValue != ""))
                                            {
                                                switch (sStartPeriod)
                                                {
                                                    case "M01":
                                                        dSubDictionary[dictinaryReference].M01 = TxtValue;
                                                        break;
                                                    case "M02":
                                                        dSubDictionary[dictinaryReference].M02 = TxtValue;
                                                        break;
                                                    case "M03":
                                                        dSubDictionary[dictinaryReference].M03 = TxtValue;
                                                        break;
                                                    case "M04":
                                                        dSubDictionary[dictinaryReference].M04 = TxtValue;
                                                        break;
                                                    case "M05":
                                                        dSubDictionary[dictinaryReference].M05 = TxtValue;
                                                        break;
                                                    case "M06":
                                                        dSubDictionary[dictinaryReference].M06 = TxtValue;
                                                        break;
                                                    case "M07":
                                                        dSubDictionary[dictinaryReference].M07 = TxtValue;
                                                        break;
                                                    case "M08":
                                                        dSubDictionary[dictinaryReference].M08 = TxtValue;
                                                        break;
                                                    case "M09":
                                                        dSubDictionary[dictinaryReference].M09 = TxtValue;
                                                        break;
                                                    case "M10":
                                                        dSubDictionary[dictinaryReference].M10 = TxtValue;
                                                        break;
                                                    case "M11":
                                                        dSubDictionary[dictinaryReference].M11 = TxtValue;
                                                        break;
                                                    case "M12":
                                                        dSubDictionary[dictinaryReference].M12 = TxtValue;
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // The LastImported copy is removed only after a successful read, as
                            // with debtors.
                            if (File.Exists(sClientFilePath + "LastImported Subledger\\" + Path.GetFileName(sItem)))
                            {
                                File.Delete(sClientFilePath + "LastImported Subledger\\" + Path.GetFileName(sItem));
                            }
                        }
                        else if (sCYPY == "PY")
                        {
                            // This branch mirrors the CY creditor branch and writes to the PY
                            // properties.
                            string sItem = sClientFilePath + "To Be Imported Subledger\\" + "Creditors" + "\\" + myArray2[l].ToString().Split('?')[0].Trim() + ".txt";
                            string sStartPeriod = myArray2[l].ToString().Split('?')[3].Trim();
                            lines = System.IO.File.ReadAllText(sItem).Split('\n');
                            if (lines != null)
                            {
                                for (int i = 0; i < lines.Length; i++)
                                {
                                    string line = lines[i];
                                    int j = 4;
                                    if (line != "")
                                    {
                                        for (int c = 1; c <= 9; c++, j++)
                                        {
                                            string dictinaryReference = line.ToString().Split('|')[3].Trim() + "//" + c.ToString();
                                            if (!dSubDictionary.ContainsKey(dictinaryReference))
                                            {
                                                dSubDictionary.Add(dictinaryReference, new MonthlyMovements { M01 = "", M02 = "", M03 = "", M04 = "", M05 = "", M06 = "", M07 = "", M08 = "", M09 = "", M10 = "", M11 = "", M12 = "", M01PY = "", M02PY = "", M03PY = "", M04PY = "", M05PY = "", M06PY = "", M07PY = "", M08PY = "", M09PY = "", M10PY = "", M11PY = "", M12PY = "" });

                                            }
                                            string TxtValue = line.ToString().Split('|')[j].Trim();
                                            if ((TxtValue != "0") && (TxtValue != ""))
                                            {
                                                switch (sStartPeriod)
                                                {
                                                    case "M01":
                                                        dSubDictionary[dictinaryReference].M01PY = TxtValue;
                                                        break;
                                                    case "M02":
                                                        dSubDictionary[dictinaryReference].M02PY = TxtValue;
                                                        break;
                                                    case "M03":
                                                        dSubDictionary[dictinaryReference].M03PY = TxtValue;
                                                        break;
                                                    case "M04":
                                                        dSubDictionary[dictinaryReference].M04PY = TxtValue;
                                                        break;
                                                    case "M05":
                                                        dSubDictionary[dictinaryReference].M05PY = TxtValue;
                                                        break;
                                                    case "M06":
                                                        dSubDictionary[dictinaryReference].M06PY = TxtValue;
                                                        break;
                                                    case "M07":
                                                        dSubDictionary[dictinaryReference].M07PY = TxtValue;
                                                        break;
                                                    case "M08":
                                                        dSubDictionary[dictinaryReference].M08PY = TxtValue;
                                                        break;
                                                    case "M09":
                                                        dSubDictionary[dictinaryReference].M09PY = TxtValue;
                                                        break;
                                                    case "M10":
                                                        dSubDictionary[dictinaryReference].M10PY = TxtValue;
                                                        break;
                                                    case "M11":
                                                        dSubDictionary[dictinaryReference].M11PY = TxtValue;
                                                        break;
                                                    case "M12":
                                                        dSubDictionary[dictinaryReference].M12PY = TxtValue;
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // The delete is the same as for CY creditor files.
                            if (File.Exists(sClientFilePath + "LastImported Subledger\\" + Path.GetFileName(sItem)))
                            {
                                File.Delete(sClientFilePath + "LastImported Subledger\\" + Path.GetFileName(sItem));
                            }
                        }
                    }
                }

                // The dictionary holds both years for every key that was found. Months that no
                // file supplied stay as empty strings.
                return dSubDictionary;
            }
            catch (Exception e)
            {
                // Any read or parse error ends the whole import, and the partial dictionary is
                // discarded. LastImported files deleted before the error stay deleted.
                WriteToLogFile(e.ToString());
                throw;
            }

        }

        // to get the names of the files in the Subledger folder
        public static string[] MscoaGetTheNamesOfTheFilesInTheSubledgerFolder(string fileSavePath)
        {
            // Directory.GetFiles returns full paths for every file directly in the folder, of any
            // extension. It throws if the folder does not exist.
            return Directory.GetFiles(fileSavePath);
        }

        // creating the big IMport file which is used to import the subledger
        public static string mSCOACreateSubBigImportFile(Dictionary<string, MonthlyMovements> dSubDictionary, string sClientFilePath)
        {
            try
            {
                // The output always goes to this fixed name, so each run replaces the previous
                // file.
                string sItem2 = sClientFilePath + "LastImported Subledger\\" + "BigImportFileSubledger.txt";
                if (File.Exists(sItem2))
                {
                    File.Delete(sItem2);
                }
                // The cast lets the loop read Key and Value through the non-generic enumerator.
                // Each Value is then cast back to MonthlyMovements.
                System.Collections.IDictionaryEnumerator dictionaryEnumerator = (System.Collections.IDictionaryEnumerator)dSubDictionary.GetEnumerator();

                // The exception is logged and rethrown.
                using (System.IO.StreamWriter file2 = new System.IO.StreamWriter(sItem2))
                {
                    while (dictionaryEnumerator.MoveNext())
                    {
                        // Each line has 25 fields: the key, the twelve current-year months, then
                        // the twelve prior-year months. For example, "100A//1|5|||...". Empty
                        // months show as adjacent pipes, so field positions stay fixed.
                        file2.WriteLine(dictionaryEnumerator.Key
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M01
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M02
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M03
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M04
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M05
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M06
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M07
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M08
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M09
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M10
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M11
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M12
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M01PY
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M02PY
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M03PY
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M04PY
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M05PY
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M06PY
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M07PY
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M08PY
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M09PY
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M10PY
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M11PY
                            + "|" + ((BusinessLayer.MonthlyMovements)dictionaryEnumerator.Value).M12PY);
                    }
                }
                // The caller gets the path of the file that was written.
                return sItem2;
            }
            catch (Exception e)
            {
                WriteToLogFile(e.ToString());
                throw;
            }
        }

        //Finding all files
        public static ArrayList MscoaGetTheNamesOfTheFilesInTheFolderSubLedger(string fileSavePath, ArrayList myArray, string year)
        {
            // When the caller passes a list, that same list is appended to and returned, so the
            // caller's list changes. Otherwise a new list is used.
            ArrayList myArray2 = new ArrayList();
            try
            {
                if (myArray != null)
                {
                    myArray2 = myArray;
                }
                var exists = false;
                ArrayList sFilesToBeDeleted = new ArrayList();
                // A missing folder throws here. The outer catch then returns the list unchanged.
                var files = Directory.GetFiles(fileSavePath);
                if (files.Count() > 0)
                {
                    string sFileName;
                    string sFileYear;
                    string sMunCode;
                    string sFirstLine;
                    string sYear;
                    string sCYPY;
                    foreach (string sDataString in files)
                    {
                        sFileName = Path.GetFileNameWithoutExtension(sDataString);
                        var sExt = Path.GetExtension(sDataString);
                        try
                        {
                            // First() throws on an empty file, and an unreadable file also throws.
                            // Either case is logged and the file is skipped.
                            sFirstLine = File.ReadLines(sDataString).First();
                        }
                        catch (Exception e)
                        {
                            WriteToLogFile(e.ToString());
                            continue;
                        }
                        // A first line with fewer than three '|' fields, or a header whose second
                        // line is missing or shorter, is logged and the file skipped.
                        if (sFirstLine.Split('|').Length < 3 || (sFirstLine.StartsWith("FORM|YEAR END|MUNCDE") && (File.ReadLines(sDataString).ElementAtOrDefault(1) ?? "").Split('|').Length < 3))
                        {
                            WriteToLogFile("Skipped: " + sDataString);
                            continue;
                        }
                        // By default the file year and code come from fields 1 and 2 of the first
                        // line. A header file replaces them with fields 1 and 2 of its second
                        // line.
                        sFileYear = sFirstLine.Split('|')[1].Trim();
                        sMunCode = sFirstLine.Split('|')[2].Trim();
                        sYear = year;
                        // This is the second line, used when the first line is a header.
                        string temp = File.ReadLines(sDataString).ElementAtOrDefault(1);
                        sCYPY = "";
                        // A first line whose first three fields are FORM, YEAR END and MUNCDE
                        // marks a header layout. In that layout the year in the file is compared
                        // with sYear offset by one.
                        if ((sFirstLine.Split('|')[0] + sFirstLine.Split('|')[1] + sFirstLine.Split('|')[2]) == "FORMYEAR ENDMUNCDE")
                        {
                            sFileYear = temp.Split('|')[1].Trim();
                            sMunCode = temp.Split('|')[2].Trim();
                            try
                            {
                                // Worked example with sYear "2023": for a header file, 2024 gives
                                // CY, 2023 gives PY, and any other year gives NY.
                                if ((int.Parse(sYear) + 1) == int.Parse(sFileYear))
                                {
                                    sCYPY = "CY";
                                }
                                else if (int.Parse(sYear) == int.Parse(sFileYear))
                                {
                                    sCYPY = "PY";
                                }
                                else
                                {
                                    sCYPY = "NY";
                                }
                            }
                            catch (Exception)
                            {
                                // A year that does not parse skips the file without logging. A
                                // non-numeric sYear therefore skips every file.
                                continue;
                            }
                        }
                        else
                        {
                            try
                            {
                                // Worked example with sYear "2023": for a plain file, 2023 gives
                                // CY, 2022 gives PY, and any other year gives NY.
                                if (int.Parse(sYear) == int.Parse(sFileYear))
                                {
                                    sCYPY = "CY";
                                }
                                else if ((int.Parse(sYear) - 1) == int.Parse(sFileYear))
                                {
                                    sCYPY = "PY";
                                }
                                else
                                {
                                    sCYPY = "NY";
                                }
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }
                        // The name is added straight after fileSavePath, so the folder path must
                        // end in a separator, as the calls in ReadFromSubLedgerCY do. This runs
                        // once for each classified file, including NY files, and a failed delete
                        // is only logged.
                        if (System.IO.File.Exists(fileSavePath + "Schedule A Datastring" + sCYPY + ".txt"))
                        {
                            try
                            {
                                System.IO.File.Delete(fileSavePath + "Schedule A Datastring" + sCYPY + ".txt");
                            }
                            catch (Exception e)
                            {
                                WriteToLogFile(e.ToString());
                            }
                        }

                        // Reset for each file, so whether the previous file was added has no
                        // effect.
                        exists = false;

                        if (myArray2 != null)
                        {
                            // The loop adds at most one entry and then breaks. On an empty list it
                            // does nothing and the check below adds the entry, so each file other
                            // than BigImportFileCY is listed exactly once.
                            for (int i = 0; i < myArray2.Count; i++)
                            {
                                if (!exists && sFileName != "BigImportFileCY")
                                {
                                    myArray2.Add(sFileName + "?" + sExt + "?" + sFileYear + "?" + sMunCode + "?" + sCYPY);
                                    exists = true;
                                    break;
                                }
                            }
                            // BigImportFileCY is never listed. Its name is queued for deletion
                            // instead, but only if it passed the first-line and year checks above.
                            if (sFileName == "BigImportFileCY")
                            {
                                sFilesToBeDeleted.Add(sFileName);
                            }
                            if (!exists && sFileName != "BigImportFileCY")
                            {
                                myArray2.Add(sFileName + "?" + sExt + "?" + sFileYear + "?" + sMunCode + "?" + sCYPY);
                            }
                            // The whole queue is deleted again on each later iteration.
                            // File.Delete does not throw for a missing file, so the repeats have
                            // no effect. The path always ends in ".txt", whatever the file's real
                            // extension.
                            foreach (var sItem in sFilesToBeDeleted)
                            {
                                File.Delete(fileSavePath + "\\" + sItem + ".txt");
                            }
                        }
                    }
                }
                // ArrayList does not override ToString, so the logged text is the type name and
                // not the entries.
                WriteToLogFile("Passed:" + myArray2.ToString());
                return myArray2;
            }
            catch (Exception e)
            {
                // Errors here are logged and not rethrown. The caller gets the entries collected
                // so far, which may be an empty list.
                WriteToLogFile(e.ToString());
                WriteToLogFile("Failed:" + myArray2.ToString());
                return myArray2;
            }
        }

        // get MS dynmics mapping and create a txt file for it return a bool
        public static bool GetMSDynamicsMapping(System.IO.StreamReader aAccNumbers, SyvoFen.CWClient oClient, string sTxtFile)
        {
            // The method returns true only when no account had a non-empty mapping. An error is
            // logged and rethrown.
            bool result = true;
            try
            {
                if (System.IO.File.Exists(sTxtFile))
                {
                    System.IO.File.Delete(sTxtFile);
                }
                // The account collection is fetched once and used for every lookup.
                SyvoFen.CWAccounts oAccounts = oClient.get_Accounts(SyvoFen.CWGetAccountsType.gatAccount);
                // The writer opens in append mode, but the file was just deleted, so each call
                // starts it empty.
                using (System.IO.StreamWriter mmSCOAFile = new System.IO.StreamWriter(sTxtFile, true))
                {
                    // The reader is read to its end but not closed here. The caller owns it, and
                    // it is left at end-of-stream.
                    while (!aAccNumbers.EndOfStream)
                    {
                        string sAccNumber = aAccNumbers.ReadLine();
                        // The account number is the text before the first '|'. A line without '|'
                        // is looked up whole.
                        string sNewAccNumber = sAccNumber.Split('|')[0];
                        SyvoFen.CWAccount oAccount = oAccounts.Get(sNewAccNumber);
                        if (oAccount != null)
                        {
                            // The mapping is trimmed, so a mapping of only spaces counts as empty.
                            string vDynMapping = oAccount.Groupings.Mapping.Trim().ToString();
                            if (vDynMapping != "")
                            {
                                // For example, the input "4100|Rates" with mapping "M12" is
                                // written as "4100|Rates|M12".
                                string sFileAccNo = sAccNumber + "|" + vDynMapping;
                                mmSCOAFile.WriteLine(sFileAccNo);
                                result = false;
                            }
                            else
                            {
                                // Accounts with no mapping, and numbers not found below, are
                                // written back exactly as read, so the output has one line per
                                // input line.
                                mmSCOAFile.WriteLine(sAccNumber);
                            }
                        }
                        else
                        {
                            mmSCOAFile.WriteLine(sAccNumber);
                        }
                    }
                }
                oAccounts = null;
            }
            catch (Exception e)
            {
                WriteToLogFile(e.ToString());
                throw;
            }
            // Reached only when no exception occurred, since the catch rethrows.
            return result;
        }

        // compare accounts
        public static Dictionary<string, string> compareAccounts(string sDataStringName, string sFilePath, string sCWPath, Dictionary<string, string> oFileAccounts)
        {
            // Only the part before the first '?' is used as the file name. A plain name without
            // '?' is used whole and gets ".txt" added.
            string sNewAccName = sDataStringName.ToString().Split('?')[0].Trim() + ".txt";
            // The file is always read from the "To Be Imported" folder under sFilePath.
            string sPathandAccName = sFilePath + "To Be Imported" + "\\" + sNewAccName;

            var myAccDictionary = new Dictionary<string, string>();
            string[] lines;
            try
            {
                // A null result from ReadFromCSVclose leaves the dictionary empty.
                lines = ReadFromCSVclose(sPathandAccName);
                if (lines != null)
                {
                    for (int j = 0; j < lines.Length; j++)
                    {
                        if (lines[j] != null)
                        {
                            if (lines[j] != "" && lines[j].Split('|').Length > 8)
                            {
                                // The key joins fields 3 through 8 with '~', so a line with fewer
                                // than nine fields is skipped.
                                string Acc_key = lines[j].ToString().Split('|')[3].Trim() + "~" + lines[j].ToString().Split('|')[4].Trim() + "~" + lines[j].ToString().Split('|')[5].Trim() + "~" + lines[j].ToString().Split('|')[6].Trim() + "~" + lines[j].ToString().Split('|')[7].Trim() + "~" + lines[j].ToString().Split('|')[8].Trim();
                                if (Acc_key != "undefined")
                                {
                                    // The stored value is whatever CWGUIDMD5 returns for the key.
                                    // MscoaCreateBigImportFile uses this value as the account
                                    // identifier in its output.
                                    string acchash = CWGUIDMD5(Acc_key);
                                    // Duplicate keys keep the first hash.
                                    if (!myAccDictionary.ContainsKey(Acc_key))
                                    {
                                        myAccDictionary.Add(Acc_key, acchash);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged but not rethrown, so the caller receives the keys gathered so
                // far, possibly none.
                WriteToLogFile(e.ToString());
            }
            // The result maps each segment key to its identifier. Lines that were too short or
            // blank add nothing.
            return myAccDictionary;
        }

        // creating the big import file from the datastrings in the To Be Imported folder
        public static string MscoaCreateBigImportFile(string sImportLocation, ArrayList aNewDataStrings, string sCurrentYearShort, string CWFilePath, CWClient theClient, string sACCtxtPath)
        {
            string sToBeImported = sImportLocation + "To Be Imported\\";
            // Each run overwrites this one file in the To Be Imported folder.
            string sBigImportFile = sToBeImported + "BigImportFileCY.txt";
            try
            {
                // account number -> segments, and account number -> 5 blocks x 14 periods:
                // current-year actuals, ORGB, TABB, ADJB and prior year
                Dictionary<string, string[]> dSegments = new Dictionary<string, string[]>();
                Dictionary<string, double[]> dAmounts = new Dictionary<string, double[]>();
                // This list keeps identifiers in first-seen order, which sets the order of the
                // output lines.
                List<string> aAccounts = new List<string>();
                // A block's index in this array is its position in each 70-slot amount array. The
                // prior year always uses block 4.
                string[] aBlocks = { "", "ORGB", "TABB", "ADJB" };

                for (int i = 0; i < aNewDataStrings.Count; i++)
                {
                    // Each entry is read as: [0] file name, [1] block name, [3] the PY marker, and
                    // [4] the extension. An entry with fewer than five parts throws, which is
                    // logged and rethrown.
                    string[] aParts = aNewDataStrings[i].ToString().Split('?');
                    // For example, "ORGB" gives block 1 and "ADJB" gives 3. A blank or unknown
                    // name makes IndexOf return -1, which becomes 0. A PY entry goes to block 4
                    // whatever its block name.
                    int iBlock = aParts[3].Trim() == "PY" ? 4 : Math.Max(0, Array.IndexOf(aBlocks, aParts[1].Trim()));
                    // compareAccounts reads name + ".txt", while the loop below reads name + the
                    // extension part. Lines whose key is not in this map are skipped, so with an
                    // empty map the file adds nothing.
                    Dictionary<string, string> dAccounts = compareAccounts(aParts[0], sImportLocation, CWFilePath, null);
                    foreach (string sLine in ReadFromCSVclose(sToBeImported + aParts[0].Trim() + aParts[4].Trim()))
                    {
                        string[] aFields = sLine.Split('|');
                        // The amount is in field 9, so a line needs at least ten fields.
                        if (aFields.Length < 10)
                        {
                            continue;
                        }
                        // The key is built the same way as in compareAccounts: fields 3 to 8,
                        // trimmed and joined with '~'. This lets the lookup match.
                        string sKey = string.Join("~", aFields.Skip(3).Take(6).Select(s => s.Trim()));
                        string sAccount;
                        if (!dAccounts.TryGetValue(sKey, out sAccount))
                        {
                            continue;
                        }
                        // On the first sighting of an identifier, its segments are stored from the
                        // key, and the array of 70 zeros is created.
                        if (!dAmounts.ContainsKey(sAccount))
                        {
                            aAccounts.Add(sAccount);
                            dSegments[sAccount] = sKey.Split('~');
                            dAmounts[sAccount] = new double[70];
                        }
                        // The period is the last two digits after a trailing "M". For example,
                        // "2024M07" gives 7, and a value with no match gives period 0.
                        System.Text.RegularExpressions.Match oMonth = System.Text.RegularExpressions.Regex.Match(aFields[2].Trim(), "M(\\d\\d)$");
                        int iPeriod = oMonth.Success ? int.Parse(oMonth.Groups[1].Value) : 0;
                        // Periods 14 to 99 would index past the block, so they are dropped. Slots
                        // 0 to 13 are kept.
                        if (iPeriod <= 13)
                        {
                            // The slot is block × 14 + period. For example, TABB M07 goes to 2 ×
                            // 14 + 7 = 35 and PY M12 goes to 4 × 14 + 12 = 68. Lines with the same
                            // identifier and slot are summed.
                            dAmounts[sAccount][iBlock * 14 + iPeriod] += ConvertStringToDouble(aFields[9].Trim());
                        }
                    }
                }

                // descriptions from the ACC button's export: "id,PY?PY12?description?CY?CY12"
                Dictionary<string, string> dDescriptions = new Dictionary<string, string>();
                // If the ACC file is missing, every description is written as empty.
                if (File.Exists(sACCtxtPath))
                {
                    foreach (string sLine in File.ReadAllLines(sACCtxtPath))
                    {
                        int iComma = sLine.IndexOf(',');
                        // Lines without a comma are skipped. The text after the first comma is
                        // split on '?', and the third part is the description.
                        string[] aDesc = iComma < 0 ? new string[0] : sLine.Substring(iComma + 1).Split('?');
                        if (aDesc.Length > 2)
                        {
                            // The key is the text before the first comma. A later line with the
                            // same id replaces the earlier description.
                            dDescriptions[sLine.Substring(0, iComma).Trim()] = aDesc[2].Trim();
                        }
                    }
                }

                // false means the file is created or truncated, not appended to.
                using (StreamWriter sw = new StreamWriter(sBigImportFile, false))
                {
                    foreach (string sAccount in aAccounts)
                    {
                        string sDescription;
                        // TryGetValue leaves sDescription null for unknown identifiers, and the ??
                        // below turns that into an empty field.
                        dDescriptions.TryGetValue(sAccount, out sDescription);
                        // Each line has 79 fields: identifier, description, six segments, the
                        // short year, then the 70 amounts. Amounts use double.ToString with the
                        // current culture, and unused slots print as "0".
                        sw.WriteLine(sAccount + "|" + (sDescription ?? "") + "|" + string.Join("|", dSegments[sAccount]) + "|" + sCurrentYearShort
                            + "|" + string.Join("|", dAmounts[sAccount].Select(d => d.ToString())));
                    }
                }
                return sBigImportFile;
            }
            catch (Exception e)
            {
                // The error is logged and rethrown. A partly written file may remain at
                // sBigImportFile.
                WriteToLogFile(e.ToString());
                throw;
            }
        }

        public static string mSCOAGetSegmentsPAUD(string sAccNumber, string sCWPath)
        {
            SyvoFen.CWClient oClient = null;
            try
            {
                    double BalanceCY = 0;
                    double BalancePY = 0;
                    // The working paper is opened on every call, once per account, and is closed
                    // on success and after an exception.
                    oClient = CreateoClient(sCWPath, "sup");
                    // If the account is missing, reading ExDescription throws; the error is logged
                    // and rethrown.
                    SyvoFen.CWAccount oAccount = oClient.get_Accounts(SyvoFen.CWGetAccountsType.gatAccount).Get(sAccNumber);
                    string exdesc = oAccount.ExDescription;
                    SyvoFen.CWBucketType bucketType = SyvoFen.CWBucketType.btMonthly;
                    SyvoFen.CWPeriodType nPeriod = SyvoFen.CWPeriodType.ptPeriod12;
                    SyvoFen.CWYearType nYear = SyvoFen.CWYearType.ytCurrent;
                    // The first figure is the current-year balance read with the default bucket
                    // and period.
                    BalanceCY = oAccount.Balances.get_Balance(SyvoFen.CWYearType.ytCurrent, SyvoFen.CWBucketType.btDefault, SyvoFen.CWPeriodType.ptDefault);
                    // The second figure is read for the current year, monthly bucket, period 12,
                    // passing four flag arguments.
                    BalancePY = oAccount.Balances.get_Balance(nYear, bucketType, nPeriod, false, true, true, true);
                    oClient.Close();

                    // The result has three '?'-separated parts, with doubles in default
                    // formatting. A description that contains '?' adds more parts for a caller
                    // that splits the result.
                    return (BalanceCY + "?" + BalancePY + "?" + exdesc);
            }
            catch (Exception e)
            {
                if (oClient != null)
                {
                    // Closing here as well as after success means the working paper is closed on
                    // both paths before the error is rethrown.
                    oClient.Close();
                }
                WriteToLogFile(e.ToString());
                throw;
            }
        }

        public static string mSCOAGetSegmentsFromFile(string sAccNumber, string sCWPath)
        {
            SyvoFen.CWClient oClient = null;
            try
            {
                // The working paper is opened and closed on every call, once per account looked
                // up.
                oClient = CreateoClient(sCWPath, "sup");
                SyvoFen.CWAccount oAccount = oClient.get_Accounts(SyvoFen.CWGetAccountsType.gatAccount).Get(sAccNumber);
                // A missing account makes reading ExDescription throw, which goes to the catch
                // below.
                string TrialBalanceCaption = oAccount.ExDescription;

                oClient.Close();
                return TrialBalanceCaption;
            }
            catch (Exception e)
            {
                if (oClient != null)
                {
                    oClient.Close();
                }
                // Unlike mSCOAGetSegmentsPAUD, errors are not rethrown. The caller gets an empty
                // string both on failure and for an account whose description is empty.
                string sSegments = "";
                WriteToLogFile(e.ToString());
                return sSegments;
            }
        }

        /// <summary>
        /// This sets the forecast balance to 0 for all twelve monthly periods of the first prior
        /// year, and for period 12 only of the second and third prior years. If the account is
        /// missing, the first call throws after the client is closed.
        /// </summary>
        public static void mSCOASetORGBAddionalAccounnts(string sAccNumber, string sCWPath)
        {
            // Every call below uses the monthly bucket and the default rounding.
            SyvoFen.CWBucketType bucketType = SyvoFen.CWBucketType.btMonthly;
            SyvoFen.CWYearType nFirstPriorYear = SyvoFen.CWYearType.ytPrior1;
            SyvoFen.CWYearType nSecondPriorYear = SyvoFen.CWYearType.ytPrior2;
            SyvoFen.CWYearType nThirdPriorYear = SyvoFen.CWYearType.ytPrior3;
            SyvoFen.CWRoundType roundType = SyvoFen.CWRoundType.rtDefault;
            SyvoFen.CWPeriodType nPeriod1 = SyvoFen.CWPeriodType.ptPeriod1;
            SyvoFen.CWPeriodType nPeriod2 = SyvoFen.CWPeriodType.ptPeriod2;
            SyvoFen.CWPeriodType nPeriod3 = SyvoFen.CWPeriodType.ptPeriod3;
            SyvoFen.CWPeriodType nPeriod4 = SyvoFen.CWPeriodType.ptPeriod4;
            SyvoFen.CWPeriodType nPeriod5 = SyvoFen.CWPeriodType.ptPeriod5;
            SyvoFen.CWPeriodType nPeriod6 = SyvoFen.CWPeriodType.ptPeriod6;
            SyvoFen.CWPeriodType nPeriod7 = SyvoFen.CWPeriodType.ptPeriod7;
            SyvoFen.CWPeriodType nPeriod8 = SyvoFen.CWPeriodType.ptPeriod8;
            SyvoFen.CWPeriodType nPeriod9 = SyvoFen.CWPeriodType.ptPeriod9;
            SyvoFen.CWPeriodType nPeriod10 = SyvoFen.CWPeriodType.ptPeriod10;
            SyvoFen.CWPeriodType nPeriod11 = SyvoFen.CWPeriodType.ptPeriod11;
            SyvoFen.CWPeriodType nPeriod12 = SyvoFen.CWPeriodType.ptPeriod12;


            // The client is created outside the try. If creation fails, nothing is closed and the
            // exception goes straight to the caller.
            SyvoFen.CWClient oClient = CreateoClient(sCWPath, "sup");
            try
            {
                SyvoFen.CWAccount oAccount = oClient.get_Accounts(SyvoFen.CWGetAccountsType.gatAccount).Get(sAccNumber);
                // Each call writes a forecast balance of 0 with all four flag arguments set to
                // false. Periods 1 to 12 of the first prior year are set one call each.
                oAccount.Balances.set_ForecastBalance(nFirstPriorYear, bucketType, nPeriod1, false, false, false, false, roundType, 0);
                oAccount.Balances.set_ForecastBalance(nFirstPriorYear, bucketType, nPeriod2, false, false, false, false, roundType, 0);
                oAccount.Balances.set_ForecastBalance(nFirstPriorYear, bucketType, nPeriod3, false, false, false, false, roundType, 0);
                oAccount.Balances.set_ForecastBalance(nFirstPriorYear, bucketType, nPeriod4, false, false, false, false, roundType, 0);
                oAccount.Balances.set_ForecastBalance(nFirstPriorYear, bucketType, nPeriod5, false, false, false, false, roundType, 0);
                oAccount.Balances.set_ForecastBalance(nFirstPriorYear, bucketType, nPeriod6, false, false, false, false, roundType, 0);
                oAccount.Balances.set_ForecastBalance(nFirstPriorYear, bucketType, nPeriod7, false, false, false, false, roundType, 0);
                oAccount.Balances.set_ForecastBalance(nFirstPriorYear, bucketType, nPeriod8, false, false, false, false, roundType, 0);
                oAccount.Balances.set_ForecastBalance(nFirstPriorYear, bucketType, nPeriod9, false, false, false, false, roundType, 0);
                oAccount.Balances.set_ForecastBalance(nFirstPriorYear, bucketType, nPeriod10, false, false, false, false, roundType, 0);
                oAccount.Balances.set_ForecastBalance(nFirstPriorYear, bucketType, nPeriod11, false, false, false, false, roundType, 0);
                oAccount.Balances.set_ForecastBalance(nFirstPriorYear, bucketType, nPeriod12, false, false, false, false, roundType, 0);
                // Only period 12 is zeroed for the second and third prior years. Their other
                // periods keep their values.
                oAccount.Balances.set_ForecastBalance(nSecondPriorYear, bucketType, nPeriod12, false, false, false, false, roundType, 0);
                oAccount.Balances.set_ForecastBalance(nThirdPriorYear, bucketType, nPeriod12, false, false, false, false, roundType, 0);
            }
            finally
            {
                // The finally block closes the working paper whether the updates succeed or throw,
                // and any exception then goes to the caller.
                oClient.Close();
            }
        }
    }
}
