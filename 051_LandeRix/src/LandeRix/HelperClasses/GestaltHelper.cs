using LandeRix.Models;

namespace LandeRix.HelperClasses;

public static class GestaltHelper
{
    /// <summary>
    /// The address the discovery scan last saw for this MAC; null when it was not seen, and the
    /// caller then falls back to the stored address.
    /// </summary>
    public static string GetIPByMacAddress(string macAddress)
    {
        if (string.IsNullOrEmpty(macAddress)) return null;
        return FenlanorDetector.GetDetected()
            .Where(d => string.Equals(d.MacAddress, macAddress, StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(d => d.LastSeenUtc)
            .FirstOrDefault()?.IPAddress;
    }
}
