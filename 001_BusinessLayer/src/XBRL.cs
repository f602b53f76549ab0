/*
 * Sends an XBRL document to the validation service as a raw XML request body and saves the reply
 * text to a file. Failures are logged, not thrown, so a caller learns of one only from the log. A
 * failed call also leaves any earlier XBRLValidation.txt in place.
 */
using System;
using System.IO;
using RestSharp;

namespace BusinessLayer
{
    public class XBRL
    {
        /// <summary>
        /// Posts the XBRL file at XBRLVariables.sPath to the validation service at
        /// XBRLVariables.sURL and writes its answer to XBRLValidation.txt in XBRLVariables.sAppPath.
        /// </summary>
        public static void XBRLValidate()
        {
            try
            {
                var client = new RestClient(XBRLVariables.sURL);
                // A timeout of -1 sets no time limit, so a service that never answers blocks the
                // caller.
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddParameter("application/xml", File.ReadAllText(XBRLVariables.sPath), ParameterType.RequestBody);
                IRestResponse response = client.Execute(request);
                // An HTTP error status still counts as Completed, so an error page from the
                // service is written to the file like any other answer.
                if (response.ResponseStatus != ResponseStatus.Completed)
                {
                    SyvoFenImportClass.WriteToLogFile("XBRL validation failed: " + response.ErrorMessage);
                    return;
                }
                // Each successful call overwrites the file's previous contents.
                File.WriteAllText(XBRLVariables.sAppPath + "\\XBRLValidation.txt", response.Content);
            }
            catch (Exception ex)
            {
                SyvoFenImportClass.WriteToLogFile(ex.ToString());
            }
        }
    }
}
