using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BusinessLayer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Makes client files of the SyvoFen stand-in and reads what the code wrote into them.</summary>
    public static class Helpers
    {
        public static string NewFolder()
        {
            string sDir = Path.Combine(Path.GetTempPath(), "ic-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(sDir);
            return sDir;
        }

        /// <summary>A client file with year 2021, its run bit set, and the script folders the import uses.</summary>
        public static string NewClient(string sDir, params string[] aExtraLines)
        {
            string sClient = sDir + "Client.ac";
            File.WriteAllLines(sClient, new[] { "#!/bin/true", "Name\tTest Municipality", "YearBegin\t2020-07-01", "YearEnd\t2021-06-30" }.Concat(aExtraLines));
            Process.Start("chmod", "+x \"" + sClient + "\"").WaitForExit();
            foreach (string sSub in new[] { "To Be Imported", "LastImported", "Import Components" })
            {
                Directory.CreateDirectory(sDir + "script/Datastrings/" + sSub);
            }
            File.WriteAllLines(sDir + "script/Datastrings/Import Components/SingleImportVTBCY.vtb", new[] { "Current Year Balance_dbt=9,10,11,12,13,14,15,16,17,18,19,20,21,22" });
            return sClient;
        }

        /// <summary>The length of the code's log (C:\Temp\LogFile.txt) before a test writes to it.</summary>
        public static int LogLength()
        {
            SyvoFenImportClass.WriteToLogFile("test start");
            return File.ReadAllText(@"C:\Temp\LogFile.txt").Length;
        }

        public static void CopyFolder(string sFrom, string sTo)
        {
            foreach (string sFile in Directory.GetFiles(sFrom, "*", SearchOption.AllDirectories))
            {
                string sTarget = sTo + sFile.Substring(sFrom.Length + 1);
                Directory.CreateDirectory(Path.GetDirectoryName(sTarget));
                File.Copy(sFile, sTarget);
            }
        }

        /// <summary>The values of the client's lines with this key, e.g. "ImportLine".</summary>
        public static string[] Lines(string sClient, string sKey)
        {
            return File.ReadAllLines(sClient).Where(l => l.StartsWith(sKey + "\t")).Select(l => l.Substring(sKey.Length + 1)).ToArray();
        }
    }
}
