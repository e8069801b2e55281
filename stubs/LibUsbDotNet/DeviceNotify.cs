// Stands in for LibUsbDotNet 2.2 (LibUsbDotNet.DeviceNotify): arrival/removal notices, found by
// comparing the sysfs device list every two seconds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LibUsbDotNet.Main;

namespace LibUsbDotNet.DeviceNotify
{
    public enum EventType { DeviceArrival, DeviceRemoveComplete }

    public class UsbDeviceNotifyInfo
    {
        internal UsbDeviceNotifyInfo(UsbRegistry registry)
        {
            IdVendor = registry.Vid;
            IdProduct = registry.Pid;
            SerialNumber = registry.DeviceProperties["SerialNumber"] as string;
        }

        public int IdVendor { get; }
        public int IdProduct { get; }
        public string SerialNumber { get; }
    }

    public class PortNotifyInfo
    {
        internal PortNotifyInfo(string name) { Name = name; }
        public string Name { get; }
    }

    public class DeviceNotifyEventArgs : EventArgs
    {
        internal DeviceNotifyEventArgs(EventType eventType, UsbRegistry registry)
        {
            EventType = eventType;
            Device = new UsbDeviceNotifyInfo(registry);
            Port = new PortNotifyInfo(registry.DeviceProperties["LocationInformation"] as string);
        }

        public EventType EventType { get; }
        public UsbDeviceNotifyInfo Device { get; }
        public PortNotifyInfo Port { get; }
    }

    public interface IDeviceNotifier
    {
        bool Enabled { get; set; }
        event EventHandler<DeviceNotifyEventArgs> OnDeviceNotify;
    }

    public static class DeviceNotifier
    {
        public static IDeviceNotifier OpenDeviceNotifier() => new SysfsDeviceNotifier();
    }

    internal class SysfsDeviceNotifier : IDeviceNotifier
    {
        private readonly Timer _timer;
        private Dictionary<string, UsbRegistry> _known = Snapshot();
        private bool _enabled;

        public SysfsDeviceNotifier() { _timer = new Timer(_ => Poll(), null, Timeout.Infinite, Timeout.Infinite); }

        public event EventHandler<DeviceNotifyEventArgs> OnDeviceNotify;

        public bool Enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                _timer.Change(value ? 2000 : Timeout.Infinite, value ? 2000 : Timeout.Infinite);
            }
        }

        private static Dictionary<string, UsbRegistry> Snapshot() => UsbDevice.AllDevices.ToDictionary(r => r.SysfsPath);

        private void Poll()
        {
            var now = Snapshot();
            foreach (var added in now.Where(kv => !_known.ContainsKey(kv.Key)))
                OnDeviceNotify?.Invoke(this, new DeviceNotifyEventArgs(EventType.DeviceArrival, added.Value));
            foreach (var removed in _known.Where(kv => !now.ContainsKey(kv.Key)))
                OnDeviceNotify?.Invoke(this, new DeviceNotifyEventArgs(EventType.DeviceRemoveComplete, removed.Value));
            _known = now;
        }
    }
}
