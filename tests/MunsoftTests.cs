/*
 * Runs Munsoft.Start_Munsoft_Import against a local PostgreSQL database. Each test then checks the
 * per-view TempImport files, the client's ImportLine and CV lines, and the shared log. Arguments
 * are built as one comma-separated string and split, so each test varies only the connection
 * string, the client, the view list and the local flag.
 */
using System.IO;
using System.Linq;
using BusinessLayer;
using Xunit;

namespace Tests
{
    public class MunsoftTests
    {
        /// <summary>
        /// Connection string for the munsoft database loaded for the test run; it has semicolons
        /// but no commas, so it stays one element after Args splits.
        /// </summary>
        private const string sDB = "Host=127.0.0.1;Port=5432;Username=importcentre;Password=importcentre;Database=munsoft";

        private static string[] Args(string sDb, string sClient, string sViews, string sLocal)
        {
            // Yields MUNSOFT, connection string, client, views, [AFS], 2021, then the local part;
            // a local value of true,3 splits into two trailing elements, true and 3.
            return ("MUNSOFT," + sDb + "," + sClient + "," + sViews + ",[AFS],2021," + sLocal).Split(',');
        }

        [Fact]
        public void MunsoftImportsEachViewsRowsOfTheYear()
        {
            string sDir = Helpers.NewFolder();
            // The client starts with MSPINNER set so the test can check the import clears it.
            string sClient = Helpers.NewClient(sDir, "CV\t||MSPINNER\t1");

            // The malformed middle view name is expected to be skipped while the other two views
            // still import.
            Munsoft.Start_Munsoft_Import(Args(sDB, sClient, "[NAT_ACTS_1|bad name;|ORIG_BUDGET_BRK]", "false"));

            string sLast = sDir + "script/Datastrings/LastImported/";
            // Lines are sorted before comparing because the row order from the query is not fixed.
            Assert.Equal(new[] { "NAT_ACTS|2021|M01 |P1|F1|IA1|FD1|C1|R1|100.00", "NAT_ACTS|2021|M03 |P1|F1|IA1|FD1|C1|R1|40.00", "NAT_ACTS|2021|M03 |P2|F1|IA1|FD1|C1|R1|15.00" },
                File.ReadAllLines(sLast + "NAT_ACTS_1TempImport.txt").OrderBy(s => s));
            Assert.Equal(new[] { "NAT_ACTS|2021|AM05 |P1|F1|IA1|FD1|C1|R1|500.00" }, File.ReadAllLines(sLast + "ORIG_BUDGET_BRKTempImport.txt"));
            // The rows carry only two segment keys, P1 and P2, so two ImportLines result.
            Assert.Equal(2, Helpers.Lines(sClient, "ImportLine").Length);
            // IMPORTAFS is expected to be written with an empty value.
            Assert.Contains("||IMPORTAFS\t", Helpers.Lines(sClient, "CV"));
            Assert.DoesNotContain(Helpers.Lines(sClient, "CV"), l => l.StartsWith("||MSPINNER"));
        }

        [Fact]
        public void MunsoftLocalReadsOnlyTheFiscalMonthOfTheActuals()
        {
            string sDir = Helpers.NewFolder();
            string sClient = Helpers.NewClient(sDir);

            // Local mode with month 3 should keep only the actuals' M03 rows and write no budget
            // file.
            Munsoft.Start_Munsoft_Import(Args(sDB, sClient, "[NAT_ACTS_1|ORIG_BUDGET_BRK]", "true,3"));

            string sLast = sDir + "script/Datastrings/LastImported/";
            Assert.All(File.ReadAllLines(sLast + "NAT_ACTS_1TempImport.txt"), l => Assert.StartsWith("NAT_ACTS|2021|M03 |", l));
            Assert.Equal(2, File.ReadAllLines(sLast + "NAT_ACTS_1TempImport.txt").Length);
            Assert.False(File.Exists(sLast + "ORIG_BUDGET_BRKTempImport.txt"));
            // The P1 and P2 rows left still give two ImportLines.
            Assert.Equal(2, Helpers.Lines(sClient, "ImportLine").Length);
        }

        [Fact]
        public void MunsoftWithoutTheDatabaseImportsNothing()
        {
            string sClient = Helpers.NewClient(Helpers.NewFolder());
            // The log offset is taken before the run so that only this test's messages are
            // searched.
            int iLog = Helpers.LogLength();

            // Port 1 makes the connection fail.
            Munsoft.Start_Munsoft_Import(Args(sDB.Replace("5432", "1"), sClient, "[NAT_ACTS_1]", "false"));

            Assert.Empty(Helpers.Lines(sClient, "ImportLine"));
            string sNew = File.ReadAllText(@"C:\Temp\LogFile.txt").Substring(iLog);
            // The driver's error is logged and the integration never starts.
            Assert.Contains("Npgsql", sNew);
            Assert.DoesNotContain("Start of Full integration", sNew);
        }
    }
}
