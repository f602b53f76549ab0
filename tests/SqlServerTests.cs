/*
 * Runs the Vesta and MSDynamics imports against the SQL Server front end that ServicesFixture
 * starts, so the data comes from the PostgreSQL databases loaded for the test run. Each Vesta test
 * first registers a token in the fixture's vesta.json naming the client, views, year and login. It
 * then calls Start_Vesta_Import with that token and reads the TempImport file and the client
 * lines. The MSDynamics tests check the connection and the encrypt and decrypt round trip. They
 * also run two trial-balance imports whose YTD and prior-year flags change both the values and the
 * layout file used.
 */
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using BusinessLayer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    [Collection("services")]
    public class SqlServerTests
    {
        private readonly ServicesFixture oServices;

        public SqlServerTests(ServicesFixture fixture)
        {
            oServices = fixture;
        }

        private void VestaConfig(string sToken, string sClient, string sPassword, string sViews = "[view_MSCOASTRINGS_NAT_ACCTS]")
        {
            // Adds or replaces this token's entry; earlier tokens stay, so each test uses its own
            // token name.
            JObject oConfig = JObject.Parse(File.ReadAllText(oServices.sData + "vesta.json"));
            oConfig[sToken] = new JObject
            {
                ["Authenticate"] = "True", ["CWPath"] = sClient, ["Views"] = sViews, ["Document"] = "[AFS]", ["Year"] = "2021",
                ["DataSource"] = ServicesFixture.sSqlServer, ["InitialCatalog"] = "vesta", ["UserID"] = "importcentre", ["Password"] = sPassword
            };
            File.WriteAllText(oServices.sData + "vesta.json", oConfig.ToString());
        }

        [Fact]
        public void VestaImportsTheViewsYearsIntoTheClient()
        {
            string sDir = Helpers.NewFolder();
            string sClient = Helpers.NewClient(sDir);
            VestaConfig("vesta-ok", sClient, "importcentre");

            Vesta.Start_Vesta_Import(new[] { "VESTA", ServicesFixture.sURL + "vesta/config/", "vesta-ok" });

            // Rows for both 2020 and 2021 are expected; they are sorted because the query order is
            // not fixed.
            Assert.Equal(new[] { "WC011|2020|M12 |P1|F1|IA1|FD1|C1|R1|77.00", "WC011|2021|M05 |P1|F1|IA1|FD1|C1|R1|120.50", "WC011|2021|M06 |P1|F1|IA1|FD1|C1|R1|30.00" },
                File.ReadAllLines(sDir + "script/Datastrings/LastImported/0TempImport.txt").OrderBy(s => s));
            // All three rows share the same segments, so one ImportLine results.
            Assert.Single(Helpers.Lines(sClient, "ImportLine"));
            Assert.Equal(new[] { "SANationalTreasury" }, Helpers.Lines(sClient, "Layout"));
            Assert.Contains("||IMPORTAFS\t", Helpers.Lines(sClient, "CV"));
        }

        [Fact]
        public void VestaWithAWrongPasswordImportsNothing()
        {
            string sClient = Helpers.NewClient(Helpers.NewFolder());
            VestaConfig("vesta-bad", sClient, "wrong");

            Vesta.Start_Vesta_Import(new[] { "VESTA", ServicesFixture.sURL + "vesta/config/", "vesta-bad" });

            // A wrong password imports nothing, but the Layout line is still written.
            Assert.Empty(Helpers.Lines(sClient, "ImportLine"));
            Assert.Equal(new[] { "SANationalTreasury" }, Helpers.Lines(sClient, "Layout"));

            // With one good view and one that does not exist, nothing is imported either.
            VestaConfig("vesta-half", sClient, "importcentre", "[view_MSCOASTRINGS_NAT_ACCTS,no_such_view]");
            Vesta.Start_Vesta_Import(new[] { "VESTA", ServicesFixture.sURL + "vesta/config/", "vesta-half" });
            Assert.Empty(Helpers.Lines(sClient, "ImportLine"));
        }

        [Fact]
        public void MsDynamicsConnectsOnlyWithTheRightLoginAndKeepsIt()
        {
            // Only the right password gives an open connection.
            Assert.Equal(ConnectionState.Open, MSDynamics.testConnection(ServicesFixture.sSqlServer, false, "importcentre", "importcentre").State);
            Assert.NotEqual(ConnectionState.Open, MSDynamics.testConnection(ServicesFixture.sSqlServer, false, "importcentre", "wrong").State);

            string sFile = Helpers.NewFolder() + "code.txt";
            MSDynamics.encrypt("importcentre", "pass:word", sFile, ServicesFixture.sSqlServer, "msdynamics");
            // decrypt is expected to return user, password, server and database joined by colons,
            // with the colon inside the password kept as is.
            Assert.Equal("importcentre:pass:word:" + ServicesFixture.sSqlServer + ":msdynamics", MSDynamics.decrypt(sFile));
        }

        private static string MsDynamicsImport(string sClient, string sDatabase, bool bYTD, bool bPYasCY)
        {
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            // Argument order is MSDYNAMICS, client, server, database, user and password; the
            // returned status string is passed straight back.
            return MSDynamics.Start_MSDynamics_Import(new[] { "MSDYNAMICS", sClient, ServicesFixture.sSqlServer, sDatabase, "importcentre", "importcentre" }, false, worker, bYTD, bPYasCY);
        }

        [Fact]
        public void MsDynamicsImportsTheTrialBalanceWithTheMappedLayout()
        {
            string sDir = Helpers.NewFolder();
            // Account 1000 carries a mapping and 4000 an empty one; the import should keep 1000's
            // mapping in FileToImport.txt.
            string sClient = Helpers.NewClient(sDir, "Account\t1000\tBank\tMAP-BANK", "Account\t4000\tSales\t");
            // Twelve zeros joined by |, the last block of every expected line.
            string sZeros = string.Join("|", Enumerable.Repeat("0", 12));

            Assert.Equal("complete", MsDynamicsImport(sClient, "msdynamics", false, false));
            string[] aImport = File.ReadAllLines(sDir + "script/MSDynamics VTB/Import.txt");
            // Account 1000 must appear once, even though it is in both the client and the
            // database.
            Assert.Single(aImport, l => l.StartsWith("1000|"));
            Assert.Contains("1000|Bank|" + string.Join("|", Enumerable.Repeat("10", 12)) + "|" + string.Join("|", Enumerable.Repeat("5", 12)) + "|" + sZeros, aImport);
            // Account 1100 is not in the client but is expected from the database, with 1 only in
            // the first month of the second block.
            Assert.Contains("1100|Debtors|" + sZeros + "|1|" + string.Join("|", Enumerable.Repeat("0", 11)) + "|" + sZeros, aImport);
            Assert.Contains("4000|Sales|" + string.Join("|", Enumerable.Repeat("1", 12)) + "|" + string.Join("|", Enumerable.Repeat("2", 12)) + "|" + sZeros, aImport);
            Assert.Contains(File.ReadAllLines(sDir + "script/MSDynamics VTB/FileToImport.txt"), l => l.StartsWith("1000|Bank|") && l.EndsWith("|MAP-BANK"));
            Assert.EndsWith("MSDynamicsVTB2.vtb", Helpers.Lines(sClient, "Import").Single().Split('\t')[0]);
            Assert.Equal(aImport.Length, Helpers.Lines(sClient, "ImportLine").Length);

            // With the YTD and prior-year flags set, monthly values become running totals: sales
            // of 1 and 2 a month give 1 to 12 and 2 to 24, and layout 4 is used.
            Assert.Equal("complete", MsDynamicsImport(sClient, "msdynamics", true, true));
            Assert.Contains("4000|Sales|" + string.Join("|", Enumerable.Range(1, 12)) + "|" + string.Join("|", Enumerable.Range(1, 12).Select(m => 2 * m)) + "|" + sZeros,
                File.ReadAllLines(sDir + "script/MSDynamics VTB/Import.txt"));
            Assert.EndsWith("MSDynamicsVTB4.vtb", Helpers.Lines(sClient, "Import").Single().Split('\t')[0]);

            // A database that does not exist gives failed2.
            Assert.Equal("failed2", MsDynamicsImport(sClient, "nodynamics", false, false));
        }
    }
}
