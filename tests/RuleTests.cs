/*
 * Checks SyvoFenImportClass helpers that the import tests reach only indirectly. They cover
 * setting and clearing CaseView values in a client, rewriting a layout file for one column, and
 * calling a method by name through Test. They also cover choosing which datastring file names to
 * keep and sorting subledger files into folders. Each test builds its own temporary files, and the
 * exclusion test also reads and resets the static PVariables.BTabbOrgb flag.
 */
using System.Collections;
using System.IO;
using System.Linq;
using BusinessLayer;
using SyvoFen;
using Xunit;

namespace Tests
{
    public class RuleTests
    {
        [Fact]
        public void ChangesSetsAndRemovesCaseViewValues()
        {
            string sClient = Helpers.NewClient(Helpers.NewFolder());
            // Both null and a CreateoClient result are accepted as the first argument, with the
            // client path passed in either case.
            SyvoFenImportClass.SetCVDBValue(null, "", "", "IMPORTCHANGE", "TRUE", sClient);
            SyvoFenImportClass.SetCVDBValue(null, "", "", "MSPINNER", "1", sClient);
            SyvoFenImportClass.SetCVDBValue(SyvoFenImportClass.CreateoClient(sClient), "", "", "IMPORTSTATUS", "Step 1 of 13", sClient);
            // oData is opened once, before the removal, and read again afterwards, so the cleared
            // values are expected to show in the same object.
            CWCaseViewData oData = new CWApplication().Clients.Open(sClient).CaseViewData;
            Assert.Equal("TRUE", oData["", "", "IMPORTCHANGE"]);
            Assert.Equal("1", oData["", "", "MSPINNER"]);

            // RemoveCVDBValue should clear MSPINNER and IMPORTSTATUS but leave IMPORTCHANGE.
            SyvoFenImportClass.RemoveCVDBValue(sClient);
            Assert.Equal("", oData["", "", "MSPINNER"]);
            Assert.Equal("", oData["", "", "IMPORTSTATUS"]);
            Assert.Equal("TRUE", oData["", "", "IMPORTCHANGE"]);
        }

        [Fact]
        public void TestRewritesTheLayoutAndRunsAMethodByName()
        {
            string sDir = Helpers.NewFolder();
            File.WriteAllLines(sDir + "Single.vtb", new[] { "[Layout]", "Current Year Balance_dbt = 9,10,11,12,13,14,15,16,17,18,19,20,21,22", "Current Year Balance_poscred=1,1,1,1,1,1,1,1,1,1,1,1,1,1", "Delimiter = |" });
            // Run twice on the same output to show the second run replaces the file instead of
            // adding to it.
            SyvoFenImportClass.MSCOADynamicallyChangeVTB(sDir + "Single.vtb", 7, sDir + "Modified.vtb");
            SyvoFenImportClass.MSCOADynamicallyChangeVTB(sDir + "Single.vtb", 7, sDir + "Modified.vtb");
            // Column 7 is kept: in the dbt list that is 9 + 7 = 16 and every other entry becomes
            // -1; the poscred list keeps 1 only at 7 and has 0 elsewhere, and spaces around = are
            // dropped.
            Assert.Equal(new[] { "[Layout]", "Current Year Balance_dbt=-1,-1,-1,-1,-1,-1,-1,16,-1,-1,-1,-1,-1,-1", "Current Year Balance_poscred=0,0,0,0,0,0,0,1,0,0,0,0,0,0", "Delimiter=|" },
                File.ReadAllLines(sDir + "Modified.vtb"));

            string sFrom = Helpers.NewFolder(), sTo = Helpers.NewFolder();
            File.WriteAllText(sFrom + "DS.txt", "x");
            // Arguments name the assembly, class and method, with the method's two folder paths
            // joined by |.
            Test.RunDebugOnFunction(new[] { "TEST", "BusinessLayer", "SyvoFenImportClass", "CopyFilesAfterImport", sFrom + "|" + sTo });
            Assert.True(File.Exists(sTo + "DS.txt"));
            // CopyFilesAfterImport is expected to move the file, not just copy it.
            Assert.False(File.Exists(sFrom + "DS.txt"));
        }

        [Fact]
        public void ExclusionKeepsCurrentYearAndTheForecastBudget()
        {
            // Reset first because the flag is static and the assertions check that the call sets
            // it.
            PVariables.BTabbOrgb = false;
            // Each name is name?extension?year?period; with year 2021, A, O and U are kept and
            // marked ?CY, while B for 2020, both TABB files and the .csv file are dropped.
            ArrayList aNames = new ArrayList { "A?.txt?2021?M05", "B?.txt?2020?M05", "T?.txt?2021?TABB", "O?.txt?2022?ORGB", "F?.txt?2022?TABB", "X?.csv?2021?M05", "U?.txt?2021?AUDA" };
            ArrayList aFound = SyvoFenImportClass.MscoaDetermineIfAnyOfTheseFilesNeedToBeExcludedFromTheImport2(aNames, "2021");
            Assert.Equal(new[] { "A?.txt?2021?M05?CY", "O?.txt?2022?ORGB?CY", "U?.txt?2021?AUDA?CY" }, aFound.Cast<string>());
            Assert.True(PVariables.BTabbOrgb);

            PVariables.BTabbOrgb = false;
            // A 2022 name with a TM period is kept as current year and also sets the flag.
            aFound = SyvoFenImportClass.MscoaDetermineIfAnyOfTheseFilesNeedToBeExcludedFromTheImport2(new ArrayList { "F?.txt?2022?TM03" }, "2021");
            Assert.Equal(new[] { "F?.txt?2022?TM03?CY" }, aFound.Cast<string>());
            Assert.True(PVariables.BTabbOrgb);
        }

        [Fact]
        public void SeparationMovesSubledgersIntoTheirFolders()
        {
            string sFrom = Helpers.NewFolder(), sSub = Helpers.NewFolder() + "Sub/", sLast = Helpers.NewFolder() + "Last/";
            File.WriteAllLines(sFrom + "Main.txt", new[] { "NAT|2021|M05 |P1|F1|I1|U1|C1|R1|100" });
            File.WriteAllLines(sFrom + "D1.txt", new[] { "X|2021|V03|A1|200|1|2|3|4|5|6|7|8|9|0|0" });
            File.WriteAllLines(sFrom + "C1.txt", new[] { "X|2020|V02|B7|1|2|3|4|5|6|7|8|9" });
            File.WriteAllLines(sFrom + "H.txt", new[] { "FORM|YEAR END|MUNCDE|X", "S|2021|V01|Y" });

            // Main.txt should stay; the 2021 debtor line is expected as DebtorsCY, the 2020
            // creditor line as CreditorsPY, and the FORM-header file as Schedule A DatastringPY.
            SyvoFenImportClass.SeparateDataStringFiles(sFrom, sSub, sLast, "2021", "");

            Assert.Equal(new[] { "Main.txt" }, Directory.GetFiles(sFrom).Select(Path.GetFileName));
            // No Subledger folder is left behind in the source.
            Assert.False(Directory.Exists(sFrom + "Subledger"));
            Assert.True(File.Exists(sSub + "Debtors/DebtorsCY.txt"));
            Assert.True(File.Exists(sSub + "Creditors/CreditorsPY.txt"));
            Assert.True(File.Exists(sSub + "Schedule A DatastringPY.txt"));
        }
    }
}
