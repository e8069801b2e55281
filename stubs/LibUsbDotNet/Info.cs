// Stands in for LibUsbDotNet 2.2 (LibUsbDotNet.Info): the descriptors read from sysfs.
using System.Collections.Generic;
using LibUsbDotNet.Main;

namespace LibUsbDotNet.Info
{
    public class UsbDeviceInfo
    {
        internal UsbDeviceInfo(UsbRegistry registry) { SerialString = registry.DeviceProperties["SerialNumber"] as string; }
        public string SerialString { get; }
    }

    public class UsbConfigInfo
    {
        internal UsbConfigInfo(IEnumerable<UsbInterfaceInfo> interfaces) { InterfaceInfoList = new List<UsbInterfaceInfo>(interfaces); }
        public List<UsbInterfaceInfo> InterfaceInfoList { get; }
    }

    public class UsbInterfaceInfo
    {
        internal UsbInterfaceInfo(IEnumerable<UsbEndpointInfo> endpoints) { EndpointInfoList = new List<UsbEndpointInfo>(endpoints); }
        public List<UsbEndpointInfo> EndpointInfoList { get; }
    }

    public class UsbEndpointInfo
    {
        internal UsbEndpointInfo(UsbEndpointDescriptor descriptor) { Descriptor = descriptor; }
        public UsbEndpointDescriptor Descriptor { get; }
    }

    public class UsbEndpointDescriptor
    {
        internal UsbEndpointDescriptor(byte endpointID, byte attributes, short maxPacketSize)
        {
            EndpointID = endpointID;
            Attributes = attributes;
            MaxPacketSize = maxPacketSize;
        }

        public byte EndpointID { get; }
        public byte Attributes { get; }
        public short MaxPacketSize { get; }
    }
}
