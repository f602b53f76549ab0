// Stand-in for the REST services the import centre calls, which can't be had here: VESTA's
// configuration API, ITS's ORDS endpoints, the PrivySeal API and its three downloads, and the XBRL
// validator. One HttpListener on 127.0.0.1:<port>; every answer is computed from the JSON files in
// <data folder> (vesta.json, its.json, privyseal.json and privyseal/<holding>.<png|svg|pdf>), read
// at each request, and from the request itself. Usage: mono Services.exe <port> <data folder>
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace Services
{
    public class Program
    {
        private static string sData;

        public static void Main(string[] args)
        {
            sData = args[1];
            HttpListener oListener = new HttpListener();
            oListener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            oListener.Start();
            Console.WriteLine("listening");
            while (true)
            {
                HttpListenerContext oContext = oListener.GetContext();
                try
                {
                    Answer(oContext);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    Send(oContext, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
                }
            }
        }

        private static void Send(HttpListenerContext oContext, int iStatus, string sType, byte[] aBody)
        {
            oContext.Response.StatusCode = iStatus;
            oContext.Response.ContentType = sType;
            oContext.Response.ContentLength64 = aBody.Length;
            oContext.Response.OutputStream.Write(aBody, 0, aBody.Length);
            oContext.Response.OutputStream.Close();
        }

        private static void Json(HttpListenerContext oContext, int iStatus, JToken oBody)
        {
            Send(oContext, iStatus, "application/json", Encoding.UTF8.GetBytes(oBody.ToString()));
        }

        private static JObject Load(string sName)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(sData, sName)));
        }

        private static void Answer(HttpListenerContext oContext)
        {
            HttpListenerRequest oRequest = oContext.Request;
            string[] aPath = oRequest.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            string sBody = new StreamReader(oRequest.InputStream, Encoding.UTF8).ReadToEnd();
            switch (aPath[0])
            {
                case "vesta":
                    Vesta(oContext, aPath.Last());
                    break;
                case "ords":
                    Its(oContext, aPath.Last());
                    break;
                case "privyseal":
                    PrivySeal(oContext, aPath.Skip(1).ToArray(), sBody);
                    break;
                case "seals":
                case "credentials":
                    Download(oContext, aPath);
                    break;
                case "xbrl":
                    Xbrl(oContext, sBody);
                    break;
                default:
                    Send(oContext, 404, "text/plain", new byte[0]);
                    break;
            }
        }

        // GET /vesta/<anything>/<token>: the configuration of a known token, else an error.
        private static void Vesta(HttpListenerContext oContext, string sToken)
        {
            JToken oConfig = Load("vesta.json")[sToken];
            if (oConfig == null)
            {
                Json(oContext, 200, new JObject { ["ErrorCode"] = "401", ["ErrorMessage"] = "Unknown token", ["Results"] = new JArray() });
                return;
            }
            Json(oContext, 200, new JObject { ["ErrorCode"] = "", ["ErrorMessage"] = "", ["Results"] = new JArray(oConfig) });
        }

        // GET /ords/webrest/syvofen/<endpoint>?xSdate=dd-Mon-yyyy&xEdate=dd-Mon-yyyy with Basic credentials.
        private static void Its(HttpListenerContext oContext, string sEndpoint)
        {
            JObject oIts = Load("its.json");
            string sAuth = oContext.Request.Headers["Authorization"] ?? "";
            string sUser = sAuth.StartsWith("Basic ") ? Encoding.ASCII.GetString(Convert.FromBase64String(sAuth.Substring(6))) : "";
            if (!oIts["users"].Any(u => (string)u == sUser))
            {
                Send(oContext, 401, "text/plain", Encoding.UTF8.GetBytes("Unauthorized"));
                return;
            }
            int iFrom = DateTime.ParseExact(oContext.Request.QueryString["xSdate"], "dd-MMM-yyyy", CultureInfo.InvariantCulture).Year;
            int iTo = DateTime.ParseExact(oContext.Request.QueryString["xEdate"], "dd-MMM-yyyy", CultureInfo.InvariantCulture).Year;
            JArray aRows = (JArray)oIts["endpoints"][sEndpoint] ?? new JArray();
            Json(oContext, 200, new JObject { ["items"] = new JArray(aRows.Where(r => (int)r["finyr"] >= iFrom && (int)r["finyr"] <= iTo)) });
        }

        // The PrivySeal API under /privyseal/<version>/.
        private static void PrivySeal(HttpListenerContext oContext, string[] aPath, string sBody)
        {
            JObject oSeal = Load("privyseal.json");
            string sRoute = string.Join("/", aPath.Skip(1));
            if (sRoute == "auth/agents/signin")
            {
                JObject oLogin = JObject.Parse(sBody);
                JToken oAgent = oSeal["agents"].FirstOrDefault(a => (string)a["email"] == (string)oLogin["email_address"] && (string)a["password"] == (string)oLogin["password"]);
                if (oAgent == null)
                {
                    Json(oContext, 401, new JObject { ["errors"] = new JArray("Invalid email address or password") });
                    return;
                }
                Json(oContext, 200, new JObject { ["data"] = new JObject { ["attributes"] = new JObject { ["token"] = oAgent["token"] } } });
                return;
            }
            string sAuth = oContext.Request.Headers["Authorization"] ?? "";
            JToken oMe = oSeal["agents"].FirstOrDefault(a => "Bearer " + (string)a["token"] == sAuth);
            if (oMe == null)
            {
                Json(oContext, 401, new JObject { ["errors"] = new JArray("Invalid token") });
                return;
            }
            if (sRoute == "agents/me")
            {
                Json(oContext, 200, new JObject { ["data"] = new JObject { ["id"] = oMe["id"] } });
            }
            else if (sRoute == "agents/me/issuers")
            {
                Json(oContext, 200, new JObject { ["data"] = new JArray(oSeal["issuers"].Select(i => new JObject { ["id"] = i["id"], ["attributes"] = new JObject { ["slug"] = i["slug"] } })) });
            }
            else if (aPath.Length == 5 && aPath[1] == "agent" && aPath[4] == "credentials")
            {
                Json(oContext, 200, new JObject { ["data"] = new JArray(oSeal["credentials"].Where(c => (string)c["issuer"] == aPath[3]).Select(c => new JObject { ["id"] = c["id"], ["attributes"] = new JObject { ["slug"] = c["slug"] } })) });
            }
            else if (aPath.Length >= 7 && aPath[1] == "agent" && aPath[6] == "holdings")
            {
                var aHoldings = oSeal["holdings"].Where(h => (string)h["credential"] == aPath[5] && (aPath.Length < 9 || (string)h["email"] == aPath[8])).ToList();
                Json(oContext, 200, new JObject
                {
                    ["data"] = new JArray(aHoldings.Select(h => new JObject { ["id"] = h["id"], ["attributes"] = new JObject { ["credential_id"] = h["credential"] } })),
                    ["included"] = new JArray(aHoldings.Select(h => new JObject { ["attributes"] = new JObject { ["name"] = "membership_number", ["value"] = h["membership_number"] } }))
                });
            }
            else
            {
                Json(oContext, 404, new JObject { ["errors"] = new JArray("Not found") });
            }
        }

        // The holding's files: /seals/<holding> (PNG), /seals/qrcode/<holding> (SVG) and
        // /credentials/<holding>?type=pdf (PDF).
        private static void Download(HttpListenerContext oContext, string[] aPath)
        {
            string sExt = aPath[0] == "credentials" ? (oContext.Request.QueryString["type"] == "pdf" ? "pdf" : "") : aPath.Length == 3 && aPath[1] == "qrcode" ? "svg" : "png";
            string sFile = Path.Combine(sData, "privyseal", aPath.Last() + "." + sExt);
            if (!File.Exists(sFile))
            {
                Send(oContext, 404, "text/plain", new byte[0]);
                return;
            }
            Send(oContext, 200, sExt == "svg" ? "image/svg+xml" : sExt == "pdf" ? "application/pdf" : "image/png", File.ReadAllBytes(sFile));
        }

        // POST /xbrl/...: whether the document is well-formed XML with an xbrl root element.
        private static void Xbrl(HttpListenerContext oContext, string sBody)
        {
            string sAnswer;
            try
            {
                XmlDocument oDoc = new XmlDocument();
                oDoc.LoadXml(sBody);
                // This only checks the root element's name. It does no schema or taxonomy checks,
                // which an XBRL validator would do.
                sAnswer = oDoc.DocumentElement.LocalName == "xbrl" ? "Valid: well-formed XBRL instance" : "Invalid: the root element is " + oDoc.DocumentElement.LocalName + ", not xbrl";
            }
            catch (XmlException ex)
            {
                sAnswer = "Invalid: " + ex.Message;
            }
            Send(oContext, 200, "text/plain", Encoding.UTF8.GetBytes(sAnswer));
        }
    }
}
