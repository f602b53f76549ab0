using SyvoFen;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace BusinessLayer
{
    /// <summary>
    /// Static workflow that passes all its state between steps through PsVariables and
    /// GlobalVariables, so the methods depend on being called in the order PrivySealMain and then
    /// PrivySealMain2 use.
    /// </summary>
    public class PrivySeal
    {
        #region Methods

        #region Sign_In_Issuer
        /// <summary>
        /// Sign in into Privy Seal
        /// <para> Step 1: Go to URL "https://credentials.api.privyseal.io/v1/auth/agents/signin"</para>
        /// <para> Step 2: Get the Token from the response</para>
        /// </summary>
        /// <param name="authUserName">Username for login</param>
        /// <param name="authUserPword">Password for login</param>
        public static void Sign_In_Issuer(string authUserName, string authUserPword)
        {

            try
            {
                // The body is built from these local values, so the authUserName and authUserPword
                // arguments have no effect on the sign-in.
                string username = "syvofen@example.com";
                string password = "<PASSWORD>";
                var client = new RestClient(GlobalVariables.PrivySealMainURL + GlobalVariables.PrivySealVersionURl + "auth/agents/signin");
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Content-Type", "application/vnd.api+json");
                request.AddHeader("Connection", "keep-alive");
                request.AddHeader("Accept", "*/*");
                request.AddHeader("Accept-Encoding", "gzip,deflate,br");
                // The JSON is built by string concatenation, so a quote or backslash in either
                // value would produce an invalid body.
                request.AddParameter("application/vnd.api+json", "{\r\n  \"email_address\": \"" + username + "\",\r\n  \"password\": \"" + password + "\"\r\n}", ParameterType.RequestBody);
                // The earlier token is dropped first, so after a failed sign-in the later calls
                // are refused instead of running with it.
                PsVariables.sToken = null;
                IRestResponse response = client.Execute(request);
                if (response.IsSuccessful == true)
                {
                    // Reads data.attributes.token; a missing key throws here and ends up in the
                    // catch below, which only logs it.
                    PsVariables.sToken = JObject.Parse(response.Content)["data"]["attributes"]["token"].ToString().Trim();
                }
                // Logs the status code whether or not the call succeeded.
                WriteToLogFile(response.StatusCode.ToString());
            }
            catch (Exception e)
            {
                WriteToLogFile(e.ToString());
            }
        }
        #endregion

        #region Get_Issuer
        /// <summary>
        /// Varifying the Privy Seal account we signed in into by fetching the ID
        /// <para> Step 1: Go to URL "https://credentials.api.privyseal.io/v1/agents/me"</para>
        /// <para> Step 2: Get the ID from the response</para>
        /// </summary>
        /// <param name="authUserName">Username for login</param>
        /// <param name="authUserPword">Password for login</param>
        public static void Get_Issuer(string authUserName, string authUserPword)
        {
            try
            {
                // Needs sToken from Sign_In_Issuer, because the bearer header below is built from
                // it.
                var client = new RestClient(GlobalVariables.PrivySealMainURL + GlobalVariables.PrivySealVersionURl + "agents/me");
                client.Timeout = -1;
                var request = new RestRequest(Method.GET);
                request.AddHeader("Authorization", "Bearer " + PsVariables.sToken);
                request.AddHeader("Content-Type", "application/vnd.api+json");
                request.AddHeader("Connection", "keep-alive");
                request.AddHeader("Accept", "*/*");
                request.AddHeader("Accept-Encoding", "gzip,deflate,br");
                IRestResponse response = client.Execute(request);
                Console.WriteLine(response.Content);
                if (response.IsSuccessful == true)
                {
                    // sID is stored here but none of the later requests in this file use it.
                    PsVariables.sID = JObject.Parse(response.Content)["data"]["id"].ToString().Trim();
                }
                // The whole response body is logged, including on failure.
                WriteToLogFile(response.Content.ToString());
            }
            catch (Exception er)
            {
                WriteToLogFile(er.ToString());
            }
        }
        #endregion

        #region List_Agent_Issuers
        /// <summary>
        /// Get the issuer ID of our Body name
        /// <para> Step 1: Go to URL "https://credentials.api.privyseal.io/v1/agents/me/issuers"</para>
        /// <para> Step 2: Loop true the response till the "slug" = the name of our body</para>
        /// <para>Step 3: Get the ID of the body </para>
        /// </summary>
        /// <param name="authUserName">Username for login</param>
        /// <param name="authUserPword">Password for login</param>
        public static void List_Agent_Issuers(string authUserName, string authUserPword)
        {
            try
            {
                var client = new RestClient(GlobalVariables.PrivySealMainURL + GlobalVariables.PrivySealVersionURl + "agents/me/issuers");
                client.Timeout = -1;
                var request = new RestRequest(Method.GET);
                request.AddHeader("Authorization", "Bearer " + PsVariables.sToken);
                request.AddHeader("Content-Type", "application/vnd.api+json");
                request.AddHeader("Connection", "keep-alive");
                request.AddHeader("Accept", "*/*");
                request.AddHeader("Accept-Encoding", "gzip,deflate,br");
                IRestResponse response = client.Execute(request);
                Console.WriteLine(response.Content);
                if (response.IsSuccessful == true)
                {
                    JObject jobject = JObject.Parse(response.Content);

                    // Count() is evaluated on every pass, and an empty data array leaves
                    // sListIssuer unchanged.
                    for (int i = 0; i < jobject["data"].Count(); i++)
                    {
                        // Only the configured name is lowercased; the slug is trimmed but its case
                        // is kept, so a slug with capitals never matches.
                        if (jobject["data"][i]["attributes"]["slug"].ToString().Trim() == GlobalVariables.PrivySealRegulatoryBody.ToLower())
                        {
                            // The first match wins; with no match, sListIssuer keeps its earlier
                            // value and the URLs after this point use it.
                            PsVariables.sListIssuer = jobject["data"][i]["id"].ToString().Trim();
                            break;
                        }
                    }
                }

            }
            catch (Exception er)
            {
                WriteToLogFile(er.ToString());
            }
        }
        #endregion

        #region Get_ListCredentials
        /// <summary>
        /// <para>Get the credential ID of the specific client</para>
        /// <para> Step 1: Go to URL "https://credentials.api.privyseal.io/v1/agent/issuers/{ID of body}/credentials"</para>
        /// <para> Step 2: Loop true until we find the slug "certificate-of-registration"</para>
        /// <para> Step 3: Get the ID of from the credentials array</para>
        /// </summary>
        /// <param name="authUserName">Username for login</param>
        /// <param name="authUserPword">Password for login</param>
        public static void Get_ListCredentials(string authUserName, string authUserPword)
        {
            try
            {
                // Goes under "agent/issuers", singular, unlike the "agents/me" paths above; needs
                // sListIssuer from List_Agent_Issuers.
                var client = new RestClient(GlobalVariables.PrivySealMainURL + GlobalVariables.PrivySealVersionURl + "agent/issuers/" + PsVariables.sListIssuer + "/credentials");
                client.Timeout = -1;
                var request = new RestRequest(Method.GET);
                request.AddHeader("Authorization", "Bearer " + PsVariables.sToken);
                request.AddHeader("Content-Type", "application/vnd.api+json");
                request.AddHeader("Connection", "keep-alive");
                request.AddHeader("Accept", "*/*");
                request.AddHeader("Accept-Encoding", "gzip,deflate,br");
                IRestResponse response = client.Execute(request);
                Console.WriteLine(response.Content);
                if (response.IsSuccessful == true)
                {
                    JObject jobject = JObject.Parse(response.Content);
                    for (int i = 0; i < jobject["data"].Count(); i++)
                    {
                        // Only the first credential whose slug is certificate-of-registration is
                        // used.
                        if (jobject["data"][i]["attributes"]["slug"].ToString().Trim() == "certificate-of-registration")
                        {
                            PsVariables.credentials_ID = jobject["data"][i]["id"].ToString().Trim();
                            break;
                        }
                    }
                }

            }
            catch (Exception er)
            {
                WriteToLogFile(er.ToString());
            }
        }
        #endregion

        #region Get_ListHoldingEmailAddress
        /// <summary>
        /// <para>Get the holding ID of the specific client (membership number) from the api call</para>
        /// <para> Step 1: Go to URL "https://credentials.api.privyseal.io/v1/agent/issuers/{ID of body}/credentials/{ID of credential}/holdings/email_addresses/{email address Of Client}"</para>
        /// <para> Step 2: Loop through the credential ID to see if it matches</para>
        /// <para>Step 3: When it does get thehold & membership number</para>
        /// <para>Step 4: When the membership number matches, get holding ID</para>
        /// </summary>
        /// <param name="authUserName">Username for login</param>
        /// <param name="authUserPword">Password for login</param>
        public static void Get_ListHoldingEmailAddress(string authUserName, string authUserPword)
        {
            try
            {
                string usrtext = GlobalVariables.PrivySealUsrName;
                // The email address is appended to the path as it is, with no URL escaping.
                var client = new RestClient(GlobalVariables.PrivySealMainURL + GlobalVariables.PrivySealVersionURl + "agent/issuers/" + PsVariables.sListIssuer + "/credentials/" + PsVariables.credentials_ID + "/holdings/email_addresses/" + usrtext);
                client.Timeout = -1;
                var request = new RestRequest(Method.GET);
                request.AddHeader("Authorization", "Bearer " + PsVariables.sToken);
                request.AddHeader("Content-Type", "application/vnd.api+json");
                request.AddHeader("Connection", "keep-alive");
                request.AddHeader("Accept", "*/*");
                request.AddHeader("Accept-Encoding", "gzip,deflate,br");
                IRestResponse response = client.Execute(request);
                Console.WriteLine(response.Content);
                if (response.IsSuccessful == true)
                {
                    JObject jobject = JObject.Parse(response.Content);
                    // Walks data and included by the same index, so included needs at least as
                    // many entries as data or the indexing throws and the catch logs it.
                    for (int i = 0; i < jobject["data"].Count(); i++)
                    {
                        var credential = jobject["data"][i]["attributes"]["credential_id"].ToString().Trim();
                        var membershipNumber = jobject["included"][i]["attributes"]["name"].ToString().Trim();
                        // There is no break, so when several holdings match, the last one wins.
                        if (credential == PsVariables.credentials_ID)
                        {
                            PsVariables.holding_ID = jobject["data"][i]["id"].ToString().Trim();
                        }
                        // Keeps the value of the last included entry named membership_number. The
                        // match on credential_id and this value are set independently; no check
                        // links them.
                        if (membershipNumber == "membership_number")
                        {
                            GlobalVariables.memberNrCompare = jobject["included"][i]["attributes"]["value"].ToString().Trim();
                        }
                    }
                }

            }
            catch (Exception er)
            {
                WriteToLogFile(er.ToString());
            }
        }
        #endregion

        #region Get_ClientPath

        public static void Get_ClientPath(string username, string password)
        {
            try
            {
                // Creates the working-papers application; a failure here
                // leaves sClientPath unchanged.
                var app = new CWApplication();
                string csPath = PsVariables.sPath;
                // Opens the client file at sPath with the credentials in the settings; FilePath
                // becomes the folder prefix for every download.
                var connection = app.Clients.Open(csPath, ConfigurationManager.AppSettings["SyvoFenUser"], ConfigurationManager.AppSettings["SyvoFenPassword"]);
                PsVariables.sClientPath = connection.FilePath;
            }
            catch (Exception er)
            {
                WriteToLogFile(er.ToString());
            }
        }
        #endregion

        #region Get_HoldingSealImage
        /// <summary>
        /// <para>Variifing the client email address and member number and getting their respective holding to get the secified client seal png image</para>
        /// <para> Step 1: Go to URL "https://seals.prod.privyseal.io/{holding ID}"</para>
        /// <para> Step 2: From respose screen shot respective client holding ID in the path</para>
        /// </summary>
        /// <param name="authUserName">Username for login</param>
        /// <param name="authUserPword">Password for login</param>
        public static void Get_HoldingSealImage(string authUserName, string authUserPword)
        {
            try
            {
                // The target path is a plain concatenation, so sClientPath has to end with a
                // separator.
                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadFile("https://seals.prod.privyseal.io/" + PsVariables.holding_ID, PsVariables.sClientPath + PsVariables.sPng);
                }
            }
            catch (Exception er)
            {
                WriteToLogFile(er.ToString());
            }
        }
        #endregion

        #region Get_HoldingQRCode
        /// <summary>
        /// <para>Variifing the client email address and member number and getting their respective holding to get the secified client seal QR-Code</para>
        /// <para> Step 1: Go to URL "https://seals.prod.privyseal.io/qrcode/{holding ID}"</para>
        /// <para> Step 2: From respose screen shot respective client holding ID in the path</para>
        /// </summary>
        /// <param name="authUserName">Username for login</param>
        /// <param name="authUserPword">Password for login</param>

        public static void Get_HoldingQRCode(string authUserName, string authUserPword)
        {
            try
            {
                // Saved under the sSvg name; the QR endpoint is on the seals host, not the
                // credentials API.
                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadFile("https://seals.prod.privyseal.io/qrcode/" + PsVariables.holding_ID, PsVariables.sClientPath + PsVariables.sSvg);
                }
            }
            catch (Exception er)
            {
                WriteToLogFile(er.ToString());
            }
        }
        #endregion

        #region Get_HoldingCredentialPDF
        /// <summary>
        /// <para>Variifing the client email address and member number and getting their respective holding to get the secified client credential PDF</para>
        /// <para> Step 1: Go to URL "https://credentials.prod.privyseal.io/{holding ID}?type=pdf"</para>
        /// <para> Step 2: From respose screen shot respective client holding ID in the path</para>
        /// </summary>
        /// <param name="authUserName">Username for login</param>
        /// <param name="authUserPword">Password for login</param>
        public static void Get_HoldingCredentialPDF(string authUserName, string authUserPword)
        {
            try
            {
                // This is the only download that uses the credentials host with a type=pdf query.
                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadFile("https://credentials.prod.privyseal.io/" + PsVariables.holding_ID + "?type=pdf", PsVariables.sClientPath + PsVariables.sPdf);
                }
            }
            catch (Exception er)
            {
                WriteToLogFile(er.ToString());
            }
        }
        #endregion

        #region Get_ListHolding
        /// <summary>
        /// <para>Get the holding ID from one of the 2 api calls it fetches several holding ID's in the JSON response</para>
        /// <para> Step 1: Go to URL "https://credentials.api.privyseal.io/v1/agent/issuers/{ID of body}/credentials/{ID of credential}/holdings"</para>
        /// <para> Step 2: Loop until the ID of the credential is found</para>
        /// <para> Step 3: Get the holding id of everything in that loop</para>
        /// </summary>
        /// <param name="authUserName">Username for login</param>
        /// <param name="authUserPword">Password for login</param>
        public static void Get_ListHolding(string authUserName, string authUserPword)
        {
            try
            {
                var client = new RestClient(GlobalVariables.PrivySealMainURL + GlobalVariables.PrivySealVersionURl + "agent/issuers/" + PsVariables.sListIssuer + "/credentials/" + PsVariables.credentials_ID + "/holdings");
                client.Timeout = -1;
                var request = new RestRequest(Method.GET);
                request.AddHeader("Authorization", "Bearer " + PsVariables.sToken);
                request.AddHeader("Content-Type", "application/vnd.api+json");
                request.AddHeader("Connection", "keep-alive");
                request.AddHeader("Accept", "*/*");
                request.AddHeader("Accept-Encoding", "gzip,deflate,br");
                IRestResponse response = client.Execute(request);
                Console.WriteLine(response.Content);
                if (response.IsSuccessful == true)
                {
                    JObject jobject = JObject.Parse(response.Content);
                    // This fallback picks the first holding for the credential, which is not
                    // necessarily the one for the client's email.
                    for (int i = 0; i < jobject["data"].Count(); i++)
                    {
                        var credID = jobject["data"][i]["attributes"]["credential_id"].ToString().Trim();
                        if (credID == PsVariables.credentials_ID)
                        {
                            PsVariables.holding_ID = jobject["data"][i]["id"].ToString().Trim();
                            break;
                        }
                    }
                }

            }
            catch (Exception er)
            {
                WriteToLogFile(er.ToString());
            }
        }
        #endregion

        #region Main
        /// <summary>
        /// All the steps to collate ID's 
        /// <para> Step 1: Sign_In_Issuer();</para>
        /// <para> Step 2: Get_Issuer();</para>
        /// <para> Step 3: List_Agent_Issuers();</para>
        /// <para> Step 4: Get_ListCredentials();</para>
        /// <para> Step 5: Get_ListHoldingEmailAddress();</para>
        /// <para> Step 6: Get_ListHolding();</para>
        /// </summary>
        /// <param name="authUserName">Username for login</param>
        /// <param name="authUserPword">Password for login</param>
        public static void PrivySealMain(string authUserName, string authUserPword)
        {

            try
            {
                // Empty arguments are passed on purpose, because none of the steps read their
                // parameters.
                Sign_In_Issuer("", "");
                Get_Issuer("", "");
                List_Agent_Issuers("", "");
                Get_ListCredentials("", "");
                Get_ListHoldingEmailAddress("", "");
                // Falls back only when step 5 found no holding. "undefined" is handled as if it
                // were empty.
                if (PsVariables.holding_ID == "" || PsVariables.holding_ID == null || PsVariables.holding_ID == "undefined")
                {
                    Get_ListHolding("", "");
                }
            }
            catch (Exception er)
            {
                WriteToLogFile(er.ToString());
            }
        }
        /// <summary>
        /// Collates and stores images and PDF
        /// <para> Step 1: Get_HoldingSealImage();</para>
        /// <para> Step 2: Get_HoldingQRCode();</para>
        /// <para> Step 3: Get_HoldingCredentialPDF();</para>
        /// </summary>
        /// <param name="authUserName">Username for login</param>
        /// <param name="authUserPword">Password for login</param>
        public static void PrivySealMain2(string authUserName, string authUserPword)
        {
            try
            {
                // Resolves the client folder first, because all three downloads write into
                // sClientPath.
                Get_ClientPath("", "");
                // Files from an earlier run are removed first, so only this run's downloads pass
                // the check below.
                File.Delete(PsVariables.sClientPath + PsVariables.sPng);
                File.Delete(PsVariables.sClientPath + PsVariables.sSvg);
                File.Delete(PsVariables.sClientPath + PsVariables.sPdf);
                Get_HoldingSealImage("", "");
                Get_HoldingQRCode("", "");
                Get_HoldingCredentialPDF("", "");
                if (File.Exists(PsVariables.sClientPath + PsVariables.sPng) && File.Exists(PsVariables.sClientPath + PsVariables.sSvg) && File.Exists(PsVariables.sClientPath + PsVariables.sPdf))
                {
                    // Done.txt sits next to the executing assembly and is created on both
                    // branches, so it marks completion, not success.
                    File.Create(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + "Done.txt").Close();
                }
                else
                {
                    // The same message is shown whichever of the three files is missing.
                    MessageBox.Show("Cannot download QR code for the specified email account");
                    File.Create(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + "Done.txt").Close();
                }
            }
            catch (Exception er)
            {
                WriteToLogFile(er.ToString());
            }
        }
        #endregion

        #region WriteToLog
        /// <summary>
        /// Appends one timestamped line per call to a fixed path, creating the folder first when it
        /// does not exist.
        /// </summary>
        public static void WriteToLogFile(string status)
        {
            string folderpath = @"C:\Temp\LogFile.txt";
            string myDocuments = @"C:\Temp\";
            if (Directory.Exists(myDocuments))
            {
                File.AppendAllText(folderpath, System.DateTime.Now.ToString() + " :   " + status + "\r\n");
            }
            else
            {
                Directory.CreateDirectory(myDocuments);
                File.AppendAllText(folderpath, System.DateTime.Now.ToString() + " :   " + status + "\r\n");
            }
        }
        #endregion
        #endregion
    }
}
