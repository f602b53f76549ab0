/*
 * Holds process-wide static settings, two start/end year pairs and one flag, which every caller
 * reads and writes without synchronisation.
 */
namespace BusinessLayer
{
    public class GlobalITSVariables
    {
        #region Properties

        public static int cyStartYear { get; set; }
        public static int cyEndYear { get; set; }
        public static int actualStartYear { get; set; }
        public static int actualEndYear { get; set; }
        public static bool bUse { get; set; }

        #endregion
    }
}
