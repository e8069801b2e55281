/*
 * Contract for the print server that owns configuration and the tag and receipt printers. A caller
 * initializes it (optionally from a configuration folder), checks Initialized, then calls Start
 * and later Stop. Printers are listed, configured or unconfigured per PrinterType, with errors
 * passed back through a PrintServerErrors argument. The tag and receipt halves mirror each other.
 * Each has ping and print calls that hand back a job id and an error string, its own result event,
 * and lists of printer names, layout names and models. USB device connection changes arrive
 * through a separate event.
 */
using System;
using System.Collections.Generic;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Interfaces
{
    public interface IPrintServer : IDisposable
    {
        event EventHandler<PrintServerResultEventArgs> InitializeResult;
        event EventHandler<UsbDeviceConnectionEventArgs> UsbDeviceConnectionEvent;

        /// <summary>
        /// Both overloads take errors by ref, so each call works on the caller's own
        /// PrintServerErrors.
        /// </summary>
        void Initialize(string configurationParentFolderPath, ref PrintServerErrors errors);
        void Initialize(ref PrintServerErrors errors);
        void Uninitialize();
        bool Initialized { get; }

        PrintServerResult Start(ref PrintServerErrors errors);

        /// <summary>
        /// The flag lets one call both stop and uninitialize the server.
        /// </summary>
        void Stop(bool uninitialize);

        bool GetConfiguredPrinters(PrinterType printerType, ref PrintServerErrors errors,
            out IEnumerable<Configuration.IPrinterDescriptor> configuredPrinters);

        bool GetUnconfiguredUsbPrinters(PrinterType printerType, ref PrintServerErrors errors,
            out IEnumerable<Configuration.IPrinterDescriptor> unconfiguredUsbPrinters);

        bool ConfigurePrinter(PrinterType printerType,
            BrisaLio.TPS.Common.Configuration.IPrinterDescriptor printerDescriptor,
            out PrintServerErrors errors);
        bool UnconfigurePrinter(PrinterType printerType, BrisaLio.TPS.Common.Configuration.IPrinterDescriptor printerDescriptor,
            out PrintServerErrors errors);

        


        #region tag printing ping
        event EventHandler<PrintServerResultEventArgs> PrintTagResult;
        
        /// <summary>
        /// Returns success as a bool, and the job id and error text through out parameters.
        /// </summary>
        bool PingTagPrinter(string tagPrinterName, out int printJobID, out string error);

        bool PrintTag(TagPrintJob printJob, out int printJobID, out string error);



        IEnumerable<string> TagPrinterNames { get; }
        IEnumerable<string> TagNames { get; }

        IEnumerable<BrisaLio.TPS.Common.Configuration.TagPrinterModelConfigurationItem> TagPrinterModels { get; }
        #endregion

        #region receipt printing ping
        event EventHandler<PrintServerResultEventArgs> PrintReceiptResult;
        bool PingReceiptPrinter(string receiptPrinterName, out int printJobID, out string error);
        bool PrintReceipt(ReceiptPrintJob printJob, out int printJobID, out string error);

        IEnumerable<string> ReceiptPrinterNames { get; }
        IEnumerable<string> ReceiptNames { get; }

        IEnumerable<BrisaLio.TPS.Common.Configuration.ReceiptPrinterModelConfigurationItem> ReceiptPrinterModels { get; }
        #endregion
    }
}
