/*
 * Drives the datastring import end to end against client files built by Helpers. Each test writes
 * pipe-delimited datastrings into a temporary folder, then calls SyvoFenImportClass or Class1 the
 * way a caller would. It then reads back the client's Import, ImportLine and CV lines and the
 * files left in the LastImported folders. The Phoenix and Generic tests replay a start-up sequence
 * in order: set MSPINNER, import, then RemoveCVDBValue, and they expect the flag gone afterwards.
 * The Phoenix test changes the process-wide SYVOFEN_PROGRAMPATH variable, so it relies on the
 * assembly running tests one at a time.
 */
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using BusinessLayer;
using Xunit;

namespace Tests
{
    public class ImportTests
    {
        [Fact]
        public void MscoaDsTestingImportsTheDatastringsIntoTheClient()
        {
            string sDir = Helpers.NewFolder();
            // The client is made inside sDir so the script/Datastrings folders the import uses sit
            // beside the client file.
            string sClient = Helpers.NewClient(sDir);
            string sDS = Helpers.NewFolder();
            // A.txt holds two P1 rows for M05 (100 and 50) that should be summed, a line starting
            // with // carrying 1000, a line with too few fields, and a P2 row; the // line and the
            // short line are expected to be skipped.
            File.WriteAllLines(sDS + "A.txt", new[] { "NAT|2021|M05 |P1|F1|I1|U1|C1|R1|100", "//NAT|2021|M05 |P1|F1|I1|U1|C1|R1|1000", "NAT|2021|M05 |P1|F1|I1|U1|C1|R1|50", "NAT|2021|M05 |P9", "NAT|2021|M05 |P2|F1|I1|U1|C1|R1|7" });
            File.WriteAllLines(sDS + "B.txt", new[] { "NAT|2021|M06 |P1|F1|I1|U1|C1|R1|30" });
            // C.txt is for 2022 with period PM05; the assertions below expect its value in the
            // second block of 14 rather than the first.
            File.WriteAllLines(sDS + "C.txt", new[] { "NAT|2022|PM05 |P1|F1|I1|U1|C1|R1|9" });
            // Cred.txt has a different layout from the others and is expected to end up in the
            // subledger output, not the main import file.
            File.WriteAllLines(sDS + "Cred.txt", new[] { "X|2021|M02|B7|1|2|3|4|5|6|7|8|9" });
            string sLast = sDir + "script/Datastrings/LastImported/";
            // Files from an earlier import are placed in LastImported so the test can check they
            // are cleared.
            File.WriteAllLines(sLast + "OldA.txt", new[] { "NAT|2021|M05 |P1|F1|I1|U1|C1|R1|900" });
            File.WriteAllLines(sLast + "OldB.txt", new[] { "NAT|2021|M06 |P1|F1|I1|U1|C1|R1|900" });

            Assert.Equal("true", SyvoFenImportClass.SyvoFenImport(sDS, sClient, "", false, "mSCOA"));

            string[] aBig = File.ReadAllLines(sLast + "BigImportFileCY.txt");
            // Rows are keyed by CWGUIDMD5 of the six segments joined by ~, so finding the P1 row
            // this way also checks the key.
            string[] aP1 = aBig.Single(l => l.StartsWith(SyvoFenImportClass.CWGUIDMD5("P1~F1~I1~U1~C1~R1") + "|")).Split('|');
            Assert.Equal(new[] { "P1", "F1", "I1", "U1", "C1", "R1", "2021" }, aP1.Skip(2).Take(7));
            // Nine leading fields followed by five blocks of 14 values gives 9 + 70 = 79 fields.
            Assert.Equal(9 + 5 * 14, aP1.Length);
            // M05 lands at 9 + 5 = 14 and holds 100 + 50 from A.txt, with the commented 1000 and
            // the short P9 line left out.
            Assert.Equal("150", aP1[9 + 5]);
            Assert.Equal("30", aP1[9 + 6]);
            // The 2022 PM05 value from C.txt sits one block later, at 9 + 14 + 5 = 28.
            Assert.Equal("9", aP1[9 + 14 + 5]);
            Assert.Equal("7", aBig.Single(l => l.StartsWith(SyvoFenImportClass.CWGUIDMD5("P2~F1~I1~U1~C1~R1") + "|")).Split('|')[14]);

            // The client should get exactly one Import line, naming the generated layout file and
            // the icTrialBalance target, and one ImportLine per row of the big file.
            string[] aImport = Helpers.Lines(sClient, "Import").Single().Split('\t');
            Assert.EndsWith("BigImportVTBCYBudgetForcastNoPY.vtb", aImport[0]);
            Assert.Equal("icTrialBalance", aImport[1]);
            Assert.Equal(aBig.Length, Helpers.Lines(sClient, "ImportLine").Length);
            // The new files replace the earlier ones in LastImported rather than being added
            // beside them.
            Assert.True(File.Exists(sLast + "A.txt") && File.Exists(sLast + "B.txt") && File.Exists(sLast + "C.txt"));
            Assert.False(File.Exists(sLast + "OldA.txt") || File.Exists(sLast + "OldB.txt"));
            Assert.Contains("||SubledgerImports\t1", Helpers.Lines(sClient, "CV"));
            // Every file, Cred.txt included, is expected to have been moved out of the source
            // folder.
            Assert.Empty(Directory.GetFiles(sDS));
            Assert.Contains("B7//3||3||||||||||||||||||||||", File.ReadAllLines(sDir + "script/Datastrings/LastImported Subledger/BigImportFileSubledger.txt"));

            // An empty source folder returns No Files and leaves the SubledgerImports flag unset.
            string sEmpty = Helpers.NewClient(Helpers.NewFolder());
            Assert.Equal("No Files", SyvoFenImportClass.SyvoFenImport(Helpers.NewFolder(), sEmpty, "", true, "mSCOA"));
            Assert.DoesNotContain(Helpers.Lines(sEmpty, "CV"), l => l.StartsWith("||SubledgerImports"));

            // A folder with only a subledger file still reports true.
            string sSubOnly = Helpers.NewFolder();
            File.WriteAllLines(sSubOnly + "Cred.txt", new[] { "X|2021|M02|B7|1|2|3|4|5|6|7|8|9" });
            Assert.Equal("true", SyvoFenImportClass.SyvoFenImport(sSubOnly, Helpers.NewClient(Helpers.NewFolder()), "", false, "mSCOA"));
        }

