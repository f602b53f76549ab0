/*
 * Holds process-wide static values that any code can read or overwrite without locking. The string
 * properties stay null and ITSTxtResult stays false until something assigns them.
 */
using System.Runtime.CompilerServices;
using BusinessLayer;
using SyvoFen;
using System.Windows.Forms;

namespace BusinessLayer
{
    public class GlobalVariables
    {
        public static string sPath { get; set; }
        public static string ITSFolderPath { get; set; }
        public static string sClientPath { get; set; }        

        public static bool ITSTxtResult { get; set; }

        public static string PrivySealUsrName { get; set; }
        public static string PrivySealUsrPwrd { get; set; }

        public static string PrivySealRegulatoryBody { get; set; }
        public static string PrivySealMainURL { get; set; }
        public static string PrivySealVersionURl { get; set; }

        public static string memberNrCompare { get; set; }

    }
}
