/*
 * Turns each public call into a numbered request and queues it to a single worker that owns the
 * queue. Calls that need an answer create the request with a wait handle, block until the worker
 * signals it, then read named results such as Success, ErrorString and PrintJobID from the request
 * object the worker returns. Fire-and-forget calls queue without a handle and return at once.
 * Traffic also flows the other way: worker events are forwarded to the owning PrintServer, and USB
 * plug notifications become queued requests. Initialize must run first, since it starts the worker
 * and enables the USB notifier that Stop later disables.
 */
#region usings

using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using Microsoft.Win32;

using BrisaLio.TPS.Common;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Cross;

#endregion usings

namespace BrisaLio.TPS.PrintServer
{
    /// <summary>
    /// Pairs one PrintServer with one worker, which it creates in the constructor and disposes in
    /// Dispose.
    /// </summary>
    internal class PrintServerThread : IDisposable
    {
        #region delegates

        /// <summary>
        /// Parameterless delegate used to hand the open and close methods to
        /// SystemEvents.InvokeOnEventsThread, which takes a Delegate.
        /// </summary>
        private delegate void DelegateInvoker();

        #endregion delegates

        #region fields

        /// <summary>
        /// Receives every worker event forwarded by the handlers below.
        /// </summary>
        private PrintServer _printServer;
        /// <summary>
        /// Owns the request queue and the thread that processes it; every request built here goes
        /// through it.
        /// </summary>
        private PrintServerThreadWorker printServerThreadWorker;
        /// <summary>
        /// Created lazily on first open and kept afterwards, so later hooks re-enable the same
        /// instance.
        /// </summary>
        private LibUsbDotNet.DeviceNotify.IDeviceNotifier _usbDeviceNotifier;

        /// <summary>
        /// Static and incremented atomically in CreateRequest, so request IDs are unique across
        /// every instance in the process.
        /// </summary>
        public static Int32 PrintServerRequestIDCounter;
        internal static Int32 PrintJobIDCounter;

        #endregion fields

        #region static constructor

        static PrintServerThread()
        {
        }

        #endregion static constructor

        #region constructor

        /// <summary>
        /// Worker events are hooked here once. Receipt results arrive at PrintServer.OnPrintReceipt,
        /// tag results at PrintServer.OnPrintTag.
        /// </summary>
        public PrintServerThread(PrintServer printServer)
        {
            _printServer = printServer;

            // Run is called only from Initialize, so handlers are attached here before any request
            // can be processed.
            printServerThreadWorker = new PrintServerThreadWorker();
            printServerThreadWorker.InitializeResult += PrintServerThreadWorker_InitializeResult;
            printServerThreadWorker.PrintTagResult += PrintServerThreadWorker_PrintTagResult;
            printServerThreadWorker.PrintReceiptResult += (sender, e) => _printServer.OnPrintReceipt(e);
            printServerThreadWorker.PrintUnhandledException += PrintServerThreadWorker_PrintUnhandledException;
            printServerThreadWorker.PrinterStatusChangedEvent += (sender, e) => _printServer.OnPrinterStatusChanged(e);
            printServerThreadWorker.InternalPrinterStatusChangedEvent += PrintServerThreadWorker_InternalPrinterStatusChangedEvent;
            printServerThreadWorker.UsbDeviceConnectionEvent += PrintServerThreadWorker_UsbDeviceConnectionEvent;
        }

        #endregion constructor

        #region printServerThreadWorker events handlers

        /// <summary>
        /// Each handler below passes its arguments unchanged to the matching PrintServer callback,
        /// on whatever thread the worker raises the event.
        /// </summary>
        private void PrintServerThreadWorker_UsbDeviceConnectionEvent(object sender, UsbDeviceConnectionEventArgs e)
        {
            _printServer.OnUsbDeviceConnectionEvent(e);
        }

        private void PrintServerThreadWorker_PrintUnhandledException(object sender, PrintServerExceptionEventArgs e)
        {
            // Only the exception travels on, not the event args object.
            _printServer.OnUnhandledException(e.Exception);
        }

        private void PrintServerThreadWorker_PrintTagResult(object sender, PrintServerResultEventArgs e)
        {
            _printServer.OnPrintTag(e);
        }

        private void PrintServerThreadWorker_InternalPrinterStatusChangedEvent(object sender, InternalPrinterStatusChangedEventArgs e)
        {
            _printServer.OnInternalPrinterStatusChanged(e);
        }

