/*
 * Gives callers a single print-server object for tag and receipt printers, passing every request
 * to one PrintServerThread built in the constructor and handed a reference back to this instance.
 * Initialize, Start, Stop, pings, resets, print jobs and printer configuration all return whatever
 * that thread returns. Going the other way, the internal On* methods raise this class's public
 * events. Tag result, receipt result and request-borne exception events share one lock, so they
 * fire one at a time. Name and model lists come from the static Config, not from the thread.
 */
using BrisaLio.Core;
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Common.Interfaces;
using BrisaLio.TPS.Cross;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrisaLio.TPS.PrintServer
{
    public class PrintServer : IPrintServer, IDisposable
    {

        #region Fields
        /// <summary>
        /// Set once in the constructor and never reassigned, so every member can call it without a
        /// null check until Dispose.
        /// </summary>
        private PrintServerThread _printServerThread;
        #endregion
        #region Constructors
        public PrintServer()
        {
            // The back-reference lets code inside the assembly reach the internal On* methods that
            // raise this object's events.
            this._printServerThread = new PrintServerThread(this);
        }
        #region Methods
        private void PrintServer_OnInternalPingResults(object sender, PrintServerThreadWorker.InternalPingResultsEventArgs e)
        {
            this._printServerThread.ProcessInternalPingResult(e.PingResults);
        }
        #endregion
        #endregion
        #region IPrintServer Members
        public event EventHandler<PrintServerResultEventArgs> InitializeResult;
        public event EventHandler<UsbDeviceConnectionEventArgs> UsbDeviceConnectionEvent;
        public event EventHandler<PrintServerResultEventArgs> PrintTagResult;
        public event EventHandler<PrintServerExceptionEventArgs> PrintUnhandledException;
        public event EventHandler<PrintServerResultEventArgs> PrintReceiptResult;
        public event EventHandler<PrinterStatusChangedEventArgs> PrinterStatusChangedEvent;
        public event EventHandler<InternalPrinterStatusChangedEventArgs> InternalPrinterStatusChangedEvent;
        public bool Initialized
        {
            // Readiness lives only in the thread; this class keeps no flag of its own.
            get { return this._printServerThread.Initialized; }
        }
        public void Initialize(string configurationParentFolderPath, ref PrintServerErrors errors)
        {
            this._printServerThread.Initialize(configurationParentFolderPath, ref errors);
        }
        public void Initialize(ref PrintServerErrors errors)
        {
            // Passes a null folder path, which leaves the choice of configuration folder to
            // PrintServerThread.Initialize.
            this._printServerThread.Initialize(null, ref errors);
        }
        public void Uninitialize()
        {
            this._printServerThread.Uninitialize();
        }
        internal void OnPrintServerInitialize(Common.PrintServerResultEventArgs e)
        {
            this.InitializeResult.RaiseIgnoreExceptions(this, e);
        }
        internal void OnUsbDeviceConnectionEvent(Common.UsbDeviceConnectionEventArgs e)
        {
            this.UsbDeviceConnectionEvent.RaiseIgnoreExceptions(this, e);
        }
        public PrintServerResult Start(ref PrintServerErrors errors)
        {
            return this._printServerThread.Start(ref errors);
        }
        public void Stop(bool uninitialize)
        {
            // The flag goes through unchanged, so whether stopping also uninitializes is decided
            // entirely by the thread.
            this._printServerThread.Stop(uninitialize);
        }
        public bool PingTagPrinter(string tagPrinterName, out int printJobID, out string error)
        {
            // Uses the fixed pair false and UsbDeviceConnectionEventType.None, the same arguments
            // PingReceiptPrinter passes.
            return this._printServerThread.PingTagPrinter(tagPrinterName, false, UsbDeviceConnectionEventType.None, out printJobID, out error);
        }
        public bool ResetTagPrinter(string tagPrinterName, out int printJobID, out string error)
        {
            return this._printServerThread.ResetTagPrinter(tagPrinterName, out printJobID, out error);
        }
        public bool FactoryResetTagPrinter(string tagPrinterName, out int printJobID, out string error)
        {
            return this._printServerThread.FactoryResetTagPrinter(tagPrinterName, out printJobID, out error);
        }
        public bool SetSpeedTagPrinter(string tagPrinterName, int speed, out int printJobID, out string error)
        {
            return this._printServerThread.SetSpeedTagPrinter(tagPrinterName, speed, out printJobID, out error);
        }
        public bool SetDensityTagPrinter(string tagPrinterName, int density, out int printJobID, out string error)
        {
            return this._printServerThread.SetDensityTagPrinter(tagPrinterName, density, out printJobID, out error);
        }
        public bool AutoSenseTagPrinter(string tagPrinterName, out int printJobID, out string error)
        {
            return this._printServerThread.AutoSenseTagPrinter(tagPrinterName, out printJobID, out error);
        }
        public bool PrintTag(TagPrintJob printJob, out int printJobID, out string error)
        {
            // The success flag, job id and error text all come straight from the thread, and this
            // class adds no checks of its own.
            return this._printServerThread.PrintTag(printJob, out printJobID, out error);
        }
        internal void OnUnhandledException(PrintServerRequest e)
        {
            // Takes the same lock as OnPrintTag and OnPrintReceipt, so an exception carried by a
            // request is never raised while a tag or receipt result is being raised.
            lock (this._printTagResultLock)
            {
                // The exception travels inside the request as a parameter stored under
                // ParamNames.PrintServerUncaughtException.
                var exception = e.GetParameter<Exception>(ParamNames.PrintServerUncaughtException);
                OnUnhandledException(exception);
            }
        }

        internal void OnUnhandledException(Exception e)
        {
            // Unlike the request overload, this overload takes no lock, so a direct call is not
            // ordered against result events.
            this.PrintUnhandledException.RaiseIgnoreExceptions(this, new PrintServerExceptionEventArgs(e));
        }
        /// <summary>
        /// Shared by OnUnhandledException(PrintServerRequest), OnPrintTag and OnPrintReceipt, so it
        /// orders all three kinds of notification.
        /// </summary>
        private object _printTagResultLock = new object();
        #region PrintTag members
        internal void OnPrintTag(Common.PrintServerResultEventArgs e)
        {
            lock (this._printTagResultLock)
            {
                this.PrintTagResult.RaiseIgnoreExceptions(this, e);
            }
        }
        public IEnumerable<string> TagPrinterNames
        {
            // The query is deferred, so each enumeration reads Config as it is at that moment and
            // keeps the configured printer order.
            get { return Config.TagPrinters.Select(p => p.Name); }
        }
        public IEnumerable<string> TagNames
        {
            // Sorted with the default string comparer, which is culture-sensitive, so the order
            // can differ from a plain ordinal sort.
            get { return Config.Tags.Select(item => item.Name).OrderBy(s => s); }
        }
        public IEnumerable<Common.Configuration.TagPrinterModelConfigurationItem> TagPrinterModels
        {
            get { return Config.TagPrinterModels; }
        }
        #endregion
        #region PrintReceipt members
        private object _printReceiptResultLock = new object();
        public bool PingReceiptPrinter(string receiptPrinterName, out int printJobID, out string error)
        {
            // Same fixed arguments as PingTagPrinter, so both pings take the same path in the
            // thread.
            return this._printServerThread.PingReceiptPrinter(receiptPrinterName, false, UsbDeviceConnectionEventType.None, out printJobID, out error);
        }
        public bool PrintReceipt(ReceiptPrintJob printJob, out int printJobID, out string error)
        {
            return this._printServerThread.PrintReceipt(printJob, out printJobID, out error);
        }
        internal void OnPrintReceipt(Common.PrintServerResultEventArgs e)
        {
            // Locks _printTagResultLock, the same object as OnPrintTag, so receipt and tag results
            // never fire at the same time.
            lock (this._printTagResultLock)
            {
                this.PrintReceiptResult.RaiseIgnoreExceptions(this, e);
            }
        }
        internal void OnPrinterStatusChanged(PrinterStatusChangedEventArgs e)
        {
            // Status change events take no lock and can overlap with result events.
            this.PrinterStatusChangedEvent.RaiseIgnoreExceptions(this, e);
        }
        internal void OnInternalPrinterStatusChanged(InternalPrinterStatusChangedEventArgs e)
        {
            this.InternalPrinterStatusChangedEvent.RaiseIgnoreExceptions(this, e);
        }
        public IEnumerable<string> ReceiptPrinterNames
        {
            // Deferred like TagPrinterNames, so the list reflects Config whenever it is
            // enumerated.
            get { return Config.ReceiptPrinters.Select(p => p.Name); }
        }
        public IEnumerable<string> ReceiptNames
        {
            // Ordered by the same default comparer as TagNames.
            get { return Config.Receipts.Select(item => item.Name).OrderBy(s => s); }
        }
        public IEnumerable<Common.Configuration.ReceiptPrinterModelConfigurationItem> ReceiptPrinterModels
        {
            get { return Config.ReceiptPrinterModels; }
        }
        #endregion
        #region Printer Configuration
        /// <summary>
        /// This method returns printers that have NOT ben configured to operate on this Print Server
        /// </summary>
        /// <param name="errors"></param>
        /// <returns></returns>
        public bool GetUnconfiguredUsbPrinters(PrinterType printerType, ref PrintServerErrors errors, out IEnumerable<Common.Configuration.IPrinterDescriptor> unconfiguredUsbPrinters)
        {
            // The query methods take errors by ref so the caller's error collection is passed in,
            // while ConfigurePrinter and UnconfigurePrinter use out.
            return this._printServerThread.GetUnconfiguredUsbPrinters(printerType, ref errors, out unconfiguredUsbPrinters);
        }
        /// <summary>
        /// This method returns printers that have been configured to operate on this Print Server
        /// </summary>
        /// <param name="errors"></param>
        /// <returns></returns>
        public bool GetConfiguredPrinters(PrinterType printerType, ref PrintServerErrors errors, out IEnumerable<Common.Configuration.IPrinterDescriptor> configuredPrinters)
        {
            return this._printServerThread.GetConfiguredPrinters(printerType, ref errors, out configuredPrinters);
        }
        public bool ConfigurePrinter(PrinterType printerType, Common.Configuration.IPrinterDescriptor printerDescriptor, out PrintServerErrors errors)
        {
            // Here errors is out, so the caller need not create it first and the thread must
            // assign it.
            return this._printServerThread.ConfigurePrinter(printerType, printerDescriptor, out errors);
        }
        public bool UnconfigurePrinter(PrinterType printerType, Common.Configuration.IPrinterDescriptor printerDescriptor, out PrintServerErrors errors)
        {
            return this._printServerThread.UnconfigurePrinter(printerType, printerDescriptor, out errors);
        }
        #endregion
        #endregion

        public void Dispose()
        {
            // Disposes only the thread; subscribers stay attached to the events.
            _printServerThread.Dispose();
        }
    }
}
