// Stands in for LibUsbDotNet 2.2 (LibUsbDotNet.Main): the registry entries sysfs gives, symbolic
// names, endpoint ids, error codes and transfers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace LibUsbDotNet.Main
{
    public enum ErrorCode
    {
        None = 0,
        IoTimedOut = -2,
        IoCancelled = -4,
        Win32Error = -5,
        DeviceNotFound = -6,
        IoEndpointGlobalCancelRedo = -7,
        AccessDenied = -8,
        NotSupported = -9
    }

    public enum DriverModeType { Unknown, LibUsb, WinUsb }

    public enum ReadEndpointID : byte { Ep01 = 0x81, Ep02 = 0x82, Ep03 = 0x83, Ep04 = 0x84 }

    public enum WriteEndpointID : byte { Ep01 = 0x01, Ep02 = 0x02, Ep03 = 0x03, Ep04 = 0x04 }

    public class UsbRegDeviceList : List<UsbRegistry> { }

    /// <summary>One USB device as sysfs lists it (/sys/bus/usb/devices/1-2).</summary>
    public class UsbRegistry
    {
        internal UsbRegistry(string sysfsPath)
        {
            SysfsPath = sysfsPath;
            Vid = Convert.ToInt32(ReadSysfs(sysfsPath, "idVendor"), 16);
            Pid = Convert.ToInt32(ReadSysfs(sysfsPath, "idProduct"), 16);
            string serial = ReadSysfs(sysfsPath, "serial");
            DeviceProperties["SerialNumber"] = serial;
            DeviceProperties["LocationInformation"] = Path.GetFileName(sysfsPath);
            SymbolicName = $@"\\?\usb#vid_{Vid:x4}&pid_{Pid:x4}#{serial}#{{{DeviceInterfaceGuids[0]}}}";
        }

        internal string SysfsPath { get; }
        public int Vid { get; }
        public int Pid { get; }
        public string SymbolicName { get; }
        public Dictionary<string, object> DeviceProperties { get; } = new Dictionary<string, object>();
        public Guid[] DeviceInterfaceGuids { get; } = { new Guid("a5dcbf10-6530-11d2-901f-00c04fb951ed") };

        /// <summary>The device when it is already open; null otherwise.</summary>
        public UsbDevice Device { get; internal set; }

        /// <summary>Opens /dev/bus/usb/BBB/DDD for transfers.</summary>
        public bool Open(out UsbDevice usbDevice)
        {
            usbDevice = null;
            try
            {
                int bus = int.Parse(ReadSysfs(SysfsPath, "busnum"));
                int dev = int.Parse(ReadSysfs(SysfsPath, "devnum"));
                var device = new LibUsb.LibUsbDevice(this, $"/dev/bus/usb/{bus:D3}/{dev:D3}");
                if (!device.IsOpen)
                    return false;
                Device = usbDevice = device;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static string ReadSysfs(string dir, string name)
        {
            string path = Path.Combine(dir, name);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
        }
    }

    /// <summary>The parts of a device's symbolic name ("\\?\usb#vid_XXXX&amp;pid_XXXX#serial#{guid}").</summary>
    public class UsbSymbolicName
    {
        private static readonly Regex Pattern = new Regex(@"vid_(?<vid>[0-9a-f]{4}).pid_(?<pid>[0-9a-f]{4})(#(?<serial>[^#]*))?", RegexOptions.IgnoreCase);

        public int Vid { get; private set; }
        public int Pid { get; private set; }
        public string SerialNumber { get; private set; } = string.Empty;

        public static UsbSymbolicName Parse(string symbolicName)
        {
            Match match = Pattern.Match(symbolicName ?? string.Empty);
            if (!match.Success)
                return new UsbSymbolicName();
            return new UsbSymbolicName
            {
                Vid = Convert.ToInt32(match.Groups["vid"].Value, 16),
                Pid = Convert.ToInt32(match.Groups["pid"].Value, 16),
                SerialNumber = match.Groups["serial"].Value
            };
        }
    }

    /// <summary>One bulk transfer; it runs when submitted, Wait gives its outcome.</summary>
    public class UsbTransfer : IDisposable
    {
        private int _transferred;
        private ErrorCode _result;

        internal ErrorCode SubmitError { get; private set; }
        public bool IsCancelled { get; private set; }
        public bool IsCompleted { get; private set; }

        internal void Run(LibUsb.LibUsbDevice device, byte endpoint, IntPtr buffer, int length, int timeout)
        {
            SubmitError = device.IsOpen ? ErrorCode.None : ErrorCode.DeviceNotFound;
            if (SubmitError == ErrorCode.None)
                _result = device.BulkTransfer(endpoint, buffer, length, timeout, out _transferred);
            IsCompleted = true;
        }

        public ErrorCode Wait(out int transferredCount)
        {
            transferredCount = _transferred;
            return IsCancelled ? ErrorCode.IoCancelled : _result;
        }

        public bool Cancel()
        {
            IsCancelled = true;
            return true;
        }

        public void Dispose() { }
    }
}
