namespace LandeRix.Models;

/// <summary>
/// Devices seen by the network discovery scan, by MAC address. The scan itself broadcasts on the
/// local network, which this build does not do, so the list only holds what is added to it.
/// </summary>
public class FenlanorDetector
{
    private static readonly List<FenlanorDetector> _detected = new List<FenlanorDetector>();
    private static DateTime _lastScanUtc = DateTime.MinValue;

    public string MacAddress { get; set; }
    public string IPAddress { get; set; }
    public DateTime LastSeenUtc { get; set; }

    public static List<FenlanorDetector> GetDetected()
    {
        lock (_detected) return _detected.ToList();
    }

    public bool DetectedInLastScan() => LastSeenUtc >= _lastScanUtc;
}
