/*
 * Holds three shared static string properties, named for a path, an application path and a URL.
 */
using DataLayer;
using System.Data.SqlClient;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using RestSharp;

namespace BusinessLayer
{
    public class XBRLVariables
    {
        public static string sPath { get; set; }
        public static string sAppPath { get; set; }
        public static string sURL { get; set; }

    }
}
