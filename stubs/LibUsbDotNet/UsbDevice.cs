// Stands in for LibUsbDotNet 2.2 (not served here): the USB device list, device, endpoint
// reader/writer and transfers the print server calls, over Linux's sysfs (/sys/bus/usb/devices)
// and usbfs (/dev/bus/usb) ioctls. On a machine with no USB printer the list is empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using LibUsbDotNet.Info;
using LibUsbDotNet.Main;

namespace LibUsbDotNet
{
    public class UsbError : EventArgs
    {
        public UsbError(ErrorCode errorCode, string description) { ErrorCode = errorCode; Description = description; }
        public ErrorCode ErrorCode { get; }
        public string Description { get; }
        public override string ToString() => $"{ErrorCode}: {Description}";
    }

    /// <summary>A whole device whose configuration and interfaces are chosen by the caller.</summary>
    public interface IUsbDevice
    {
        bool SetConfiguration(byte config);
        bool ClaimInterface(int interfaceID);
        bool ReleaseInterface(int interfaceID);
    }

    public abstract class UsbDevice
    {
        internal const string SysfsDevices = "/sys/bus/usb/devices";
        private readonly UsbRegistry _registry;

        protected UsbDevice(UsbRegistry registry) { _registry = registry; }

        /// <summary>Every USB device (not interface) sysfs lists.</summary>
        public static UsbRegDeviceList AllDevices
        {
            get
            {
                var list = new UsbRegDeviceList();
                if (!Directory.Exists(SysfsDevices))
                    return list;
                foreach (string dir in Directory.GetDirectories(SysfsDevices).OrderBy(d => d))
                {
                    if (File.Exists(Path.Combine(dir, "idVendor")))
                        list.Add(new UsbRegistry(dir));
                }
                return list;
            }
        }

        public static bool OpenUsbDevice(ref Guid deviceInterfaceGuid, out UsbDevice usbDevice)
        {
            Guid guid = deviceInterfaceGuid;
            UsbRegistry registry = AllDevices.FirstOrDefault(r => r.DeviceInterfaceGuids.Contains(guid));
            usbDevice = null;
            return registry != null && registry.Open(out usbDevice);
        }

        public UsbRegistry UsbRegistryInfo => _registry;
        public abstract bool IsOpen { get; }
        public DriverModeType DriverMode => DriverModeType.LibUsb;
        public UsbDeviceInfo Info => new UsbDeviceInfo(_registry);

        public IEnumerable<UsbConfigInfo> Configs
        {
            get
            {
                var endpoints = new List<UsbEndpointInfo>();
                foreach (string ep in Directory.GetDirectories(_registry.SysfsPath, "*:*").SelectMany(i => Directory.GetDirectories(i, "ep_*")))
                    endpoints.Add(new UsbEndpointInfo(new UsbEndpointDescriptor(
                        Convert.ToByte(UsbRegistry.ReadSysfs(ep, "bEndpointAddress"), 16),
                        Convert.ToByte(UsbRegistry.ReadSysfs(ep, "bmAttributes"), 16),
                        Convert.ToInt16(UsbRegistry.ReadSysfs(ep, "wMaxPacketSize"), 16))));
                return new[] { new UsbConfigInfo(new[] { new UsbInterfaceInfo(endpoints) }) };
            }
        }

        public abstract bool Close();
        public abstract UsbEndpointReader OpenEndpointReader(ReadEndpointID readEndpointID);
        public abstract UsbEndpointWriter OpenEndpointWriter(WriteEndpointID writeEndpointID);
    }

    public abstract class UsbEndpointBase : IDisposable
    {
        internal UsbEndpointBase(LibUsb.LibUsbDevice device, byte endpointID) { Device = device; EpNum = endpointID; }
        internal LibUsb.LibUsbDevice Device { get; }
        public byte EpNum { get; }

        /// <summary>Clears a halted endpoint.</summary>
        public bool Reset() => Device.ClearHalt(EpNum);

        protected ErrorCode Submit(IntPtr buffer, int offset, int length, int timeout, out UsbTransfer transfer)
        {
            transfer = new UsbTransfer();
            transfer.Run(Device, EpNum, buffer + offset, length, timeout);
            return transfer.SubmitError;
        }

        public void Dispose() { }
    }

    public class UsbEndpointReader : UsbEndpointBase
    {
        internal UsbEndpointReader(LibUsb.LibUsbDevice device, byte endpointID) : base(device, endpointID) { }

        public ErrorCode SubmitAsyncTransfer(byte[] buffer, int offset, int length, int timeout, out UsbTransfer transfer)
        {
            GCHandle pinned = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try { return Submit(pinned.AddrOfPinnedObject(), offset, length, timeout, out transfer); }
            finally { pinned.Free(); }
        }
    }

    public class UsbEndpointWriter : UsbEndpointBase
    {
        internal UsbEndpointWriter(LibUsb.LibUsbDevice device, byte endpointID) : base(device, endpointID) { }

        public ErrorCode SubmitAsyncTransfer(IntPtr buffer, int offset, int length, int timeout, out UsbTransfer transfer)
            => Submit(buffer, offset, length, timeout, out transfer);
    }
}
