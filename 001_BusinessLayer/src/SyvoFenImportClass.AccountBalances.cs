using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using SyvoFen;
using System.Windows.Forms;

namespace BusinessLayer {
    public partial class SyvoFenImportClass {
        /// <summary>
        /// Zeroes forecast balances for every account code held as a value in oFileAccounts; the
        /// keys are not used. Opens the client at sCWPath with "sup" credentials and closes it
        /// after all accounts are processed, or when a write throws.
        /// </summary>
        public static void mSCOASetORGBAddionalAccounntsfromObj(string sCWPath, Dictionary<string, string> oFileAccounts) {
            CWYearType cWYearType1 = CWYearType.ytPrior1;
            CWYearType cWYearType2 = CWYearType.ytPrior2;
            CWYearType cWYearType3 = CWYearType.ytPrior3;
            CWPeriodType cWPeriodType1;
            CWPeriodType cWPeriodType2;
            CWPeriodType cWPeriodType3;
            CWPeriodType cWPeriodType4;
            CWPeriodType cWPeriodType5;
            CWPeriodType cWPeriodType6;
            CWPeriodType cWPeriodType7;
            CWPeriodType cWPeriodType8;
            CWPeriodType cWPeriodType9;
            CWPeriodType cWPeriodType10;
            CWPeriodType cWPeriodType11;
            CWPeriodType cWPeriodType12;

            cWPeriodType1 = CWPeriodType.ptPeriod1;
            cWPeriodType2 = CWPeriodType.ptPeriod2;
            cWPeriodType3 = CWPeriodType.ptPeriod3;
            cWPeriodType4 = CWPeriodType.ptPeriod4;
            cWPeriodType5 = CWPeriodType.ptPeriod5;
            cWPeriodType6 = CWPeriodType.ptPeriod6;
            cWPeriodType7 = CWPeriodType.ptPeriod7;
            cWPeriodType8 = CWPeriodType.ptPeriod8;
            cWPeriodType9 = CWPeriodType.ptPeriod9;
            cWPeriodType10 = CWPeriodType.ptPeriod10;
            cWPeriodType11 = CWPeriodType.ptPeriod11;
            cWPeriodType12 = CWPeriodType.ptPeriod12;
            var oClient = CreateoClient(sCWPath, "sup");
            CWAccounts cWAccounts1 = oClient.Accounts[CWGetAccountsType.gatAccount];
            // Iterates over a snapshot array of the dictionary. A code missing from the client
            // file may leave Get returning nothing, so the writes below would throw.
            try {
                foreach (var oKeyValuePair in oFileAccounts.ToArray()) {
                    string str1 = oKeyValuePair.Value;
                    CWAccount cWAccount = cWAccounts1.Get(str1);
                    // Prior1 is cleared for all twelve monthly periods, while Prior2 and Prior3 only
                    // have period 12 cleared, so only their year-end forecast is reset.
                    cWAccount.Balances.ForecastBalance[cWYearType1, CWBucketType.btMonthly, cWPeriodType1, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[cWYearType1, CWBucketType.btMonthly, cWPeriodType2, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[cWYearType1, CWBucketType.btMonthly, cWPeriodType3, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[cWYearType1, CWBucketType.btMonthly, cWPeriodType4, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[cWYearType1, CWBucketType.btMonthly, cWPeriodType5, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[cWYearType1, CWBucketType.btMonthly, cWPeriodType6, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[cWYearType1, CWBucketType.btMonthly, cWPeriodType7, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[cWYearType1, CWBucketType.btMonthly, cWPeriodType8, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[cWYearType1, CWBucketType.btMonthly, cWPeriodType9, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[cWYearType1, CWBucketType.btMonthly, cWPeriodType10, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[cWYearType1, CWBucketType.btMonthly, cWPeriodType11, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[cWYearType1, CWBucketType.btMonthly, cWPeriodType12, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[cWYearType2, CWBucketType.btMonthly, cWPeriodType12, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[cWYearType3, CWBucketType.btMonthly, cWPeriodType12, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                }
            } finally {
                oClient.Close();
            }
            cWAccounts1 = null;
        }

        /// <summary>
        /// Returns three fields joined by '?': yearly adjusted balance, period-12 adjusted balance,
        /// extended description. For example, balances 1500 and -200 with description "Rates" give
        /// "1500?-200?Rates".
        /// </summary>
        public static string MSCOAGetSegmentsRAUD(string sAccNumber, string sCWPath) {
            CWClient oClient = null;
            try {
                double num1 = 0.0;
                double num2 = 0.0;
                oClient = CreateoClient(sCWPath, "sup");
                CWAccount cWAccount1 = oClient.Accounts[CWGetAccountsType.gatAccount].Get(sAccNumber);
                string exDescription1 = cWAccount1.ExDescription;
                // The yearly bucket with the first flag true is read first, and the period-12
                // monthly value with the last three flags true is read second. Callers depend on
                // this order when splitting the string.
                num1 = Convert.ToDouble(cWAccount1.Balances.AdjustedBalance[CWYearType.ytPrior1, CWBucketType.btYearly, CWPeriodType.ptDefault, true, false, false, false, CWRoundType.rtDefault]);
                num2 = Convert.ToDouble(cWAccount1.Balances.AdjustedBalance[CWYearType.ytPrior1, CWBucketType.btMonthly, CWPeriodType.ptPeriod12, false, true, true, true, CWRoundType.rtDefault]);
                oClient.Close();
                return num1.ToString() + "?" + num2.ToString() + "?" + exDescription1;
            } catch (Exception ex) {
                if (oClient != null) {
                    oClient.Close();
                }
                WriteToLogFile(ex.ToString());
                throw;
            }
        }
    }
}