        private void PrintServerThreadWorker_InitializeResult(object sender, PrintServerResultEventArgs e)
        {
            _printServer.OnPrintServerInitialize(e);
        }

        #endregion printServerThreadWorker events handlers

        #region private methods

        #region request management

        /// <summary>
        /// Queues the request and, for blocking requests, waits for the worker's answer; the
        /// returned object, not the one passed in, holds the results.
        /// </summary>
        private PrintServerRequest AddToServerQueue(PrintServerRequest request)
        {
            this.printServerThreadWorker.AddToQueue(request);

            // A null handle marks a non-blocking request, so it returns without waiting.
            if (request.WaitHandle != null)
            {
                // Waits with no timeout until the worker signals this request's handle.
                request.WaitHandle.WaitOne();
                // Each blocking request gets its own new ManualResetEvent from CreateRequest, so
                // closing it here affects no other request.
                request.WaitHandle.Close();
                // Results are fetched by ID; every blocking caller assigns this back to its
                // request variable before reading results.
                return this.printServerThreadWorker.RetrievePrintServerResults(request.RequestID);
            }

            // Non-blocking callers ignore this return value.
            return null;
        }

        /// <summary>
        /// Gives each request a fresh ID and, when blocking, an unsignalled handle for
        /// AddToServerQueue to wait on.
        /// </summary>
        private PrintServerRequest CreateRequest(PrintServerRequestType requestType, Boolean blocking)
        {
            // Atomic even with several threads calling: if the counter is 41, this call gets 42
            // and the next one gets 43. Interlocked.Increment wraps from Int32.MaxValue to
            // Int32.MinValue rather than throwing.
            Int32 requestID = Interlocked.Increment(ref PrintServerRequestIDCounter);

            if (blocking == true)
            {
                return new PrintServerRequest(requestID, requestType, new ManualResetEvent(false));
            }
            else
            {
                return new PrintServerRequest(requestID, requestType, null);
            }
        }

        #endregion request management

        /// <summary>
        /// Reads all three results whatever the outcome, so printJobID and error are set even when
        /// Success is false.
        /// </summary>
        private bool HandleResult(PrintServerRequest request, out int printJobID, out string error)
        {
            printJobID = request.GetResult<int>(ParamNames.PrintJobID);
            error = request.GetResult<string>(ParamNames.ErrorString);
            return request.GetResult<bool>(ParamNames.Success);
        }

        private PrintServerResult HandleResult(PrintServerRequest request, out PrintServerErrors errors)
        {
            errors = request.GetResult<PrintServerErrors>(ParamNames.PrintServerErrors);

            return request.GetResult<PrintServerResult>(ParamNames.PrintServerResult);
        }

        #endregion private methods

        #region internal interface

        /// <summary>
        /// Reads the worker's flag directly instead of queueing a request, so it does not wait
        /// behind queued work.
        /// </summary>
        public Boolean Initialized
        {
            get
            {
                return printServerThreadWorker.Initialized;
            }
        }

        /// <summary>
        /// The errors argument is not written; the Initialize outcome comes back through
        /// InitializeResult and OnPrintServerInitialize.
        /// </summary>
        public void Initialize(String configurationParentFolderPath, ref PrintServerErrors errors)
        {
            // NOTE: any error during initialization is notified by event

            printServerThreadWorker.Run();

            // The worker is started before the notifier is enabled, and the notifier before the
            // Initialize request is queued.
            _HookUsbDeviceNotifier();

            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.Initialize,
                    false // non blocking
                );
            request.AddParameter(ParamNames.ConfigurationParentFolderPath, configurationParentFolderPath);

            // Non-blocking, so this returns before the worker has read the configuration folder
            // path.
            AddToServerQueue(request);
        }

