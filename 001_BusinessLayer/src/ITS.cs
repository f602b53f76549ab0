/*
 * Pulls ledger balances from a web service, merges them into one pipe-delimited row per department
 * and account, and loads that file into a SyvoFen client as a trial balance. CreateEndPointTxt
 * writes the endpoint list as name|url lines. ITSImport reads that list, calls GET_APICall once
 * per endpoint, and writes ITSBigImport.txt into the client's script\DataStrings\ITS folder.
 * ImportIntoCW then feeds that file to the client's ASCII import with a fixed layout. Year windows
 * pass through static state in GlobalITSVariables: sDateString records the year-end year, and
 * GET_APICall reads it to build the prior-year date ranges.
 */
using RestSharp;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SyvoFen;
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Linq;

namespace BusinessLayer
{

    /// <summary>
    /// Only static methods. Anything shared between calls lives in GlobalITSVariables and
    /// GlobalVariables, so calls depend on the order in which those values are set.
    /// </summary>
    public class ITS
    {
        /// <summary>
        /// Adds a date query to the endpoint URL based on which data-set suffix it contains, sends
        /// a GET, and returns the body parsed as a JSON object. The date window is read from
        /// GlobalITSVariables, so cyStartYear, cyEndYear and actualEndYear must be set before the
        /// call. Any failure, including a refused status, is logged and rethrown to the caller.
        /// </summary>
        public static JToken GET_APICall(string sURL, string sToken, string sDate, string eDate)
        {
            try
            {
                // Holds sURL with its date query. The client below is built from this value.
                string sURLPath = "";

                // ASCII bytes of the "user:password" pair, which are Base64-encoded below for the
                // HTTP Basic scheme.
                byte[] authBytes = System.Text.ASCIIEncoding.ASCII.GetBytes(sToken);

                RestRequest request;
                IRestResponse response;

                // Current-year endpoint: the window runs from cyStartYear to cyEndYear. ITSImport
                // sets these to 1980 and 3000, which gives ?xSdate=01-Jan-1980&xEdate=31-Dec-3000,
                // so the filter is as wide as those years allow.
                if (sURL.Contains("cyrcurract"))
                {
                    var startDate = "01-Jan-" + GlobalITSVariables.cyStartYear.ToString();
                    var endDate = "31-Dec-" + GlobalITSVariables.cyEndYear.ToString();

                    sURLPath = sURL + "?xSdate=" + startDate + "&xEdate=" + endDate;
                }

                // Prior-year endpoints ask for one calendar year. With actualEndYear 2023, the
                // query is xSdate=01-Jan-2022&xEdate=31-Dec-2022. A priorprior URL also contains
                // "priorcyract" or "priorcyrbudg", so it matches here as well, and the next block
                // then overwrites sURLPath.
                if (sURL.Contains("priorcyract") || sURL.Contains("priorcyrbudg"))
                {
                    var year = GlobalITSVariables.actualEndYear - 1;
                    var startDate = "01-Jan-" + year.ToString();
                    var endDate = "31-Dec-" + year.ToString();

                    sURLPath = sURL + "?xSdate=" + startDate + "&xEdate=" + endDate;
                }

                // This check comes after the prior-year check, so for priorprior URLs its
                // two-years-back window is the one kept: 01-Jan-2021 to 31-Dec-2021 when
                // actualEndYear is 2023.
                if (sURL.Contains("priorpriorcyract") || sURL.Contains("priorpriorcyrbudg"))
                {
                    var year = GlobalITSVariables.actualEndYear - 2;
                    var startDate = "01-Jan-" + year.ToString();
                    var endDate = "31-Dec-" + year.ToString();

                    sURLPath = sURL + "?xSdate=" + startDate + "&xEdate=" + endDate;
                }

                var client = new RestClient(sURLPath);
                client.Timeout = -1;
                request = new RestRequest(Method.GET);

                // ITSImport copies its useCred argument into bUse. When that is true, no
                // Authorization header is sent.
                if (GlobalITSVariables.bUse == false)
                {
                    request.AddHeader("Authorization", "Basic " + Convert.ToBase64String(authBytes));
                }

                // RestSharp's Execute reports transport and HTTP failures through the response
                // instead of throwing, so IsSuccessful decides the outcome here.
                response = client.Execute(request);

                if (response.IsSuccessful)
                {
                    // The body must be a JSON object, and ITSImport reads its "items" array. A
                    // body that is not an object makes Parse throw, which is logged and rethrown
                    // in the same way as a failed status.
                    JObject json = JObject.Parse(response.Content);

                    return json;
                }

                // A refused or failed call ends the import instead of reading as an empty list.
                throw new Exception("ITS request failed: " + (int)response.StatusCode + " " + response.StatusDescription + response.ErrorMessage);

            }
            catch (Exception ex)
            {
                // Logs the full exception text. The bare throw keeps the original stack, and
                // ITSImport's catch turns it into a false result.
                SyvoFenImportClass.WriteToLogFile(ex.ToString());
                throw;
            }



        }




