/*
 * Prepares data-string files and runs their import. A source file is copied into a Datastrings
 * folder beside the executing assembly and its short lines are stripped. The mSCOA import is then
 * run, with a dont.txt marker file in a given folder recording that a run has ended. GetCWinfo
 * opens a client file and reports its names along with those folder paths.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Configuration;
using SyvoFen;

namespace BusinessLayer
{
    public class Class1
    {
        /// <summary>
        /// Returns four strings in fixed order: the client's profile name, its file name, the
        /// Datastrings folder with a trailing backslash, and the assembly directory. Credentials
        /// come from the SyvoFenUser and SyvoFenPassword app settings, and a missing key yields
        /// null.
        /// </summary>
        public static string[] GetCWinfo(string sPath)
        {
            SyvoFen.CWApplication objCWApplicationClass = new SyvoFen.CWApplication();

            var appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            CWClient openedClient = objCWApplicationClass.Clients.Open(sPath, ConfigurationManager.AppSettings["SyvoFenUser"], ConfigurationManager.AppSettings["SyvoFenPassword"]);
            return new string[] { openedClient.ClientProfile.Name, openedClient.FileName, appPath + "\\Datastrings\\", appPath };
        }

        public static void CopyFilesToDir(string sFilePath)
        {
            try
            {
                string sFileName = Path.GetFileName(sFilePath);
                var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                path += "\\Datastrings\\";
                string newfilePath = path + sFileName;
                // An existing copy is left untouched, so a repeat call neither overwrites it nor
                // strips its lines again.
                if (!File.Exists(newfilePath))
                {
                    if (Directory.Exists(path))
                    {
                        SyvoFenImportClass.WriteToLogFile(sFilePath);
                        SyvoFenImportClass.WriteToLogFile(newfilePath);
                        File.Copy(sFilePath, newfilePath);
                        RemoveBlanklines(newfilePath);
                    }
                    else
                    {
                        Directory.CreateDirectory(path);
                        SyvoFenImportClass.WriteToLogFile(sFilePath);
                        SyvoFenImportClass.WriteToLogFile(newfilePath);
                        File.Copy(sFilePath, newfilePath);
                        RemoveBlanklines(newfilePath);
                    }                    
                }

            }
            catch (Exception ex)
            {
                // Any failure, such as a missing source or a locked target, is logged and
                // swallowed, so the caller gets no signal.
                SyvoFenImportClass.WriteToLogFile(ex.ToString());
            }
        }

        /// <summary>
        /// The import runs once before polling. If dont.txt already exists, "busy" is returned at
        /// once. Otherwise, after a three-second wait, "true", "false" and "No Files" create the
        /// marker and map to "Complete", "false" and "No Files". Any other result keeps polling
        /// until the marker appears.
        /// </summary>
        public static string CallToImportDataStrings(string filePath, string fileSavePath, string path, BackgroundWorker worker)
        {
            Boolean dontFileExists = File.Exists(path + "\\dont.txt");
            string result = SyvoFenImportClass.SyvoFenImport(fileSavePath, filePath, "", false, "mSCOA", worker);
            while (dontFileExists == false)
            {
                System.Threading.Thread.Sleep(3000);
                dontFileExists = File.Exists(path + "\\dont.txt");
                if (result == "true")
                {
                    // Close releases the handle that File.Create opens, so the empty marker is not
                    // left locked.
                    File.Create(path + "\\dont.txt").Close();
                    return "Complete";
                }
                if (result == "false")
                {
                    File.Create(path + "\\dont.txt").Close();
                    return "false";
                }
                if (result == "No Files")
                {
                    File.Create(path + "\\dont.txt").Close();
                    return result;
                }
            }
            return "busy";
        }

        //remove blanklines
        public static void RemoveBlanklines(string dataString)
        {
            // The whole file is read first because opening the StreamWriter on the same path
            // truncates it.
            var lines = File.ReadAllLines(dataString);

            using (StreamWriter sw = new StreamWriter(dataString))
            {
                foreach (var line in lines)
                {
                    // Keeps only lines of two or more characters: "" and "x" are dropped, "xy" is
                    // kept.
                    if (!String.IsNullOrEmpty(line) && line.Length > 1)
                    {
                        sw.WriteLine(line.Replace("\n", string.Empty));
                    }
                }
            }
        }
    }
}
