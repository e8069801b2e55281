/*
 * Holds the string keys used by the print server, such as names for results, errors, printers,
 * jobs, pings, USB events and print settings. Each value is spelled exactly like its field name,
 * so a key can be referred to through a field instead of repeating the literal.
 */
namespace BrisaLio.TPS.PrintServer
{
  internal static class ParamNames
  {
    /// <summary>
    /// The fields are static but not readonly, so an assignment anywhere in the assembly changes
    /// the key for every later reader.
    /// </summary>
    public static string ConfigurationParentFolderPath = "ConfigurationParentFolderPath";
    public static string Success = "Success";
    public static string PrintServerUncaughtException = "PrintServerUncaughtException";
    public static string PrintServerErrors = "PrintServerErrors";
    public static string PrintServerResult = "PrintServerResult";
    public static string PrintServer = "PrintServer";
    public static string UninitializeOnStop = "UninitializeOnStop";
    public static string PrinterDescriptor = "PrinterDescriptor";
    public static string PrinterType = "PrinterType";
    public static string Printers = "Printers";
    public static string PrinterName = "PrinterName";
    public static string ErrorString = "ErrorString";
    public static string PrintJob = "PrintJob";
    public static string PrintJobID = "PrintJobID";
    public static string InternalPing = "InternalPing";
    public static string UsbDeviceConnectionEventType = "UsbDeviceConnectionEventType";
    public static string EventType = "EventType";
    public static string EventArgs = "EventArgs";
    public static string Vid = "Vid";
    public static string Pid = "Pid";
    public static string SerialNumber = "SerialNumber";
    public static string Location = "Location";
    public static string DeviceNotifyEventArgs = "DeviceNotifyEventArgs";
    public static string Startup = "Startup";
    public static string PrintSpeed = "PrintSpeed";
    public static string PrintDensity = "PrintDensity";
  }
}
