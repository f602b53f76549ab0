/*
 * Tests the web-facing imports against two helper processes that ServicesFixture starts once for
 * the whole services collection. One is an HTTP service serving a private copy of
 * tests/data/services; the other is a SQL Server front end for PostgreSQL. ServicesTests drives
 * the ITS, PrivySeal, XBRL and Vesta code through their forms or entry points and reads the files
 * and client lines they leave. The data copy is writable, so tokens a test adds to vesta.json stay
 * there for every later test in the collection. WebRequest prefixes route the seal download hosts
 * to the local service.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using BusinessLayer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs stubs/Services on 127.0.0.1:5080 with a copy of tests/data/services, and stubs/SqlServer
    /// on 127.0.0.1:14330 in front of the PostgreSQL databases that tests/run.sh loads.
    /// </summary>
    public class ServicesFixture : IDisposable
    {
        public const string sURL = "http://127.0.0.1:5080/";
        public const string sSqlServer = "127.0.0.1,14330";
        /// <summary>
        /// A fresh copy per fixture, so edits to vesta.json never touch the source data folder.
        /// </summary>
        public readonly string sData = Helpers.NewFolder();
        private readonly Process oService, oSqlServer;

        public ServicesFixture()
        {
            Helpers.CopyFolder(AppDomain.CurrentDomain.BaseDirectory + "/data/services", sData);
            // UseShellExecute is false so standard output can be redirected; the working directory
            // is the test output folder that holds Services.exe.
            oService = Process.Start(new ProcessStartInfo("mono", "Services.exe 5080 \"" + sData + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
            // Blocks until the service prints its first line, which the fixture takes as ready;
            // without this wait, the first test could connect before the port is open.
            oService.StandardOutput.ReadLine();
            oSqlServer = Process.Start(new ProcessStartInfo("mono", "SqlServer.exe 14330 \"Host=127.0.0.1;Port=5432\" postgres")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            });
            // Same readiness wait for the SQL front end.
            oSqlServer.StandardOutput.ReadLine();
            // After registration, WebRequest.Create for any address starting with this prefix goes
            // through LocalRoute instead of the network.
            WebRequest.RegisterPrefix("https://seals.prod.privyseal.io/", new LocalRoute());
            WebRequest.RegisterPrefix("https://credentials.prod.privyseal.io/", new LocalRoute());
        }

        public void Dispose()
        {
            // Both processes are killed so their ports are free for the next run.
            oService.Kill();
            oSqlServer.Kill();
        }

        /// <summary>Sends PrivySeal's download hosts to the stand-in, under a folder named after the host.</summary>
        private class LocalRoute : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                // Keeps the path and query and puts the host's first label in front: a request for
                // /a.png on the seals host becomes sURL + seals/a.png.
                return WebRequest.CreateDefault(new Uri(sURL + uri.Host.Split('.')[0] + uri.PathAndQuery));
            }
        }
    }

    /// <summary>
    /// xUnit creates one ServicesFixture for all classes marked [Collection("services")] and
    /// disposes it after the last of them.
    /// </summary>
    [CollectionDefinition("services")]
    public class ServicesCollection : ICollectionFixture<ServicesFixture> { }

    [Collection("services")]
    public class ServicesTests
    {
        private readonly ServicesFixture oServices;

        public ServicesTests(ServicesFixture fixture)
        {
            oServices = fixture;
        }

        private static T Control<T>(Form oForm, string sName) where T : Control
        {
            // Finds a control by Name among the form's direct children only; the indexer gives
            // null when no control has that name, and the cast throws if the type differs.
            return (T)oForm.Controls[sName];
        }

        private static string NewProgramPath()
        {
            // Copies data/ProgramPath to a fresh folder and points SYVOFEN_PROGRAMPATH at it, so
            // files written under the program path land in the temporary copy.
            string sPath = Helpers.NewFolder();
            Helpers.CopyFolder(AppDomain.CurrentDomain.BaseDirectory + "/data/ProgramPath", sPath);
            Environment.SetEnvironmentVariable("SYVOFEN_PROGRAMPATH", sPath);
            return sPath;
        }

        private static string ItsImport(string sClient, string sUser, string sPassword)
        {
            using (ITSLogin oLogin = new ITSLogin())
            {
                // Shown so the controls exist and can be selected, which PerformClick needs before
                // it raises Click.
                oLogin.Show();
                Control<TextBox>(oLogin, "txtUserName").Text = sUser;
                Control<TextBox>(oLogin, "txtPassword").Text = sPassword;
                Control<Button>(oLogin, "btnImport").PerformClick();
                // Returns the status label after the click; the tests expect Import completed or
                // Import failed.
                return Control<Label>(oLogin, "lblStatus").Text;
            }
        }

        [Fact]
        public void ItsSetWritesTheEndpointsAndItsImportsTheirItems()
        {
            CultureInfo oCulture = Thread.CurrentThread.CurrentCulture;
            // The culture is switched to en-ZA for the run and restored in finally, so later tests
            // on this thread keep the old culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-ZA");
            try
            {
                string sProgramPath = NewProgramPath();
                string sDir = Helpers.NewFolder();
                string sClient = Helpers.NewClient(sDir);
                // The forms read the client path from GlobalVariables.sPath.
                GlobalVariables.sPath = sClient;

                using (ITSEndpointConfig oConfig = new ITSEndpointConfig())
                {
                    oConfig.Show();
                    Control<TextBox>(oConfig, "txtURL").Text = "http://127.0.0.1";
                    Control<TextBox>(oConfig, "txtPort").Text = "5080";
                    // Saving should write Endpoints.txt under the program path, joining URL and
                    // port with fixed paths, and set ITSTxtResult.
                    Control<Button>(oConfig, "btnSave").PerformClick();
                }
                Assert.True(GlobalVariables.ITSTxtResult);
                string sEndpoints = File.ReadAllText(sProgramPath + "Scripts/SA IFRS/HTML/DirectImport/ITS2/3.0/Endpoints.txt");
                Assert.Contains("currentyractual|http://127.0.0.1:5080/ords/webrest/syvofen/cyrcurract", sEndpoints);
                Assert.Contains("priorprioryractual|http://127.0.0.1:5080/ords/webrest/syvofen/priorpriorcyract", sEndpoints);

                Assert.Equal("Import completed", ItsImport(sClient, "itsuser", "itspass"));
                // One line is expected; its first eight fields, field 32 and the last field are
                // checked against the service's data.
                string[] aLine = File.ReadAllLines(sDir + "script/DataStrings/ITS/ITSBigImport.txt").Single().Split('|');
                Assert.Equal(new[] { "2021", "01", "D10", "Finance", "1000", "Cash", "1200", "100" }, aLine.Take(8));
                Assert.Equal("600", aLine[32]);
                Assert.Equal("CASH01", aLine.Last());
                Assert.Single(Helpers.Lines(sClient, "ImportLine"));
                // No Entity lines are expected to be added to the client.
                Assert.Empty(Helpers.Lines(sClient, "Entity"));

                string sOther = Helpers.NewClient(Helpers.NewFolder());
                GlobalVariables.sPath = sOther;
                // A wrong password gives Import failed and leaves the second client without
                // ImportLines.
                Assert.Equal("Import failed", ItsImport(sOther, "itsuser", "wrong"));
                Assert.Empty(Helpers.Lines(sOther, "ImportLine"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = oCulture;
            }
        }

        [Fact]
        public void PrivySealSavesTheSealOnlyForTheMatchingNumber()
        {
            string sDir = Helpers.NewFolder();
            PsVariables.sPath = Helpers.NewClient(sDir);
            PsVariables.sPng = "seal.png";
            PsVariables.sSvg = "qr.svg";
            PsVariables.sPdf = "credential.pdf";
            // Done.txt sits beside the assembly holding PrivySeal; it is deleted first so the last
            // assertion shows that this run wrote it.
            string sDone = Path.GetDirectoryName(typeof(PrivySeal).Assembly.Location) + "/Done.txt";
            File.Delete(sDone);

            using (PrivySealLogin oLogin = new PrivySealLogin())
            {
                oLogin.Show();
                Control<TextBox>(oLogin, "txtEmail").Text = "member@example.com";
                Control<TextBox>(oLogin, "txtPassword").Text = "secret";
                Control<TextBox>(oLogin, "txtMemberNr").Text = "WRONG";
                // A membership number that does not match gives the status message and saves no
                // seal.
                Control<Button>(oLogin, "btnLogin").PerformClick();
                Assert.Equal("The membership number does not match", Control<Label>(oLogin, "lblStatus").Text);
                Assert.False(File.Exists(sDir + "seal.png"));

                Control<TextBox>(oLogin, "txtMemberNr").Text = "M123";
                Control<Button>(oLogin, "btnLogin").PerformClick();
            }
            // The saved seal must match, byte for byte, the file the local service holds.
            Assert.Equal(File.ReadAllBytes(oServices.sData + "privyseal/hold-1.png"), File.ReadAllBytes(sDir + "seal.png"));
            Assert.StartsWith("<svg", File.ReadAllText(sDir + "qr.svg"));
            Assert.StartsWith("%PDF", File.ReadAllText(sDir + "credential.pdf"));
            Assert.True(File.Exists(sDone));
        }

        [Fact]
        public void XbrlWritesTheValidatorsAnswer()
        {
            string sDir = Helpers.NewFolder();
            // Points the validator at the local service; the answer is written to
            // XBRLValidation.txt under sAppPath.
            XBRLVariables.sURL = ServicesFixture.sURL + "xbrl/validate";
            XBRLVariables.sAppPath = sDir;
            XBRLVariables.sPath = sDir + "good.xbrl";
            File.WriteAllText(XBRLVariables.sPath, "<xbrli:xbrl xmlns:xbrli=\"http://www.xbrl.org/2003/instance\"><x/></xbrli:xbrl>");
            XBRL.XBRLValidate();
            Assert.StartsWith("Valid", File.ReadAllText(sDir + "XBRLValidation.txt"));

            XBRLVariables.sPath = sDir + "bad.xbrl";
            // Malformed markup should be reported with the Invalid: prefix.
            File.WriteAllText(XBRLVariables.sPath, "<xbrl><unclosed></xbrl>");
            XBRL.XBRLValidate();
            Assert.StartsWith("Invalid: ", File.ReadAllText(sDir + "XBRLValidation.txt"));
        }

        [Fact]
        public void VestaStopsOnAnUnknownToken()
        {
            int iLog = Helpers.LogLength();
            // An unknown token is logged and the connection is never started.
            Vesta.Start_Vesta_Import(new[] { "VESTA", ServicesFixture.sURL + "vesta/config/", "no-such-token" });
            string sNew = File.ReadAllText(@"C:\Temp\LogFile.txt").Substring(iLog);
            Assert.Contains("Unknown token", sNew);
            Assert.DoesNotContain("About to start the connection", sNew);

            // A configuration address the service does not serve is logged as a failed request.
            Vesta.Start_Vesta_Import(new[] { "VESTA", ServicesFixture.sURL + "nosuch/", "x" });
            Assert.Contains("The configuration request failed", File.ReadAllText(@"C:\Temp\LogFile.txt").Substring(iLog));

            string sClient = Helpers.NewClient(Helpers.NewFolder());
            JObject oConfig = JObject.Parse(File.ReadAllText(oServices.sData + "vesta.json"));
            // Adds a token with no Views, DataSource or login; the import is still expected to set
            // the client's Layout line.
            oConfig["vesta-noviews"] = new JObject { ["Authenticate"] = "True", ["CWPath"] = sClient };
            File.WriteAllText(oServices.sData + "vesta.json", oConfig.ToString());
            Vesta.Start_Vesta_Import(new[] { "VESTA", ServicesFixture.sURL + "vesta/config/", "vesta-noviews" });
            Assert.Equal(new[] { "SANationalTreasury" }, Helpers.Lines(sClient, "Layout"));
        }
    }
}