        [Fact]
        public void PhoenixImportsFromTheFolderNamedInDSpath()
        {
            string sProgramPath = Helpers.NewFolder();
            // Set before the program path is read, so GetDSPath below finds the DSpath.txt written
            // under this folder.
            System.Environment.SetEnvironmentVariable("SYVOFEN_PROGRAMPATH", sProgramPath);
            string sClient = Helpers.NewClient(Helpers.NewFolder());
            string sDS = Helpers.NewFolder();
            File.WriteAllLines(sDS + "A.txt", new[] { "NAT|2021|M07 |P1|F1|I1|U1|C1|R1|70" });
            Directory.CreateDirectory(sProgramPath + "Scripts/SA IFRS/Remote Scripts/ImportCentre/Vesta");
            File.WriteAllLines(sProgramPath + "Scripts/SA IFRS/Remote Scripts/ImportCentre/Vesta/DSpath.txt", new[] { sDS });

            // PHOENIX's steps, as App.Application_StartUp runs them
            SyvoFenImportClass.SetCVDBValue(SyvoFenImportClass.CreateoClient(sClient, "sup"), "", "", "MSPINNER", "1", sClient);
            string sPath = SyvoFenImportClass.GetDSPath(new SyvoFen.CWApplication()["ProgramPath"] + @"Scripts\SA IFRS\Remote Scripts\ImportCentre\Vesta\DSpath.txt");
            Assert.Equal("true", SyvoFenImportClass.SyvoFenImport(sPath, sClient, "", false, "x"));
            SyvoFenImportClass.RemoveCVDBValue(sClient);

            // The single datastring row becomes one ImportLine, and RemoveCVDBValue must have
            // cleared MSPINNER.
            Assert.Single(Helpers.Lines(sClient, "ImportLine"));
            Assert.DoesNotContain(Helpers.Lines(sClient, "CV"), l => l.StartsWith("||MSPINNER"));
        }

        [Fact]
        public void GenericOpensTheClientAndImportsTheFolder()
        {
            string sClient = Helpers.NewClient(Helpers.NewFolder());
            string sDS = Helpers.NewFolder();
            File.WriteAllLines(sDS + "A.txt", new[] { "NAT|2021|M08 |P1|F1|I1|U1|C1|R1|80" });

            // GENERIC's steps, as App.Application_StartUp runs them
            SyvoFenImportClass.RemoveCVDBValue(sClient);
            // Helpers made the client an executable script whose first line runs /bin/true, so
            // starting it returns at once without touching the client file.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(sClient) { WindowStyle = System.Diagnostics.ProcessWindowStyle.Maximized });
            SyvoFenImportClass.SetCVDBValue(SyvoFenImportClass.CreateoClient(sClient, "sup"), "", "", "MSPINNER", "1", sClient);
            Assert.Equal("true", SyvoFenImportClass.SyvoFenImport(sDS, sClient, "", false, "x"));
            SyvoFenImportClass.RemoveCVDBValue(sClient);

            Assert.Single(Helpers.Lines(sClient, "ImportLine"));
            Assert.DoesNotContain(Helpers.Lines(sClient, "CV"), l => l.StartsWith("||MSPINNER"));
        }

        [Fact]
        public void MscoaWorkerCopiesAndImportsTheDatastrings()
        {
            string sDir = Helpers.NewFolder();
            string sClient = Helpers.NewClient(sDir);
            string sFile = Helpers.NewFolder() + "Actuals.txt";
            // The blank middle line is expected to be dropped by the copy, leaving 2 lines.
            File.WriteAllLines(sFile, new[] { "NAT|2021|M01 |P1|F1|I1|U1|C1|R1|5", "", "NAT|2021|M02 |P1|F1|I1|U1|C1|R1|6" });
            // Elements 1 to 3 of this array are passed back to CallToImportDataStrings in that
            // order; dont.txt in the folder at element 3 is deleted so it is absent for the run.
            string[] aInfo = Class1.GetCWinfo(sClient);
            File.Delete(aInfo[3] + "/dont.txt");
            int iProgress = 0;
            // WorkerReportsProgress is set because BackgroundWorker.ReportProgress throws
            // InvalidOperationException when it is false.
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.ProgressChanged += (s, e) => iProgress = e.ProgressPercentage;

            Class1.CopyFilesToDir(sFile);
            Assert.Equal(2, File.ReadAllLines(aInfo[2] + "Actuals.txt").Length);
            Assert.Equal("Complete", Class1.CallToImportDataStrings(aInfo[1], aInfo[2], aInfo[3], worker));
            // Both rows share the P1 key, so they make one ImportLine.
            Assert.Single(Helpers.Lines(sClient, "ImportLine"));
        }
    }
}
