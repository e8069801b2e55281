using System.Runtime.InteropServices;

namespace Telbenix.SystemData.Service.Windows.Helper
{
    /// <summary>
    /// ole32 call that turns the licence COM class name (ProgID) into its CLSID
    /// </summary>
    internal static class CheckCspLicenseAdapter
    {
        [DllImport("ole32.dll", CharSet = CharSet.Unicode)]
        internal static extern int CLSIDFromString(string lpsz, out Guid pclsid);
    }
}