        /// <summary>
        /// Queued behind any earlier requests and returns before the worker handles it.
        /// </summary>
        public void Uninitialize()
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.Uninitialize,
                    false // non blocking
                );

            AddToServerQueue(request);
        }

        /// <summary>
        /// Blocks until the worker answers; errors, the printer list and the return value all come
        /// from the request the worker returns.
        /// </summary>
        public Boolean GetUnconfiguredUsbPrinters(PrinterType printerType, ref PrintServerErrors errors, out IEnumerable<IPrinterDescriptor> unconfiguredUsbPrinters)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.GetUnconfiguredUsbPrinters,
                    true // blocking
                );
            request.AddParameter(ParamNames.PrinterType, printerType);

            request = AddToServerQueue(request);

            errors = request.GetResult<PrintServerErrors>(ParamNames.PrintServerErrors);
            unconfiguredUsbPrinters = request.GetResult<IEnumerable<IPrinterDescriptor>>(ParamNames.Printers);

            return request.GetResult<Boolean>(ParamNames.Success);
        }

        /// <summary>
        /// Same blocking pattern as GetUnconfiguredUsbPrinters, asking for configured printers
        /// instead.
        /// </summary>
        public Boolean GetConfiguredPrinters(PrinterType printerType, ref PrintServerErrors errors, out IEnumerable<IPrinterDescriptor> configuredPrinters)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.GetConfiguredPrinters,
                    true // blocking
                );
            request.AddParameter(ParamNames.PrinterType, printerType);

            request = AddToServerQueue(request);

            errors = request.GetResult<PrintServerErrors>(ParamNames.PrintServerErrors);
            configuredPrinters = request.GetResult<IEnumerable<IPrinterDescriptor>>(ParamNames.Printers);

            return request.GetResult<Boolean>(ParamNames.Success);
        }

        /// <summary>
        /// Blocks until the worker has applied the descriptor; errors is always assigned from the
        /// returned request.
        /// </summary>
        public Boolean ConfigurePrinter(PrinterType printerType, IPrinterDescriptor printerDescriptor, out PrintServerErrors errors)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.ConfigurePrinter,
                    true // blocking
                );
            request.AddParameter(ParamNames.PrinterType, printerType);
            request.AddParameter(ParamNames.PrinterDescriptor, printerDescriptor);

            request = AddToServerQueue(request);

            errors = request.GetResult<PrintServerErrors>(ParamNames.PrintServerErrors);

            return request.GetResult<Boolean>(ParamNames.Success);
        }

        /// <summary>
        /// Mirror of ConfigurePrinter with the same parameters and results.
        /// </summary>
        public Boolean UnconfigurePrinter(PrinterType printerType, IPrinterDescriptor printerDescriptor, out PrintServerErrors errors)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.UnconfigurePrinter,
                    true // blocking
                );
            request.AddParameter(ParamNames.PrinterType, printerType);
            request.AddParameter(ParamNames.PrinterDescriptor, printerDescriptor);

            request = AddToServerQueue(request);

            errors = request.GetResult<PrintServerErrors>(ParamNames.PrintServerErrors);

            return request.GetResult<Boolean>(ParamNames.Success);
        }

        /// <summary>
        /// Returns Ok without queueing anything.
        /// </summary>
        public PrintServerResult Start(ref PrintServerErrors errors)
        {
            // NOTE: any error during start is notified by event

            return PrintServerResult.Ok;
        }

        /// <summary>
        /// The notifier is unhooked before Stop is queued, so no USB events are queued behind the
        /// stop request. Returns once the worker has ended, so a following Initialize runs a new one.
        /// </summary>
        public void Stop(Boolean uninitialize)
        {
            _UnhookUsbDeviceNotifier();

            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.Stop,
                    false // non-blocking
                );
            // Carries the caller's choice to the worker with the stop request.
            request.AddParameter(ParamNames.UninitializeOnStop, uninitialize);

            AddToServerQueue(request);
            // The request has no wait handle, so the wait for the worker happens here instead.
            printServerThreadWorker.WaitForExit();
        }

        /// <summary>
        /// Non-blocking; the worker picks the printer by the name passed here.
        /// </summary>
        public void StopTagPrinter(String printerName)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.StopTagPrinter,
                    false // non blocking
                );
            request.AddParameter(ParamNames.PrinterName, printerName);

            AddToServerQueue(request);
        }

        /// <summary>
        /// Receipt-printer counterpart of StopTagPrinter, also non-blocking.
        /// </summary>
        public void StopReceiptPrinter(String printerName)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.StopReceiptPrinter,
                    false // non blocking
                );
            request.AddParameter(ParamNames.PrinterName, printerName);

            AddToServerQueue(request);
        }

        /// <summary>
        /// Ping results re-enter the queue, so the worker handles them on its own thread in order
        /// with other requests.
        /// </summary>
        public void ProcessInternalPingResult(InternalPingResults results)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.ProcessInternalPingResults,
                    false // non blocking
                );
            request.AddParameter(ParamNames.InternalPing, results);

            AddToServerQueue(request);
        }

        /// <summary>
        /// Hands a finished receipt result back to the worker through the queue without waiting.
        /// </summary>
        public void ProcessOnPrintReceipt(PrintServerResultEventArgs result)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.ProcessOnPrintReceipt,
                    false // non blocking
                );
            request.AddParameter(ParamNames.PrintServerResult, result);

            AddToServerQueue(request);
        }

        public void ProcessOnPrintTag(PrintServerResultEventArgs result)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.ProcessOnPrintReceipt,
                    false // non blocking
                );
            request.AddParameter(ParamNames.PrintServerResult, result);

            AddToServerQueue(request);
        }

        /// <summary>
        /// Blocking; the internal-ping flag and USB event type travel with the request, and
        /// printJobID, error and success are read by HandleResult.
        /// </summary>
        public Boolean PingTagPrinter(String tagPrinterName, Boolean internalPing, UsbDeviceConnectionEventType eventType, out int printJobID, out String error)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.PingTagPrinter,
                    true // blocking
                );
            request.AddParameter(ParamNames.PrinterName, tagPrinterName);
            request.AddParameter(ParamNames.InternalPing, internalPing);
            request.AddParameter(ParamNames.UsbDeviceConnectionEventType, eventType);

            request = AddToServerQueue(request);

            return HandleResult(request, out printJobID, out error);
        }

        /// <summary>
        /// Blocking tag-printer command that sends only the printer name; results come back through
        /// HandleResult.
        /// </summary>
        public Boolean AutoSenseTagPrinter(String tagPrinterName, out int printJobID, out String error)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.AutoSenseTagPrinter,
                    true // blocking
                );
            request.AddParameter(ParamNames.PrinterName, tagPrinterName);

            request = AddToServerQueue(request);

            return HandleResult(request, out printJobID, out error);
        }

        /// <summary>
        /// Same shape as AutoSenseTagPrinter with a different request type.
        /// </summary>
        public Boolean ResetTagPrinter(String tagPrinterName, out int printJobID, out String error)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.ResetTagPrinter,
                    true // blocking
                );
            request.AddParameter(ParamNames.PrinterName, tagPrinterName);

            request = AddToServerQueue(request);

            return HandleResult(request, out printJobID, out error);
        }

        /// <summary>
        /// Same shape as ResetTagPrinter with a different request type.
        /// </summary>
        public Boolean FactoryResetTagPrinter(String tagPrinterName, out int printJobID, out String error)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.FactoryResetTagPrinter,
                    true // blocking
                );
            request.AddParameter(ParamNames.PrinterName, tagPrinterName);

            request = AddToServerQueue(request);

            return HandleResult(request, out printJobID, out error);
        }

        /// <summary>
        /// Speed is passed as given; nothing here checks its range.
        /// </summary>
        public Boolean SetSpeedTagPrinter(String tagPrinterName, Int32 speed, out int printJobID, out String error)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.SetSpeedTagPrinter,
                    true // blocking
                );
            request.AddParameter(ParamNames.PrinterName, tagPrinterName);
            request.AddParameter(ParamNames.PrintSpeed, speed);

            request = AddToServerQueue(request);

            return HandleResult(request, out printJobID, out error);
        }

        /// <summary>
        /// Density is passed as given, with no range check here.
        /// </summary>
        public Boolean SetDensityTagPrinter(String tagPrinterName, int density, out int printJobID, out String error)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.SetDensityTagPrinter,
                    true // blocking
                );
            request.AddParameter(ParamNames.PrinterName, tagPrinterName);
            request.AddParameter(ParamNames.PrintDensity, density);

            request = AddToServerQueue(request);

            return HandleResult(request, out printJobID, out error);
        }

        /// <summary>
        /// Blocks until the worker returns the request; the job ID it assigns comes back through
        /// HandleResult.
        /// </summary>
        public Boolean PrintTag(TagPrintJob printJob, out int printJobID, out String error)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.PrintTag,
                    true // blocking
                );
            request.AddParameter(ParamNames.PrintJob, printJob);

            request = AddToServerQueue(request);

            return HandleResult(request, out printJobID, out error);
        }

        /// <summary>
        /// Receipt counterpart of PingTagPrinter, with the same parameters and results.
        /// </summary>
        public Boolean PingReceiptPrinter(String receiptPrinterName, Boolean internalPing, UsbDeviceConnectionEventType eventType, out int printJobID, out String error)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.PingReceiptPrinter,
                    true // blocking
                );
            request.AddParameter(ParamNames.PrinterName, receiptPrinterName);
            request.AddParameter(ParamNames.InternalPing, internalPing);
            request.AddParameter(ParamNames.UsbDeviceConnectionEventType, eventType);

            request = AddToServerQueue(request);

            return HandleResult(request, out printJobID, out error);
        }

        /// <summary>
        /// Same blocking pattern as PrintTag, for a receipt job.
        /// </summary>
        public Boolean PrintReceipt(ReceiptPrintJob printJob, out int printJobID, out String error)
        {
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.PrintReceipt,
                    true // blocking
                );
            request.AddParameter(ParamNames.PrintJob, printJob);

            request = AddToServerQueue(request);

            return HandleResult(request, out printJobID, out error);
        }

        #endregion internal interface

        #region UsbDeviceNotifier

        /// <summary>
        /// Does nothing if a notifier is already enabled. In an interactive session the notifier is
        /// opened on the system events thread; otherwise it is opened on the calling thread.
        /// </summary>
        private void _HookUsbDeviceNotifier()
        {
            // A notifier that exists but is disabled, as after Stop, falls through and is
            // re-enabled through the open path.
            if (_usbDeviceNotifier != null && _usbDeviceNotifier.Enabled
                )
            {
                return; // already hooked
            }

            if (Environment.UserInteractive == true && OperatingSystem.IsWindows()) // SystemEvents exists only on Windows
            {
                SystemEvents.InvokeOnEventsThread(new DelegateInvoker(_OpenUsbDeviceNotifier));
            }
            else
            {
                _OpenUsbDeviceNotifier();
            }
        }

        private void _UnhookUsbDeviceNotifier()
        {
            // Returns early only when no notifier was ever created; a disabled one still goes
            // through the close path.
            if (_usbDeviceNotifier == null
                )
            {
                return; // not hooked
            }

            if (Environment.UserInteractive == true && OperatingSystem.IsWindows()) // SystemEvents exists only on Windows
            {
                SystemEvents.InvokeOnEventsThread(new DelegateInvoker(_CloseUsbDeviceNotifier));
            }
            else
            {
                _CloseUsbDeviceNotifier();
            }
        }

        private void _OpenUsbDeviceNotifier()
        {
            // The instance is created once and reused across later open calls.
            if (_usbDeviceNotifier == null)
            {
                _usbDeviceNotifier = LibUsbDotNet.DeviceNotify.DeviceNotifier.OpenDeviceNotifier();
            }

            _usbDeviceNotifier.Enabled = true;
            // Subscribed on each open and removed on each close, so one open/close pair leaves the
            // handler attached at most once.
            _usbDeviceNotifier.OnDeviceNotify += _UsbDeviceNotifier_NotifyEvent;
        }

        private void _CloseUsbDeviceNotifier()
        {
            if (_usbDeviceNotifier == null)
            {
                return;
            }

            // The instance is kept so a later hook re-enables it instead of opening a new one.
            _usbDeviceNotifier.Enabled = false;
            _usbDeviceNotifier.OnDeviceNotify -= _UsbDeviceNotifier_NotifyEvent;
        }

        /// <summary>
        /// Runs on the notifier's thread, not on the worker thread.
        /// </summary>
        private void _UsbDeviceNotifier_NotifyEvent(Object sender, LibUsbDotNet.DeviceNotify.DeviceNotifyEventArgs e)
        {
            // Notifications without a device are dropped before any request is built.
            if (e.Device == null)
            {
                return;
            }

            // Non-blocking, so the notifier's thread does not wait while the worker processes the
            // USB event.
            PrintServerRequest request = CreateRequest
                (
                    PrintServerRequestType.ProcessUsbDeviceNotifyEvent,
                    false // non blocking
                );
            request.AddParameter(ParamNames.DeviceNotifyEventArgs, e);

            AddToServerQueue(request);
        }

        #endregion UsbDeviceNotifier

        #region IDisposable members

        /// <summary>
        /// Only the worker is disposed here.
        /// </summary>
        public void Dispose()
        {
            printServerThreadWorker.Dispose();
        }

        #endregion IDisposable members
    }
}
