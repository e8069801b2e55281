/*
 * Connection event kinds. Unknown is the default value, and each alias shares the underlying value
 * of the name it is assigned.
 */
namespace BrisaLio.TPS.Cross {
    public enum UsbDeviceConnectionEventType {
        Unknown,
        DeviceArrival,
        DeviceRemovalComplete,
        None = Unknown,
        Connected = DeviceArrival,
        Disconnected = DeviceRemovalComplete
    }
}
