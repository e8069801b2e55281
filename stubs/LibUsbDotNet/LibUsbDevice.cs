// Stands in for LibUsbDotNet 2.2 (LibUsbDotNet.LibUsb): a whole device opened through Linux usbfs;
// bulk transfers, interface claims and resets are usbfs ioctls.
using System;
using System.Runtime.InteropServices;
using LibUsbDotNet.Main;

namespace LibUsbDotNet.LibUsb
{
    public class LibUsbDevice : UsbDevice, IUsbDevice
    {
        private const uint USBDEVFS_SETCONFIGURATION = 0x80045505;
        private const uint USBDEVFS_BULK = 0xC0185502;
        private const uint USBDEVFS_CLAIMINTERFACE = 0x8004550F;
        private const uint USBDEVFS_RELEASEINTERFACE = 0x80045510;
        private const uint USBDEVFS_RESET = 0x5514;
        private const uint USBDEVFS_CLEAR_HALT = 0x80045515;
        private const int ETIMEDOUT = 110;

        [StructLayout(LayoutKind.Sequential)]
        private struct BulkTransferRequest
        {
            public uint Endpoint;
            public uint Length;
            public uint Timeout;
            public IntPtr Data;
        }

        [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] private static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int ioctl(int fd, nuint request, ref uint value);
        [DllImport("libc", SetLastError = true)] private static extern int ioctl(int fd, nuint request, ref BulkTransferRequest value);
        [DllImport("libc", SetLastError = true)] private static extern int ioctl(int fd, nuint request, IntPtr value);

        private int _fd;

        internal LibUsbDevice(UsbRegistry registry, string usbfsPath) : base(registry)
        {
            _fd = open(usbfsPath, 2 /* O_RDWR */);
        }

        public override bool IsOpen => _fd >= 0;

        public bool SetConfiguration(byte config) { uint c = config; return IsOpen && ioctl(_fd, USBDEVFS_SETCONFIGURATION, ref c) == 0; }
        public bool ClaimInterface(int interfaceID) { uint i = (uint)interfaceID; return IsOpen && ioctl(_fd, USBDEVFS_CLAIMINTERFACE, ref i) == 0; }
        public bool ReleaseInterface(int interfaceID) { uint i = (uint)interfaceID; return IsOpen && ioctl(_fd, USBDEVFS_RELEASEINTERFACE, ref i) == 0; }
        public bool ResetDevice() => IsOpen && ioctl(_fd, USBDEVFS_RESET, IntPtr.Zero) == 0;
        internal bool ClearHalt(byte endpoint) { uint e = endpoint; return IsOpen && ioctl(_fd, USBDEVFS_CLEAR_HALT, ref e) == 0; }

        internal ErrorCode BulkTransfer(byte endpoint, IntPtr buffer, int length, int timeout, out int transferred)
        {
            var transfer = new BulkTransferRequest { Endpoint = endpoint, Length = (uint)length, Timeout = (uint)timeout, Data = buffer };
            int result = ioctl(_fd, USBDEVFS_BULK, ref transfer);
            transferred = Math.Max(result, 0);
            if (result >= 0)
                return ErrorCode.None;
            return Marshal.GetLastWin32Error() == ETIMEDOUT ? ErrorCode.IoTimedOut : ErrorCode.Win32Error;
        }

        public override UsbEndpointReader OpenEndpointReader(ReadEndpointID readEndpointID) => new UsbEndpointReader(this, (byte)readEndpointID);
        public override UsbEndpointWriter OpenEndpointWriter(WriteEndpointID writeEndpointID) => new UsbEndpointWriter(this, (byte)writeEndpointID);

        public override bool Close()
        {
            if (_fd >= 0)
                close(_fd);
            _fd = -1;
            return true;
        }
    }
}
