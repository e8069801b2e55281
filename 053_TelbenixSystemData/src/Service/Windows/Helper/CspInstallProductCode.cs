/*
 * Holds a static, mutable list of two installer code strings, one per installer kind named in the
 * comments.
 */
namespace Telbenix.SystemData.Service.Windows.Helper
{
    internal class CspInstallProductCode
    {
        internal static List<string> ProductCode = new List<string>
        {
            // WinInstaller code
            "7AB5E7046046FB044ACD63458B5F481C",

            // ACSInstaller code
            "08F19F05793DC7340B8C2621D83E5BE5"
        };
    }
}
