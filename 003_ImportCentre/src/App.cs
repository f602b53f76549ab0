/*
 * Handles application startup by reading a single command-line argument, which can arrive as a
 * link. The argument is URL-unescaped, stripped of its "importcentre:" prefix and split on commas.
 * The first field picks a branch without regard to case, and the remaining fields are positional
 * parameters for that branch. Most branches set shared static path variables, then either run an
 * import or show a modal form. The app then shuts down, except in the two branches that open a
 * non-modal window.
 */
using BusinessLayer;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;

namespace ImportCentre
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		private void Application_StartUp(object sender, StartupEventArgs e)
		{
			// With no argument there is nothing to dispatch, and the return keeps the code below
			// from indexing an empty Args.
			if (e.Args.Length == 0)
			{
				Current.Shutdown();
				return;
			}
			// Unescaping comes before the split so that encoded commas become separators, for
			// example "importcentre:GENERIC%2CC%3A%5Cx.ac" becomes "importcentre:GENERIC,C:\x.ac".
			e.Args[0] = Uri.UnescapeDataString(e.Args[0]);
			if (e.Args[0].Contains("importcentre:"))
			{
				// Replace removes every occurrence of the prefix, not just a leading one.
				e.Args[0] = e.Args[0].Replace("importcentre:", "");
			}

			// Fields are positional, so any branch indexing past the supplied count throws
			// IndexOutOfRangeException; only GENERIC guards its optional field.
			string[] s = e.Args[0].Split(',');

			// Upper-casing makes "xbrl" and "XBRL" reach the same case, and an unmatched command
			// falls through to the shutdown below.
			switch (s[0].ToUpper())
			{
				case "MUNSOFT":

					Munsoft.Start_Munsoft_Import(s);
					Current.Shutdown();
					break;

				case "XBRL":

					GlobalVariables.sPath = s[1];
					XBRLVariables.sPath = s[2];
					XBRLVariables.sURL = s[3];
					XBRLVariables.sAppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
					XBRL.XBRLValidate();
					Current.Shutdown();
					break;

				case "MSCOA":

					GlobalVariables.sPath = s[1];
					// This window is shown non-modally and gets every field, which is why the
					// shutdown check at the end excludes this command.
					var oUI = new mSCOAInterface(s);
					oUI.Show();
					break;

				case "MSCOADSTESTING":

					GlobalVariables.sPath = s[1];
					string sDataStringsFolder = s[2];
					string sPath = s[1];
					SyvoFenImportClass.SyvoFenImport(sDataStringsFolder, sPath, "", false, "mSCOA");
					// Close releases the handle that File.Create returns, leaving an empty
					// AutoTest.txt in the executable's folder once the import has returned.
					File.Create(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\AutoTest.txt").Close();
					break;

				case "PHOENIX":

					string spath = s[1];
					// The MSPINNER value is set before the import and removed after it, so this
					// order must be kept.
					SyvoFenImportClass.SetCVDBValue(SyvoFenImportClass.CreateoClient(spath, "sup"), "", "", "MSPINNER", "1", spath);
					Type cwType = Type.GetTypeFromCLSID(new Guid("FF54C0FC-3EB4-11D3-86CA-00105A22894E"));
					SyvoFen.CWApplication oApp = (SyvoFen.CWApplication)Activator.CreateInstance(cwType);
					SyvoFenImportClass.SyvoFenImport(SyvoFenImportClass.GetDSPath(oApp["ProgramPath"] + @"Scripts\SA IFRS\Remote Scripts\ImportCentre\Vesta\DSpath.txt"), spath, "", false, "x");
					SyvoFenImportClass.RemoveCVDBValue(spath);
					break;

				case "GENERIC":

					string source = s[1];
					string targetgeneric;
					try
					{
						// A missing second field throws here and is treated as empty; an empty
						// target then falls back to the Generic subfolder beside the executable.
						targetgeneric = s[2];
					}
					catch (Exception)
					{
						targetgeneric = "";

					}

					if (targetgeneric == "")
					{
						targetgeneric = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Generic\\";

					}

					// RemoveCVDBValue runs both before the value is set and after the import, so
					// each run starts and ends without it.
					SyvoFenImportClass.RemoveCVDBValue(source);
					// Only a client file is opened, so a link cannot start another program or file.
					if (Path.GetExtension(source).Equals(".ac", StringComparison.OrdinalIgnoreCase))
					{
						System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(source)
						{
							WindowStyle = System.Diagnostics.ProcessWindowStyle.Maximized
						});
					}
					SyvoFenImportClass.SetCVDBValue(SyvoFenImportClass.CreateoClient(source, "sup"), "", "", "MSPINNER", "1", source);
					Type cwTypegeneric = Type.GetTypeFromCLSID(new Guid("FF54C0FC-3EB4-11D3-86CA-00105A22894E"));
					SyvoFen.CWApplication oAppgeneric = (SyvoFen.CWApplication)Activator.CreateInstance(cwTypegeneric);
					SyvoFenImportClass.SyvoFenImport(targetgeneric, source, "", false, "x");
					SyvoFenImportClass.RemoveCVDBValue(source);
					break;

				case "SAPB1":
					System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\SAPB1\\SAPB1.exe")
					{
						// Quotes inside the field are stripped and the whole value is rewrapped,
						// so a path with spaces stays one argument: a "b becomes "a b".
						Arguments = "\"" + s[1].Replace("\"", "") + "\""
					});
					break;

				case "VESTA":
					Vesta.Start_Vesta_Import(s);
					break;

				case "MSDYNAMICS":
					var oUIMSD = new MSDynamics(s);
					oUIMSD.Show();
					break;

				case "PRIVYSEAL":

					// Four fields after the command are required, each trimmed; ShowDialog blocks
					// until the login form closes.
					PsVariables.sPath = s[1].Trim();
					PsVariables.sPng = s[2].Trim();
					PsVariables.sSvg = s[3].Trim();
					PsVariables.sPdf = s[4].Trim();

					var oPsForm = new PrivySealLogin();
					oPsForm.ShowDialog();
					break;

				case "ITS":

					GlobalVariables.sPath = s[1];
					Type cwTypeITS = Type.GetTypeFromCLSID(new Guid("FF54C0FC-3EB4-11D3-86CA-00105A22894E"));
					SyvoFen.CWApplication oAppITS = (SyvoFen.CWApplication)Activator.CreateInstance(cwTypeITS);
					// Get Endpoint from Filepath

					dynamic spathITS = oAppITS["ProgramPath"] + "//Scripts//SA IFRS//HTML//DirectImport//ITS2//3.0//Endpoints.txt";

					// When the endpoints file is missing, the configuration dialog runs first, and
					// a false ITSTxtResult afterwards skips the login.
					if (System.IO.File.Exists(spathITS) == false)
					{
						
						var oITSEndpointForm = new ITSEndpointConfig();
						oITSEndpointForm.ShowDialog();

						if(GlobalVariables.ITSTxtResult == false)
						{
							break;
						}
					}


						var oITSLoginForm = new ITSLogin();
						oITSLoginForm.ShowDialog();
						break;

				case "ITSSET":

					try
					{
						Type cwTypeITSSET = Type.GetTypeFromCLSID(new Guid("FF54C0FC-3EB4-11D3-86CA-00105A22894E"));
						SyvoFen.CWApplication oAppITSSET = (SyvoFen.CWApplication)Activator.CreateInstance(cwTypeITSSET);
						// Get Endpoint from Filepath

						dynamic spathITSSET = oAppITSSET["ProgramPath"] + "//Scripts//SA IFRS//HTML//DirectImport//ITS2//3.0//Endpoints.txt";



						// Both paths show the configuration dialog; an existing endpoints file is
						// deleted first.
						if (System.IO.File.Exists(spathITSSET) == true)
						{
							System.IO.File.Delete(spathITSSET);

							var oITSEndpointForm = new ITSEndpointConfig();
							oITSEndpointForm.ShowDialog();
						}

						else
						{
							var oITSEndpointForm = new ITSEndpointConfig();
							oITSEndpointForm.ShowDialog();
						}

					}
					catch (Exception)
					{

						// The catch only rethrows, so the original stack trace is kept.
						throw;
					}

					break;

				case "CHANGES":

					// Only the third field is read here, and the client argument is passed as
					// null.
					SyvoFenImportClass.SetCVDBValue(null, "", "", "IMPORTCHANGE", "TRUE", s[2]);
					MessageBox.Show("Changes have been made\n\nPlease synchronize Databases again for the correct data");
					break;

				case "TEST":

					string ss = @"C:\Users\TestUser\Desktop\New folder (3)\SingleImportVTBCY.vtb";
					string def = @"C:\Users\TestUser\Desktop\New folder (3)\ModifyImportVTBCY.vtb";
					int lineToInsertAt = 7;

					SyvoFenImportClass.MSCOADynamicallyChangeVTB(ss, lineToInsertAt, def);

					Test.RunDebugOnFunction(s);
					MessageBox.Show("Debugging Complete");
					break;
			}

			// Only MSCOA and MSDYNAMICS leave the app running, because their windows are
			// non-modal.
			if (s[0].ToUpper() != "MSCOA" && s[0].ToUpper() != "MSDYNAMICS")
			{
				Current.Shutdown();
			}

		}
	}
}
