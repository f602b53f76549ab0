/*
 * Holds process-wide static string settings that any code can read or overwrite; each property
 * starts as null and keeps the last value assigned until the process ends.
 */
namespace BusinessLayer
{
    public class PsVariables
    {
        public static string sToken { get; set; }
        public static string sID { get; set; }
        public static string sListIssuer { get; set; }
        public static string credentials_ID { get; set; }
        public static string memberNrCompare { get; set; }
        public static string userEmail { get; set; }
        public static string holding_ID { get; set; }
        public static string sPath { get; set; }
        public static string sClientPath { get; set; }
        public static string sPng { get; set; }
        public static string sSvg { get; set; }
        public static string sPdf { get; set; }
    }
}
