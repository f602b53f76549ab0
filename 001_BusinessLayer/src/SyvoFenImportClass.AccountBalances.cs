/*
 * Reads and resets balances of accounts in a client file opened through CreateoClient with the
 * "sup" argument. One method zeroes prior-year forecast balances for a set of account codes. The
 * other reads two prior-year adjusted balances and the extended description of one account and
 * packs them into a single delimited string. Each method opens its own client and closes it from a
 * finally or catch block once its account work ends, whether normally or by an exception.
 */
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
            var oClient = CreateoClient(sCWPath, "sup");
            CWAccounts cWAccounts = oClient.Accounts[CWGetAccountsType.gatAccount];
            // Iterates over a snapshot array of the dictionary. A code missing from the client
            // file may leave Get returning nothing, so the writes below would throw.
            try {
                foreach (var oKeyValuePair in oFileAccounts.ToArray()) {
                    CWAccount cWAccount = cWAccounts.Get(oKeyValuePair.Value);
                    // Prior year 1 has all twelve monthly forecast periods zeroed.
                    cWAccount.Balances.ForecastBalance[CWYearType.ytPrior1, CWBucketType.btMonthly, CWPeriodType.ptPeriod1, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[CWYearType.ytPrior1, CWBucketType.btMonthly, CWPeriodType.ptPeriod2, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[CWYearType.ytPrior1, CWBucketType.btMonthly, CWPeriodType.ptPeriod3, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[CWYearType.ytPrior1, CWBucketType.btMonthly, CWPeriodType.ptPeriod4, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[CWYearType.ytPrior1, CWBucketType.btMonthly, CWPeriodType.ptPeriod5, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[CWYearType.ytPrior1, CWBucketType.btMonthly, CWPeriodType.ptPeriod6, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[CWYearType.ytPrior1, CWBucketType.btMonthly, CWPeriodType.ptPeriod7, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[CWYearType.ytPrior1, CWBucketType.btMonthly, CWPeriodType.ptPeriod8, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[CWYearType.ytPrior1, CWBucketType.btMonthly, CWPeriodType.ptPeriod9, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[CWYearType.ytPrior1, CWBucketType.btMonthly, CWPeriodType.ptPeriod10, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[CWYearType.ytPrior1, CWBucketType.btMonthly, CWPeriodType.ptPeriod11, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[CWYearType.ytPrior1, CWBucketType.btMonthly, CWPeriodType.ptPeriod12, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    // For prior years 2 and 3, only the monthly period 12 forecast is zeroed.
                    cWAccount.Balances.ForecastBalance[CWYearType.ytPrior2, CWBucketType.btMonthly, CWPeriodType.ptPeriod12, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                    cWAccount.Balances.ForecastBalance[CWYearType.ytPrior3, CWBucketType.btMonthly, CWPeriodType.ptPeriod12, false, false, false, false, CWRoundType.rtDefault] = 0.0;
                }
            } finally {
                oClient.Close();
            }
            cWAccounts = null;
        }

        /// <summary>
        /// Returns the three values joined by "?" in the form "yearly?period12?description". For
        /// example, balances 1500.5 and -200 with description "Cash" give "1500.5?-200?Cash".
        /// </summary>
        public static string MSCOAGetSegmentsRAUD(string sAccNumber, string sCWPath) {
            CWClient oClient = null;
            try {
                double dYearlyBalance = 0.0;
                double dPeriod12Balance = 0.0;
                oClient = CreateoClient(sCWPath, "sup");
                CWAccount cWAccount = oClient.Accounts[CWGetAccountsType.gatAccount].Get(sAccNumber);
                string sExDescription = cWAccount.ExDescription;
                dYearlyBalance = Convert.ToDouble(cWAccount.Balances.AdjustedBalance[CWYearType.ytPrior1, CWBucketType.btYearly, CWPeriodType.ptDefault, true, false, false, false, CWRoundType.rtDefault]);
                dPeriod12Balance = Convert.ToDouble(cWAccount.Balances.AdjustedBalance[CWYearType.ytPrior1, CWBucketType.btMonthly, CWPeriodType.ptPeriod12, false, true, true, true, CWRoundType.rtDefault]);
                // Closing here covers the success path, because the catch below only runs on
                // failure.
                oClient.Close();
                // ToString uses the current culture, so the decimal separator may be a comma. A
                // description containing "?" yields more than three parts when the result is
                // split.
                return dYearlyBalance.ToString() + "?" + dPeriod12Balance.ToString() + "?" + sExDescription;
            } catch (Exception ex) {
                // oClient is still null if CreateoClient threw, so Close is skipped. After
                // logging, the original exception is rethrown to the caller.
                if (oClient != null) {
                    oClient.Close();
                }
                WriteToLogFile(ex.ToString());
                throw;
            }
        }
    }
}
