/*
 * Two static boolean flags shared process-wide; each is false until set.
 */
namespace BusinessLayer
{
    public class PVariables
    {
            public static bool BTabbOrgb { get; set; }
            public static bool BRaud { get; set; }
    }
}