        /// <summary>
        /// Fetches every endpoint listed in Endpoints.txt and merges all returned records into one
        /// row per department-account key. It then writes the rows to ITSBigImport.txt in the
        /// client's ITS folder and returns true. Any exception, including a failed API call, resets
        /// the progress bar to 0 and returns false. Along the way it sets shared state that
        /// GET_APICall and later steps read: bUse, the folder and client paths, and the year
        /// values.
        /// </summary>
        public static bool ITSImport(ProgressBar pBar, string username, string password, bool useCred)
        {
            try
            {
                // Must be set before the first GET_APICall, which reads it to decide whether to
                // send the Basic header.
                GlobalITSVariables.bUse = useCred;

                SyvoFen.CWApplication cwApp = new SyvoFen.CWApplication();

                // Opens the client. Its FilePath and FileName supply the output folder and the
                // stored client path.
                SyvoFen.CWClient oClient = SyvoFenImportClass.CreateoClient(GlobalVariables.sPath, "ITS");

                var fileName = oClient.FileName;

                // The folder ends in a backslash, so file names are appended to it directly.
                // ImportIntoCW appends ITSBigImport.txt to the folder it receives in the same way.
                string sFilePathName = oClient.FilePath + @"script\DataStrings\ITS\";

                try
                {
                    // A failure here is only logged. If the folder still does not exist, the later
                    // delete or write throws and the outer catch returns false.
                    if (!Directory.Exists(sFilePathName))
                    {
                        Directory.CreateDirectory(sFilePathName);
                    }
                }
                catch (Exception ex)
                {
                    SyvoFenImportClass.WriteToLogFile(ex.ToString());
                }



                // Stored in shared globals for use outside this method. ImportIntoCW expects a
                // folder ending in a separator and a client path of this same shape.
                GlobalVariables.ITSFolderPath = sFilePathName;
                GlobalVariables.sClientPath = fileName;

                // The host's program path is the base for both the mapping file and the endpoint
                // list.
                var myProgramPath = cwApp["ProgramPath"];

                //we store the path of the mapping file here
                var ITSMappingPath = (myProgramPath + ("Scripts\\SA IFRS\\HTML\\DirectImport\\ITS2\\3.0\\mappingITSV1.txt"));

                // Maps account numbers to mapped accounts. Each record looks up its account here,
                // and the result becomes the last field of its row.
                var oJToken = SyvoFenImportClass.MscoaLoadAutoAssignJson(ITSMappingPath);

                // Both year strings come from the year-end date. endYear never changes, and
                // startYear is reset from it for each record before the relabeling checks move it.
                var startYear = oClient.ClientProfile.YearEndDate.Year.ToString();
                var endYear = oClient.ClientProfile.YearEndDate.Year.ToString();
                // ToShortDateString follows the current culture. sDateString expects
                // year/month/day with a two-digit month, for example "2023/02/28".
                var endDate = oClient.ClientProfile.YearEndDate.Date.ToShortDateString();
                var startDate = oClient.ClientProfile.YearBeginDate.Date.ToShortDateString();

                // The order matters. Each sDateString call overwrites actualEndYear, so computing
                // eDate second leaves it at the year-end year, which GET_APICall uses for its
                // prior-year windows.
                var sDate = sDateString(startDate);
                var eDate = sDateString(endDate);

                //we store the path of the endpoint mapping file here
                var ITSEndpointPath = (myProgramPath + ("Scripts\\SA IFRS\\HTML\\DirectImport\\ITS2\\3.0\\Endpoints.txt"));

                // One endpoint per line, in the form name|url. File.ReadAllLines also breaks lines
                // on a bare carriage return, which is the separator CreateEndPointTxt writes.
                var ITSEndpointArr = File.ReadAllLines(ITSEndpointPath);

                //this is for updating the progress bar
                pBar.Value = 20;

                // The key is department-account. The value is a 72-field row: finyr, company,
                // department, department description, account number and account description
                // (0-5); then five blocks of balance plus 12 cycles for current actual (6-18),
                // current budget (19-31), prior actual (32-44), prior budget (45-57) and
                // prior-prior actual (58-70); and the mapped account (71).
                Dictionary<string, string> itemsImportDictionary = new Dictionary<string, string>();

                //first delete the file if it already exists
                if (File.Exists(sFilePathName + "ITSBigImport.txt"))
                {
                    // The output file is later opened in append mode, so deleting it here keeps
                    // rows from an earlier run out of the new file.
                    File.Delete(sFilePathName + "ITSBigImport.txt");
                }
                //the token
                string sToken = (username + ":" + password);

                //this is a list containing the endpoint lines
                List<string> DataSetName = new List<string>();
                // Only lines that are exactly empty are dropped. A whitespace-only line is kept,
                // and because it has no '|' part, the split below has no element 1 and throws,
                // which ends the import with false.
                for (int i = 0; i < ITSEndpointArr.Length; i++)
                {
                    //skip the empty lines
                    if (ITSEndpointArr[i].ToString() != "")
                    {
                        DataSetName.Add(ITSEndpointArr[i]);
                    }
                }

                string[] ITSEndpoints = DataSetName.ToArray();
                // Endpoints are fetched and merged in file order. The first endpoint to reach a
                // key creates that key's row and fixes its descriptive fields and number format.
                for (int i = 0; i < ITSEndpoints.Length; i++)
                {
                    //make sure we begin at the right year
                    GlobalITSVariables.cyStartYear = 1980;
                    GlobalITSVariables.cyEndYear = 3000;
                    // A line with no '|' has no element 1, so indexing it throws and the method
                    // returns false.
                    string[] ITSEndpointArrSplit = ITSEndpoints[i].ToString().Split('|');

                    var sURL = ITSEndpointArrSplit[1].ToString().Trim();

                    // An endpoint with an empty url part is skipped without making a call.
                    if (sURL == "")
                    {
                        continue;
                    }

                    // The label before '|' decides which column block its records fill. The checks
                    // below may relabel each record by its own finyr.
                    var sData = ITSEndpointArrSplit[0].ToString().Trim();

                    //============API============
                    startYear = endYear;

                    // One call per endpoint. The body must carry an "items" array; if it does not,
                    // counting it throws. A throw from here leaves the old file deleted and no new
                    // file written, because writing only starts after every endpoint is merged.
                    var json = GET_APICall(sURL, sToken, sDate, eDate);
                    //extract js
                    var js = json["items"];
                    //count the json objects
                    var countJSON = js.Count();

                    // An endpoint that returns no items adds no rows.
                    if (countJSON != 0)
                    {
                        for (int j = 0; j < countJSON; j++)
                        {
                            // startYear and sData are reset for every record because the checks
                            // below change them per record.
                            startYear = endYear;
                            sData = ITSEndpointArrSplit[0].ToString().Trim();
                            // finyr must parse as an integer. If it does not, int.Parse throws and
                            // the whole import returns false.
                            var pYear = json["items"][j]["finyr"].ToString().Trim();
                            // These checks relabel a record by its finyr relative to the year end,
                            // so rows land in the columns for the year they carry, whichever
                            // endpoint returned them. With year end 2023, a prior-year record
                            // whose finyr is 2023 is treated here as current-year data.
                            if (int.Parse(pYear) == int.Parse(startYear) && sData != "currentyractual" && sData != "currentyrbudget")
                            {
                                if (sData == "prioryractual")
                                {
                                    sData = "currentyractual";

                                }
                                if (sData == "prioryrbudget")
                                {
                                    sData = "currentyrbudget";
                                }
                            }
                            // A priorprior record whose finyr is one year before the year end
                            // (2022 for 2023) is relabeled as prior-year data of the same kind,
                            // actual or budget.
                            if (int.Parse(pYear) == int.Parse(startYear) - 1 && sData != "prioryractual" && sData != "prioryrbudget")
                            {
                                if (sData == "priorprioryractual")
                                {
                                    sData = "prioryractual";

                                }
                                if (sData == "priorprioryrbudget")
                                {
                                    sData = "prioryrbudget";
                                }
                                if (sData == "priorprioryractual" || sData == "priorprioryrbudget")
                                {
                                    startYear = (int.Parse(startYear) - 1).ToString();

                                }
                            }
                            // For prior-year labels whose finyr is one year back, startYear drops
                            // to that year so that the startYear == pYear test in the column code
                            // passes. For example, finyr 2022 with year end 2023 sets startYear to
                            // 2022.
                            if (int.Parse(pYear) == int.Parse(startYear) - 1)
                            {
                                if (sData == "prioryractual" || sData == "prioryrbudget")
                                {
                                    startYear = (int.Parse(startYear) - 1).ToString();

                                }
                            }

                            // Prior-prior labels whose finyr is two years back move startYear in
                            // the same way, for example from 2023 to 2021 for finyr 2021.
                            if (int.Parse(pYear) == int.Parse(startYear) - 2)
                            {
                                if (sData == "priorprioryractual" || sData == "priorprioryrbudget")
                                {
                                    startYear = (int.Parse(startYear) - 2).ToString();

                                }
                            }

                            // Every one of these properties must be present on each item. A
                            // missing property gives null, and calling ToString on it throws,
                            // which ends the import with false.
                            var company = json["items"][j]["company"].ToString().Trim();
                            var department = json["items"][j]["departcampusno"].ToString().Trim();
                            var costCenterName = json["items"][j]["departdesc"].ToString().Trim();
                            var accountNumber = json["items"][j]["accno"].ToString().Trim();
                            var accountDesc = json["items"][j]["accdesc"].ToString().Trim();
                            var balance = json["items"][j]["balance"].ToString().Trim();

                            // cycle_1 to cycle_12 fill the twelve period columns of whichever
                            // block the record's label and year select.
                            var CurrYr_Cycle_1 = json["items"][j]["cycle_1"].ToString().Trim();
                            var CurrYr_Cycle_2 = json["items"][j]["cycle_2"].ToString().Trim();
                            var CurrYr_Cycle_3 = json["items"][j]["cycle_3"].ToString().Trim();
                            var CurrYr_Cycle_4 = json["items"][j]["cycle_4"].ToString().Trim();
                            var CurrYr_Cycle_5 = json["items"][j]["cycle_5"].ToString().Trim();
                            var CurrYr_Cycle_6 = json["items"][j]["cycle_6"].ToString().Trim();
                            var CurrYr_Cycle_7 = json["items"][j]["cycle_7"].ToString().Trim();
                            var CurrYr_Cycle_8 = json["items"][j]["cycle_8"].ToString().Trim();
                            var CurrYr_Cycle_9 = json["items"][j]["cycle_9"].ToString().Trim();
                            var CurrYr_Cycle_10 = json["items"][j]["cycle_10"].ToString().Trim();
                            var CurrYr_Cycle_11 = json["items"][j]["cycle_11"].ToString().Trim();
                            var CurrYr_Cycle_12 = json["items"][j]["cycle_12"].ToString().Trim();



                            // Rows are merged on department and account together, so the same
                            // account number in two departments gives two separate rows.
                            var SubaccountNumber = department + "-" + accountNumber;

                            if (SubaccountNumber != "undefined")
                            {

                                // First record for this key: builds the whole row. A block is
                                // filled only when sData names it and startYear equals finyr;
                                // every other block is 0. For example, with year end 2023, a
                                // current-year record with finyr 2022 matches no block and yields
                                // a row of zeros.
                                if (itemsImportDictionary.ContainsKey(SubaccountNumber) == false)
                                {
                                    // A new row stores ConvertStringToDouble results. The update
                                    // branch below stores the trimmed JSON text instead, so a
                                    // row's amounts can mix both forms.
                                    var CurrYrActual_Balance_n = ((sData == "currentyractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(balance) : 0;
                                    var CurrYrActual_1 = ((sData == "currentyractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_1) : 0;
                                    var CurrYrActual_2 = ((sData == "currentyractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_2) : 0;
                                    var CurrYrActual_3 = ((sData == "currentyractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_3) : 0;
                                    var CurrYrActual_4 = ((sData == "currentyractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_4) : 0;
                                    var CurrYrActual_5 = ((sData == "currentyractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_5) : 0;
                                    var CurrYrActual_6 = ((sData == "currentyractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_6) : 0;
                                    var CurrYrActual_7 = ((sData == "currentyractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_7) : 0;
                                    var CurrYrActual_8 = ((sData == "currentyractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_8) : 0;
                                    var CurrYrActual_9 = ((sData == "currentyractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_9) : 0;
                                    var CurrYrActual_10 = ((sData == "currentyractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_10) : 0;
                                    var CurrYrActual_11 = ((sData == "currentyractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_11) : 0;
                                    var CurrYrActual_12 = ((sData == "currentyractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_12) : 0;

                                    var CurrYrBudget_Balance_n = ((sData == "currentyrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(balance) : 0;
                                    var CurrYrBudget_1 = ((sData == "currentyrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_1) : 0;
                                    var CurrYrBudget_2 = ((sData == "currentyrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_2) : 0;
                                    var CurrYrBudget_3 = ((sData == "currentyrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_3) : 0;
                                    var CurrYrBudget_4 = ((sData == "currentyrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_4) : 0;
                                    var CurrYrBudget_5 = ((sData == "currentyrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_5) : 0;
                                    var CurrYrBudget_6 = ((sData == "currentyrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_6) : 0;
                                    var CurrYrBudget_7 = ((sData == "currentyrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_7) : 0;
                                    var CurrYrBudget_8 = ((sData == "currentyrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_8) : 0;
                                    var CurrYrBudget_9 = ((sData == "currentyrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_9) : 0;
                                    var CurrYrBudget_10 = ((sData == "currentyrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_10) : 0;
                                    var CurrYrBudget_11 = ((sData == "currentyrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_11) : 0;
                                    var CurrYrBudget_12 = ((sData == "currentyrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_12) : 0;

                                    var PriorYrActual_Balance_n = ((sData == "prioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(balance) : 0;
                                    var PriorYrActual_1 = ((sData == "prioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_1) : 0;
                                    var PriorYrActual_2 = ((sData == "prioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_2) : 0;
                                    var PriorYrActual_3 = ((sData == "prioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_3) : 0;
                                    var PriorYrActual_4 = ((sData == "prioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_4) : 0;
                                    var PriorYrActual_5 = ((sData == "prioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_5) : 0;
                                    var PriorYrActual_6 = ((sData == "prioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_6) : 0;
                                    var PriorYrActual_7 = ((sData == "prioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_7) : 0;
                                    var PriorYrActual_8 = ((sData == "prioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_8) : 0;
                                    var PriorYrActual_9 = ((sData == "prioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_9) : 0;
                                    var PriorYrActual_10 = ((sData == "prioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_10) : 0;
                                    var PriorYrActual_11 = ((sData == "prioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_11) : 0;
                                    var PriorYrActual_12 = ((sData == "prioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_12) : 0;

                                    var PriorYrBudget_Balance_n = ((sData == "prioryrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(balance) : 0;
                                    var PriorYrBudget_1 = ((sData == "prioryrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_1) : 0;
                                    var PriorYrBudget_2 = ((sData == "prioryrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_2) : 0;
                                    var PriorYrBudget_3 = ((sData == "prioryrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_3) : 0;
                                    var PriorYrBudget_4 = ((sData == "prioryrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_4) : 0;
                                    var PriorYrBudget_5 = ((sData == "prioryrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_5) : 0;
                                    var PriorYrBudget_6 = ((sData == "prioryrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_6) : 0;
                                    var PriorYrBudget_7 = ((sData == "prioryrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_7) : 0;
                                    var PriorYrBudget_8 = ((sData == "prioryrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_8) : 0;
                                    var PriorYrBudget_9 = ((sData == "prioryrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_9) : 0;
                                    var PriorYrBudget_10 = ((sData == "prioryrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_10) : 0;
                                    var PriorYrBudget_11 = ((sData == "prioryrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_11) : 0;
                                    var PriorYrBudget_12 = ((sData == "prioryrbudget") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_12) : 0;

                                    // The only prior-prior block is for actuals, so a record still
                                    // labeled priorprioryrbudget at this point fills no amount
                                    // columns.
                                    var PriorPriorYrActual_Balance_n = ((sData == "priorprioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(balance) : 0;
                                    var PriorPriorYrActual_1 = ((sData == "priorprioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_1) : 0;
                                    var PriorPriorYrActual_2 = ((sData == "priorprioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_2) : 0;
                                    var PriorPriorYrActual_3 = ((sData == "priorprioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_3) : 0;
                                    var PriorPriorYrActual_4 = ((sData == "priorprioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_4) : 0;
                                    var PriorPriorYrActual_5 = ((sData == "priorprioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_5) : 0;
                                    var PriorPriorYrActual_6 = ((sData == "priorprioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_6) : 0;
                                    var PriorPriorYrActual_7 = ((sData == "priorprioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_7) : 0;
                                    var PriorPriorYrActual_8 = ((sData == "priorprioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_8) : 0;
                                    var PriorPriorYrActual_9 = ((sData == "priorprioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_9) : 0;
                                    var PriorPriorYrActual_10 = ((sData == "priorprioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_10) : 0;
                                    var PriorPriorYrActual_11 = ((sData == "priorprioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_11) : 0;
                                    var PriorPriorYrActual_12 = ((sData == "priorprioryractual") && (startYear == pYear)) ? SyvoFenImportClass.ConvertStringToDouble(CurrYr_Cycle_12) : 0;

                                    //look up the mapped account for the account number
                                    var mappedAccount = oJToken.ContainsKey(accountNumber) ? oJToken[accountNumber] : "";

                                    // The field order here must match the layout file that
                                    // ImportIntoCW passes to the import, and also the index
                                    // numbers used in the update branch below. Moving a field
                                    // means changing all three.
                                    var sVar = pYear + "|" + company + "|" + department + "|" + costCenterName + "|" + accountNumber + "|" +
                                    accountDesc + "|" + CurrYrActual_Balance_n + "|" + CurrYrActual_1 + "|" + CurrYrActual_2 + "|" + CurrYrActual_3 + "|" +
                                    CurrYrActual_4 + "|" + CurrYrActual_5 + "|" + CurrYrActual_6 + "|" + CurrYrActual_7 + "|" + CurrYrActual_8 + "|" +
                                    CurrYrActual_9 + "|" + CurrYrActual_10 + "|" + CurrYrActual_11 + "|" + CurrYrActual_12 + "|" +

                                    CurrYrBudget_Balance_n + "|" + CurrYrBudget_1 + "|" + CurrYrBudget_2 + "|" + CurrYrBudget_3 + "|" + CurrYrBudget_4 + "|" +
                                    CurrYrBudget_5 + "|" + CurrYrBudget_6 + "|" + CurrYrBudget_7 + "|" + CurrYrBudget_8 + "|" + CurrYrBudget_9 + "|" +
                                    CurrYrBudget_10 + "|" + CurrYrBudget_11 + "|" + CurrYrBudget_12 + "|" +

                                    PriorYrActual_Balance_n + "|" + PriorYrActual_1 + "|" + PriorYrActual_2 + "|" + PriorYrActual_3 + "|" + PriorYrActual_4 + "|" +
                                    PriorYrActual_5 + "|" + PriorYrActual_6 + "|" + PriorYrActual_7 + "|" + PriorYrActual_8 + "|" + PriorYrActual_9 + "|" +
                                    PriorYrActual_10 + "|" + PriorYrActual_11 + "|" + PriorYrActual_12 + "|" +

                                    PriorYrBudget_Balance_n + "|" + PriorYrBudget_1 + "|" + PriorYrBudget_2 + "|" + PriorYrBudget_3 + "|" + PriorYrBudget_4 + "|" +
                                    PriorYrBudget_5 + "|" + PriorYrBudget_6 + "|" + PriorYrBudget_7 + "|" + PriorYrBudget_8 + "|" + PriorYrBudget_9 + "|" +
                                    PriorYrBudget_10 + "|" + PriorYrBudget_11 + "|" + PriorYrBudget_12 + "|" +

                                    PriorPriorYrActual_Balance_n + "|" + PriorPriorYrActual_1 + "|" + PriorPriorYrActual_2 + "|" + PriorPriorYrActual_3 + "|" + PriorPriorYrActual_4 + "|" +
                                    PriorPriorYrActual_5 + "|" + PriorPriorYrActual_6 + "|" + PriorPriorYrActual_7 + "|" + PriorPriorYrActual_8 + "|" + PriorPriorYrActual_9 + "|" +
                                    PriorPriorYrActual_10 + "|" + PriorPriorYrActual_11 + "|" + PriorPriorYrActual_12 + "|" + mappedAccount;

                                    // Only reached when the key is absent, so Add never meets a
                                    // duplicate key.
                                    itemsImportDictionary.Add(SubaccountNumber, sVar);
                                }
                                else if (itemsImportDictionary.ContainsKey(SubaccountNumber))
                                {
                                    //we extract the existing value, split it, update needed fields, join it and subsquently update the dictionary
                                    var sExistingVar = itemsImportDictionary[SubaccountNumber];
                                    // Indexes 6-70 are the five amount blocks laid out in the add
                                    // branch. Fields 0-5 and the mapped account at 71 keep the
                                    // values from the first record for this key.
                                    var aExistingFields = sExistingVar.Split('|');



                                    // Each slot is overwritten only when this record's label and
                                    // year select its block; otherwise the stored text is kept.
                                    // These are current-actual slots 6-18.
                                    aExistingFields[6] = ((sData == "currentyractual") && (startYear == pYear)) ? balance : aExistingFields[6];
                                    aExistingFields[7] = ((sData == "currentyractual") && (startYear == pYear)) ? CurrYr_Cycle_1 : aExistingFields[7];
                                    aExistingFields[8] = ((sData == "currentyractual") && (startYear == pYear)) ? CurrYr_Cycle_2 : aExistingFields[8];
                                    aExistingFields[9] = ((sData == "currentyractual") && (startYear == pYear)) ? CurrYr_Cycle_3 : aExistingFields[9];
                                    aExistingFields[10] = ((sData == "currentyractual") && (startYear == pYear)) ? CurrYr_Cycle_4 : aExistingFields[10];
                                    aExistingFields[11] = ((sData == "currentyractual") && (startYear == pYear)) ? CurrYr_Cycle_5 : aExistingFields[11];
                                    aExistingFields[12] = ((sData == "currentyractual") && (startYear == pYear)) ? CurrYr_Cycle_6 : aExistingFields[12];
                                    aExistingFields[13] = ((sData == "currentyractual") && (startYear == pYear)) ? CurrYr_Cycle_7 : aExistingFields[13];
                                    aExistingFields[14] = ((sData == "currentyractual") && (startYear == pYear)) ? CurrYr_Cycle_8 : aExistingFields[14];
                                    aExistingFields[15] = ((sData == "currentyractual") && (startYear == pYear)) ? CurrYr_Cycle_9 : aExistingFields[15];
                                    aExistingFields[16] = ((sData == "currentyractual") && (startYear == pYear)) ? CurrYr_Cycle_10 : aExistingFields[16];
                                    aExistingFields[17] = ((sData == "currentyractual") && (startYear == pYear)) ? CurrYr_Cycle_11 : aExistingFields[17];
                                    aExistingFields[18] = ((sData == "currentyractual") && (startYear == pYear)) ? CurrYr_Cycle_12 : aExistingFields[18];

                                    // Current-budget slots 19-31, replaced under the same rule.
                                    aExistingFields[19] = ((sData == "currentyrbudget") && (startYear == pYear)) ? balance : aExistingFields[19];
                                    aExistingFields[20] = ((sData == "currentyrbudget") && (startYear == pYear)) ? CurrYr_Cycle_1 : aExistingFields[20];
                                    aExistingFields[21] = ((sData == "currentyrbudget") && (startYear == pYear)) ? CurrYr_Cycle_2 : aExistingFields[21];
                                    aExistingFields[22] = ((sData == "currentyrbudget") && (startYear == pYear)) ? CurrYr_Cycle_3 : aExistingFields[22];
                                    aExistingFields[23] = ((sData == "currentyrbudget") && (startYear == pYear)) ? CurrYr_Cycle_4 : aExistingFields[23];
                                    aExistingFields[24] = ((sData == "currentyrbudget") && (startYear == pYear)) ? CurrYr_Cycle_5 : aExistingFields[24];
                                    aExistingFields[25] = ((sData == "currentyrbudget") && (startYear == pYear)) ? CurrYr_Cycle_6 : aExistingFields[25];
                                    aExistingFields[26] = ((sData == "currentyrbudget") && (startYear == pYear)) ? CurrYr_Cycle_7 : aExistingFields[26];
                                    aExistingFields[27] = ((sData == "currentyrbudget") && (startYear == pYear)) ? CurrYr_Cycle_8 : aExistingFields[27];
                                    aExistingFields[28] = ((sData == "currentyrbudget") && (startYear == pYear)) ? CurrYr_Cycle_9 : aExistingFields[28];
                                    aExistingFields[29] = ((sData == "currentyrbudget") && (startYear == pYear)) ? CurrYr_Cycle_10 : aExistingFields[29];
                                    aExistingFields[30] = ((sData == "currentyrbudget") && (startYear == pYear)) ? CurrYr_Cycle_11 : aExistingFields[30];
                                    aExistingFields[31] = ((sData == "currentyrbudget") && (startYear == pYear)) ? CurrYr_Cycle_12 : aExistingFields[31];

                                    // Prior-actual slots 32-44. Records reach this block either
                                    // from a prior-year endpoint or after being relabeled from a
                                    // priorprior one.
                                    aExistingFields[32] = ((sData == "prioryractual") && (startYear == pYear)) ? balance : aExistingFields[32];
                                    aExistingFields[33] = ((sData == "prioryractual") && (startYear == pYear)) ? CurrYr_Cycle_1 : aExistingFields[33];
                                    aExistingFields[34] = ((sData == "prioryractual") && (startYear == pYear)) ? CurrYr_Cycle_2 : aExistingFields[34];
                                    aExistingFields[35] = ((sData == "prioryractual") && (startYear == pYear)) ? CurrYr_Cycle_3 : aExistingFields[35];
                                    aExistingFields[36] = ((sData == "prioryractual") && (startYear == pYear)) ? CurrYr_Cycle_4 : aExistingFields[36];
                                    aExistingFields[37] = ((sData == "prioryractual") && (startYear == pYear)) ? CurrYr_Cycle_5 : aExistingFields[37];
                                    aExistingFields[38] = ((sData == "prioryractual") && (startYear == pYear)) ? CurrYr_Cycle_6 : aExistingFields[38];
                                    aExistingFields[39] = ((sData == "prioryractual") && (startYear == pYear)) ? CurrYr_Cycle_7 : aExistingFields[39];
                                    aExistingFields[40] = ((sData == "prioryractual") && (startYear == pYear)) ? CurrYr_Cycle_8 : aExistingFields[40];
                                    aExistingFields[41] = ((sData == "prioryractual") && (startYear == pYear)) ? CurrYr_Cycle_9 : aExistingFields[41];
                                    aExistingFields[42] = ((sData == "prioryractual") && (startYear == pYear)) ? CurrYr_Cycle_10 : aExistingFields[42];
                                    aExistingFields[43] = ((sData == "prioryractual") && (startYear == pYear)) ? CurrYr_Cycle_11 : aExistingFields[43];
                                    aExistingFields[44] = ((sData == "prioryractual") && (startYear == pYear)) ? CurrYr_Cycle_12 : aExistingFields[44];

                                    // Prior-budget slots 45-57.
                                    aExistingFields[45] = ((sData == "prioryrbudget") && (startYear == pYear)) ? balance : aExistingFields[45];
                                    aExistingFields[46] = ((sData == "prioryrbudget") && (startYear == pYear)) ? CurrYr_Cycle_1 : aExistingFields[46];
                                    aExistingFields[47] = ((sData == "prioryrbudget") && (startYear == pYear)) ? CurrYr_Cycle_2 : aExistingFields[47];
                                    aExistingFields[48] = ((sData == "prioryrbudget") && (startYear == pYear)) ? CurrYr_Cycle_3 : aExistingFields[48];
                                    aExistingFields[49] = ((sData == "prioryrbudget") && (startYear == pYear)) ? CurrYr_Cycle_4 : aExistingFields[49];
                                    aExistingFields[50] = ((sData == "prioryrbudget") && (startYear == pYear)) ? CurrYr_Cycle_5 : aExistingFields[50];
                                    aExistingFields[51] = ((sData == "prioryrbudget") && (startYear == pYear)) ? CurrYr_Cycle_6 : aExistingFields[51];
                                    aExistingFields[52] = ((sData == "prioryrbudget") && (startYear == pYear)) ? CurrYr_Cycle_7 : aExistingFields[52];
                                    aExistingFields[53] = ((sData == "prioryrbudget") && (startYear == pYear)) ? CurrYr_Cycle_8 : aExistingFields[53];
                                    aExistingFields[54] = ((sData == "prioryrbudget") && (startYear == pYear)) ? CurrYr_Cycle_9 : aExistingFields[54];
                                    aExistingFields[55] = ((sData == "prioryrbudget") && (startYear == pYear)) ? CurrYr_Cycle_10 : aExistingFields[55];
                                    aExistingFields[56] = ((sData == "prioryrbudget") && (startYear == pYear)) ? CurrYr_Cycle_11 : aExistingFields[56];
                                    aExistingFields[57] = ((sData == "prioryrbudget") && (startYear == pYear)) ? CurrYr_Cycle_12 : aExistingFields[57];

                                    // Prior-prior actual slots 58-70. They only change when
                                    // startYear was moved back two years above.
                                    aExistingFields[58] = ((sData == "priorprioryractual") && (startYear == pYear)) ? balance : aExistingFields[58];
                                    aExistingFields[59] = ((sData == "priorprioryractual") && (startYear == pYear)) ? CurrYr_Cycle_1 : aExistingFields[59];
                                    aExistingFields[60] = ((sData == "priorprioryractual") && (startYear == pYear)) ? CurrYr_Cycle_2 : aExistingFields[60];
                                    aExistingFields[61] = ((sData == "priorprioryractual") && (startYear == pYear)) ? CurrYr_Cycle_3 : aExistingFields[61];
                                    aExistingFields[62] = ((sData == "priorprioryractual") && (startYear == pYear)) ? CurrYr_Cycle_4 : aExistingFields[62];
                                    aExistingFields[63] = ((sData == "priorprioryractual") && (startYear == pYear)) ? CurrYr_Cycle_5 : aExistingFields[63];
                                    aExistingFields[64] = ((sData == "priorprioryractual") && (startYear == pYear)) ? CurrYr_Cycle_6 : aExistingFields[64];
                                    aExistingFields[65] = ((sData == "priorprioryractual") && (startYear == pYear)) ? CurrYr_Cycle_7 : aExistingFields[65];
                                    aExistingFields[66] = ((sData == "priorprioryractual") && (startYear == pYear)) ? CurrYr_Cycle_8 : aExistingFields[66];
                                    aExistingFields[67] = ((sData == "priorprioryractual") && (startYear == pYear)) ? CurrYr_Cycle_9 : aExistingFields[67];
                                    aExistingFields[68] = ((sData == "priorprioryractual") && (startYear == pYear)) ? CurrYr_Cycle_10 : aExistingFields[68];
                                    aExistingFields[69] = ((sData == "priorprioryractual") && (startYear == pYear)) ? CurrYr_Cycle_11 : aExistingFields[69];
                                    aExistingFields[70] = ((sData == "priorprioryractual") && (startYear == pYear)) ? CurrYr_Cycle_12 : aExistingFields[70];

                                    //put the arr back together
                                    sExistingVar = String.Join("|", aExistingFields);

                                    // Stores the rebuilt row under the same key, so for each block
                                    // the latest matching record wins.
                                    itemsImportDictionary[SubaccountNumber] = sExistingVar;

                                }


                            }
                        }
                    }
                }

                //update the progress bar
                pBar.Value = 40;


                //loop through the dictionary and store the values in a txt file
                //this is the master import file
                using (StreamWriter outputFile = new StreamWriter(sFilePathName + "ITSBigImport.txt", true, Encoding.UTF8, 65536))
                {
                    // Rows are written one per line, in the dictionary's enumeration order.
                    // Because the file was deleted above, append mode starts from an empty file.
                    for (int i = 0; i < itemsImportDictionary.ToArray().Length; i++)
                    {
                        string myDc = itemsImportDictionary.ToArray()[i].Value;

                        outputFile.WriteLine(myDc);
                    }
                }

                //update the progress bar
                pBar.Value = 60;


                // True only means the file is written. Loading it into the client is done by
                // ImportIntoCW.
                return true;

            }
            catch (Exception)
            {
                // The exception is not logged here. API failures were already logged by
                // GET_APICall; other errors leave only the reset bar and the false result.
                pBar.Value = 0;
                return false;
            }

        }



        /// <summary>
        /// Loads ITSBigImport.txt from sClientFilePath into the client at sClientPath as
        /// trial-balance data, using ITSBigImportLayout.vtb as the layout. sClientFilePath is
        /// joined directly with the file name, so it must end with a path separator, as the folder
        /// built by ITSImport does. Returns true after the import and also when no import object is
        /// available; any exception returns false.
        /// </summary>
        public static bool ImportIntoCW(string sClientFilePath, string sClientPath, ProgressBar pBar)
        {

            try
            {

                // Blocks the calling thread for five seconds before the client is opened.
                System.Threading.Thread.Sleep(5000);

                SyvoFen.CWApplication cwApp = new SyvoFen.CWApplication();

                SyvoFen.CWClient oClient = SyvoFenImportClass.CreateoClient(sClientPath, "ITS");

                SyvoFen.CWEntity oChildEntity, overifyChildEntity;

                //verify that we have an entity present, if not create one
                int iOrgListCount = oClient.RootEntity.Children.Count;
                // Records whether the placeholder entity below was added here, so that only that
                // entity is removed after the import.
                bool bAddEntity = true;

                // A client with no child entities gets a placeholder before the import. The loop
                // after RunImport finds it by this same abbreviation, so the two strings must
                // match.
                if (iOrgListCount == 0)
                {
                    oChildEntity = oClient.RootEntity.Children.Add();
                    oChildEntity.Abbreviation = "CWA9999DALTAVIK";
                }
                else
                {
                    bAddEntity = false;
                }

                // The layout file is looked for in an "ITS VTB" folder next to this assembly, not
                // in the client or program folders.
                string vtbFile = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\ITS VTB\ITSBigImportLayout.vtb";

                SyvoFen.CWImport oImport = oClient.get_Import(SyvoFen.CWImportPackage.ipASCII);
                var DataFile = (sClientFilePath + @"ITSBigImport.txt");

                // If the client returns no import object, the import is skipped, but the method
                // still sets the bar to 80 and returns true.
                if (oImport != null)
                {
                    oImport.ASCIIDataFile = DataFile;
                    oImport.ASCIILayoutFile = vtbFile;

                    // Only trial-balance components are imported from the data file.
                    oImport.ImportComponents = SyvoFen.CWImportComponents.icTrialBalance;

                    oImport.RunImport();

                    //we remove the newly added if user had no entities
                    if (bAddEntity == true)
                    {
                        iOrgListCount = oClient.RootEntity.Children.Count;
                        // Children is indexed from 1 here. The loop removes the first entity
                        // carrying the placeholder abbreviation and then stops.
                        for (int i = 1; i <= iOrgListCount; i++)
                        {

                            overifyChildEntity = oClient.RootEntity.Children[i];
                            if (overifyChildEntity.Abbreviation == "CWA9999DALTAVIK")
                            {
                                oClient.RootEntity.Children.Remove(overifyChildEntity);
                                overifyChildEntity = null;
                                break;

                            }
                        }
                    }


                    // Refreshes the host UI after the import and any removal.
                    cwApp.UpdateUI();

                    oClient = null;
                    cwApp = null;

                }

                //update the progress bar
                pBar.Value = 80;

                return true;

            }
            catch (Exception)
            {

                // On failure the bar is also set to 80, the same as on success, so only the return
                // value tells the two apart.
                pBar.Value = 80;
                return false;
            }


        }

        //the endpoints
        public static void CreateEndPointTxt(string URL, string PortNr)
        {
            // Appends five name|url lines, one per data set, to the Endpoints.txt that ITSImport
            // reads. Existing lines are kept, so each call adds another five.
            SyvoFen.CWApplication cwApp = new SyvoFen.CWApplication();

            var myProgramPath = cwApp["ProgramPath"];

            // This is the same file ITSImport reads, here reached with forward-slash separators
            // under the program path.
            var EndPath = (myProgramPath + (@"//Scripts//SA IFRS//HTML//DirectImport//ITS2//3.0//Endpoints.txt"));

            if ((URL.Contains("http://")) && (PortNr != ""))
            {
                // Each line ends with a bare carriage return, which File.ReadAllLines treats as a
                // line break. The name before '|' is the label ITSImport uses to pick columns, and
                // the URL suffix is what GET_APICall matches to choose the date window.
                File.AppendAllText(EndPath, "currentyractual|" + URL + ":" + PortNr + "/ords/webrest/syvofen/cyrcurract" + "\r");

                File.AppendAllText(EndPath, "prioryractual|" + URL + ":" + PortNr + "/ords/webrest/syvofen/priorcyract" + "\r");

                File.AppendAllText(EndPath, "priorprioryrbudget|" + URL + ":" + PortNr + "/ords/webrest/syvofen/priorpriorcyrbudg" + "\r");

                File.AppendAllText(EndPath, "priorprioryractual|" + URL + ":" + PortNr + "/ords/webrest/syvofen/priorpriorcyract" + "\r");

                File.AppendAllText(EndPath, "prioryrbudget|" + URL + ":" + PortNr + "/ords/webrest/syvofen/priorcyrbudg" + "\r");

            }
            else
            {
                // The same five data sets as the port branch, in a different order. The order only
                // decides which endpoint first creates each row in ITSImport.
                File.AppendAllText(EndPath, "currentyractual|" + URL + "/ords/webrest/syvofen/cyrcurract" + "\r");

                File.AppendAllText(EndPath, "prioryractual|" + URL + "/ords/webrest/syvofen/priorcyract" + "\r");

                File.AppendAllText(EndPath, "priorprioryractual|" + URL + "/ords/webrest/syvofen/priorpriorcyract" + "\r");

                File.AppendAllText(EndPath, "priorprioryrbudget|" + URL + "/ords/webrest/syvofen/priorpriorcyrbudg" + "\r");

                File.AppendAllText(EndPath, "prioryrbudget|" + URL + "/ords/webrest/syvofen/priorcyrbudg" + "\r");

            }





        }

        /// <summary>
        /// Turns a year/month/day string into day-Mon-year, so "2023/02/28" gives "28-Feb-2023". It
        /// also stores the year in actualEndYear. The input needs at least three '/'-separated
        /// parts, or indexing throws, and the year part must parse as an integer.
        /// </summary>
        public static string sDateString(string sParm)
        {
            var sYear = sParm.Split('/')[0];
            var sMonth = sParm.Split('/')[1];
            var sDay = sParm.Split('/')[2];

            GlobalITSVariables.actualEndYear = int.Parse(sYear);

            // The month must be two digits. A value like "2" or a month name matches no case and
            // returns an empty string, but actualEndYear has already been set by then.
            switch (sMonth)
            {
                case "01":
                    return sDay + "-" + "Jan" + "-" + sYear;
                case "02":
                    return sDay + "-" + "Feb" + "-" + sYear;
                case "03":
                    return sDay + "-" + "Mar" + "-" + sYear;
                case "04":
                    return sDay + "-" + "Apr" + "-" + sYear;
                case "05":
                    return sDay + "-" + "May" + "-" + sYear;
                case "06":
                    return sDay + "-" + "Jun" + "-" + sYear;
                case "07":
                    return sDay + "-" + "Jul" + "-" + sYear;
                case "08":
                    return sDay + "-" + "Aug" + "-" + sYear;
                case "09":
                    return sDay + "-" + "Sep" + "-" + sYear;
                case "10":
                    return sDay + "-" + "Oct" + "-" + sYear;
                case "11":
                    return sDay + "-" + "Nov" + "-" + sYear;
                case "12":
                    return sDay + "-" + "Dec" + "-" + sYear;
                default:
                    return "";


            }


        }
    }
}
