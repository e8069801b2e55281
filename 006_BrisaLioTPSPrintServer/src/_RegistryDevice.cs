/*
 * Mutable holder that groups a LibUsbDotNet registry entry with its serial, location and printer
 * model configuration; every property is publicly settable.
 */
namespace BrisaLio.TPS.PrintServer
{
    using BrisaLio.TPS.Common.Configuration;

    using LibUsbDotNet.Main;

    internal class _RegistryDevice
    {
        #region Properties

        public string Location { get; set; }

        public IPrinterModelConfigurationItem Model { get; set; }

        public UsbRegistry RegistryDevice { get; set; }

        public string Serial { get; set; }

        #endregion Properties
    }
}
