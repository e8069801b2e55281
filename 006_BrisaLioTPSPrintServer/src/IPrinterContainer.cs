/*
 * Defines a disposable printer holder. It offers Initialize with error collection, plus Print,
 * which takes a job of type J (a PrintJob), and Ping, both returning an int. It also exposes
 * status properties and events for print results, ping results, status changes, uncaught
 * exceptions and the end of the printer thread, whose event arguments carry a T.
 */
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Cross;
using System;

namespace BrisaLio.TPS.PrintServer
{
    internal interface IPrinterContainer<T, J> : IDisposable where J : PrintJob
    {
        event EventHandler<PrinterEventArgs<T>> PrinterThreadTerminated;
        event EventHandler<PrintServerResultEventArgs> OnPrintResult;
        event EventHandler<InternalPingResultEventArgs> OnPingResult;
        event EventHandler<UnhandledExceptionEventArgs> OnUncaughtException;
        event EventHandler<PrinterStatusChangedEventArgs> OnPrinterStatusChanged;
        event EventHandler<InternalPrinterStatusChangedEventArgs> OnInternalPrinterStatusChanged;

        bool Initialize(ref PrintServerErrors errors);

        /// <summary>
        /// Code that calls Connected gets a compiler warning pointing it to the two status
        /// properties.
        /// </summary>
        [Obsolete("Connected is deprecated, use PrinterStatus for connection status & InternalPrinterStatus for tag printer status")]
        bool Connected();
        PrinterStatus PrinterStatus { get; }
        InternalPrinterStatus InternalPrinterStatus { get; }
        string Name { get; }
        int Print(J printJob);
        int Ping(bool internalPing, UsbDeviceConnectionEventType eventType);
    }
}
