/*
 * Identifies a printer model by manufacturer and model name, gives its USB ids, endpoints, write
 * timeout and serial-number traits, and names the printer class as a Type.
 */
using System;

namespace BrisaLio.TPS.Common.Configuration
{
    public interface IPrinterModelConfigurationItem
    {
        string Manufacturer { get; }
        string Model { get; }

        ushort UsbVid { get; }
        ushort UsbPid { get; }
        byte UsbEndPointIn { get; }
        byte UsbEndPointOut { get; }
        int UsbWriteTimeoutMilliseconds { get; }
        bool UsbHasSerialNumber { get; }
        bool UsbHasUniqueSerialNumber { get; }

        Type PrinterClassType { get; }
    }
}
