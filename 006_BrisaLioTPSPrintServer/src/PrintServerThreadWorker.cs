/*
 * Runs one background worker thread that takes print-server requests from a PrintServerQueue and
 * dispatches each by its request type. Each handler writes results onto the request, which is then
 * cached and has its wait handle signalled. The worker owns the loaded configuration and two
 * name-keyed dictionaries of tag and receipt printer containers, each guarded by its own lock.
 * Containers are created from the configured printers, and their events are queued back as
 * requests, so outward events are raised while the worker processes them. USB arrivals and
 * removals are matched by vendor and product ID, then by serial or location, against configured
 * printers, which are then pinged internally. Run starts the loop, an Initialize request loads the
 * configuration that most requests need, and a Stop or Terminate request ends the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Diagnostics;
using LibUsbDotNet;
using LibUsbDotNet.DeviceNotify;
using LibUsbDotNet.Main;
using BrisaLio.Core;
using BrisaLio.Core.Configuration;
using BrisaLio.TPS.Cross;
using BrisaLio.TPS.PrintServer.ReceiptPrinters;
using BrisaLio.TPS.PrintServer.TagPrinters;
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Common.Configuration;

namespace BrisaLio.TPS.PrintServer
{
    /// <summary>
    /// Implements IDisposable so that disposing stops every printer container and unloads the
    /// configuration. This includes the Dispose that a Stop request asking to uninitialize performs
    /// on the worker thread itself.
    /// </summary>
    internal class PrintServerThreadWorker : IDisposable
    {
        /// <summary>
        /// The worker thread. Run sets it, and the thread's own finally block clears it when the
        /// loop ends. AddToQueue and WaitForExit compare it with the current thread to tell calls
        /// made on the worker itself.
        /// </summary>
        Thread thread = null;

        /// <summary>
        /// Holds STATUS_RUNNING (0) or STATUS_NOT_RUNNING (1). The worker thread writes it with
        /// Interlocked.Exchange on entry and on exit, and Run reads it to refuse a second start
        /// while a worker is alive.
        /// </summary>
        private int printThreadStatus = STATUS_NOT_RUNNING;
        private const int STATUS_RUNNING = 0;
        private const int STATUS_NOT_RUNNING = 1;

        /// <summary>
        /// Error list that _TryCreateAndStartPrinter appends model-lookup and creation failures to.
        /// The ref parameters of the _StartAll methods have the same name but are separate
        /// variables and never touch this field.
        /// </summary>
        private PrintServerErrors _printServerErrors;

        /// <summary>
        /// Hand-off point between callers and the worker. AddToQueue puts requests in and the
        /// worker takes them with Dequeue. Finished requests are cached here so
        /// RetrievePrintServerResults can fetch them by ID.
        /// </summary>
        readonly PrintServerQueue printServerQueue = new PrintServerQueue();

        /// <summary>
        /// Set once by Dispose(bool), after which further Dispose calls do nothing.
        /// </summary>
        private bool _disposed = false;

        /// <summary>
        /// Lock for _tagPrinterContainers. Monitor locks are reentrant, so code holding it can call
        /// _Start, which takes it again on the same thread.
        /// </summary>
        private object _tagPrinterContainersLock = new object();
        /// <summary>
        /// Running tag containers keyed by printer name. It is read and changed only under
        /// _tagPrinterContainersLock, including by the lazily built descriptors from
        /// _GetConfiguredPrinters when someone enumerates them.
        /// </summary>
        private Dictionary<String, IPrinterContainer<TagPrinter, TagPrintJob>>
            _tagPrinterContainers = new Dictionary<string, IPrinterContainer<TagPrinter, TagPrintJob>>();

        /// <summary>
        /// Lock for _receiptPrinterContainers, taken the same way as the tag lock and also
        /// reentered through _Start.
        /// </summary>
        private object _receiptPrinterContainersLock = new object();
        /// <summary>
        /// Running receipt containers keyed by printer name, used with
        /// _receiptPrinterContainersLock exactly as the tag dictionary is used with its lock.
        /// </summary>
        private Dictionary<String, IPrinterContainer<ReceiptPrinter, ReceiptPrintJob>>
            _receiptPrinterContainers = new Dictionary<string, IPrinterContainer<ReceiptPrinter, ReceiptPrintJob>>();

        private const int STATUS_CONFIGURATION_NOT_INITIALIZED = 0;
        private const int STATUS_CONFIGURATION_INITIALIZED = 1;
        /// <summary>
        /// Separate from printThreadStatus. It becomes INITIALIZED only after a successful
        /// configuration load, and _UnloadConfiguration returns it to NOT_INITIALIZED.
        /// </summary>
        private int configurationStatus = STATUS_CONFIGURATION_NOT_INITIALIZED;

        /// <summary>
        /// Folder name appended to the parent path given at initialization, or to the executing
        /// assembly's folder, to form _baseConfigurationPath.
        /// </summary>
        public const string ConfigurationFolderName = "Configuration";
        /// <summary>
        /// Main configuration file that _LoadConfiguration reads from _baseConfigurationPath.
        /// </summary>
        public const string ConfigurationFileName = "TPS.config";

        /// <summary>
        /// Set by _Initialize. It is the root for the main configuration file and for the
        /// per-printer .config files written by ConfigurePrinter requests and deleted by
        /// UnconfigurePrinter requests.
        /// </summary>
        private string _baseConfigurationPath;

        /// <summary>
        /// Raised at the end of the initialization pass with the load outcome. A failed load
        /// carries SystemFailure and the collected configuration errors.
        /// </summary>
        internal event EventHandler<Common.PrintServerResultEventArgs>
            InitializeResult;

        /// <summary>
        /// Reports USB connect or disconnect outcomes. For a configured printer it comes after its
        /// internal ping; otherwise it carries the raw VID, PID, serial and location when no
        /// configured printer or model matched.
        /// </summary>
        internal event EventHandler<Common.UsbDeviceConnectionEventArgs>
            UsbDeviceConnectionEvent;

        /// <summary>
        /// Carries each tag print result after the container's result has been queued and then
        /// dequeued on the worker thread.
        /// </summary>
        internal event EventHandler<Common.PrintServerResultEventArgs>
            PrintTagResult;

        /// <summary>
        /// Raised for exceptions escaping a request handler, for exceptions that containers report,
        /// and for an exception that ends the worker loop.
        /// </summary>
        internal event EventHandler<Common.PrintServerExceptionEventArgs>
            PrintUnhandledException;

        /// <summary>
        /// Raised when a container fails to initialize or throws while being started. The error
        /// list in the args names the container.
        /// </summary>
        internal event EventHandler<PrinterContainerErrorEventArgs>
            PrinterContainerError;

        /// <summary>
        /// Carries each receipt print result, queued from the container and raised while the worker
        /// processes the ProcessOnPrintReceipt request.
        /// </summary>
        internal event EventHandler<Common.PrintServerResultEventArgs>
            PrintReceiptResult;

        /// <summary>
        /// Forwarded from containers through queued requests. It is raised with
        /// RaiseIgnoreExceptions rather than Raise.
        /// </summary>
        internal event EventHandler<PrinterStatusChangedEventArgs>
            PrinterStatusChangedEvent;

        internal event EventHandler<InternalPrinterStatusChangedEventArgs>
            InternalPrinterStatusChangedEvent;

        object _internalPingResultLock = new object();

        internal event EventHandler<InternalPingResultsEventArgs>
            OnInternalPingResults;

        /// <summary>
        /// True only when the configuration is loaded and the worker thread is running. A loaded
        /// configuration with a stopped worker, or a running worker without configuration, gives
        /// false.
        /// </summary>
        public bool Initialized
        {
            get
            {
                return
                    ConfigurationLoaded &&
                    printThreadStatus == STATUS_RUNNING;
            }
        }

        /// <summary>
        /// Reflects configurationStatus alone. After a Stop without uninitialize, the worker has
        /// ended but this still returns true.
        /// </summary>
        public bool ConfigurationLoaded
        {
            get
            {
                return configurationStatus == STATUS_CONFIGURATION_INITIALIZED;
            }
        }

        /// <summary>
        /// Can be called from any thread. A call made on the worker thread itself only prints a
        /// console warning, and the request is still enqueued.
        /// </summary>
        public void AddToQueue(PrintServerRequest request)
        {
            if ((thread != null) && (thread == Thread.CurrentThread))
            {
                Console.WriteLine("POTENTIAL DEADLOCK");
            }
            printServerQueue.Enqueue(request);
        }

        /// <summary>
        /// Starts the worker thread and blocks until the worker has marked itself running. As soon
        /// as Run returns, Initialized and the start check below see STATUS_RUNNING. A call while a
        /// worker is alive returns at once.
        /// </summary>
        public void Run()
        {
            if (printThreadStatus != STATUS_NOT_RUNNING)
            {
                return;
            }
            // The handle is disposed when this block ends. By then the worker has already called
            // Set on it, because WaitOne has returned.
            using (ManualResetEvent threadStartWaitHandle = new ManualResetEvent(false))
            {
                thread = new Thread(
                        () =>
                        {
                            _PrintServerThreadProc(threadStartWaitHandle);
                        }
                    );
                thread.Name = "Printer Server";
                // As a background thread, the worker does not keep the process alive when the
                // foreground threads exit.
                thread.IsBackground = true;
                thread.Start();
                threadStartWaitHandle.WaitOne();

            }
        }

        /// <summary>
        /// Waits for the worker thread to end (after a queued Stop); not on the worker itself.
        /// </summary>
        public void WaitForExit()
        {
            // Copied to a local because the worker's finally block may set the field to null at
            // the same moment.
            Thread worker = thread;
            // Joining from the worker itself would wait on its own end forever, so that case and
            // an absent thread both return at once.
            if (worker != null && worker != Thread.CurrentThread)
            {
                worker.Join();
            }
        }

        /// <summary>
        /// Body of the worker thread. It marks itself running before releasing Run, then handles
        /// requests until _ProcessRequestQueue returns false. An exception escaping the loop goes
        /// to PrintUnhandledException. In every case the finally block resets the status and clears
        /// the thread field, so Run can start a new worker afterwards.
        /// </summary>
        private void _PrintServerThreadProc(ManualResetEvent waitHandle)
        {
            try
            {
                Interlocked.Exchange(ref printThreadStatus, STATUS_RUNNING);
                waitHandle.Set();

                // The loop ends on a null from Dequeue, on a Stop request or on a Terminate
                // request. Each pass handles exactly one request.
                while (_ProcessRequestQueue())
                {
                }
            }
            catch (Exception e)
            {
                XEvents.Raise<PrintServerExceptionEventArgs>(
                        PrintUnhandledException,
                        this,
                        new PrintServerExceptionEventArgs(e)
                    );
            }
            finally
            {
                // Reset even after an exception, so Initialized turns false and Run is allowed
                // again.
                Interlocked.Exchange(
                        ref printThreadStatus,
                        STATUS_NOT_RUNNING
                    );
                thread = null;
            }
        }

        /// <summary>
        /// Raises InitializeResult with the args stored on the request under ParamNames.EventArgs.
        /// It is called directly from the initialization pass and from the dispatcher.
        /// </summary>
        private void _ProcessInitializeResult(PrintServerRequest request)
        {
            XEvents.Raise<PrintServerResultEventArgs>(
                    InitializeResult,
                    this,
                    request.GetParameter<PrintServerResultEventArgs>(ParamNames.EventArgs)
                );
        }

        private void _ProcessUsbDeviceNotifyEvent(PrintServerRequest request)
        {
            _ProcessUsbDeviceNotifyEvent(
                    request.GetParameter<DeviceNotifyEventArgs>(ParamNames.DeviceNotifyEventArgs)
                );
        }

        /// <summary>
        /// Reads VID, PID and serial from the LibUsbDotNet notification, and the port name as
        /// location, which is empty when the notification has no port. Arrival and complete removal
        /// each ping matching printers with the matching connection event type. All other event
        /// types are ignored.
        /// </summary>
        private void _ProcessUsbDeviceNotifyEvent(DeviceNotifyEventArgs e)
        {
            EventType eventType = e.EventType;
            int vid = e.Device.IdVendor;
            int pid = e.Device.IdProduct;
            string serialNumber = e.Device.SerialNumber;
            string location = string.Empty;
            if (e.Port != null)
            {
                location = e.Port.Name;
            }

            switch (eventType)
            {
                case EventType.DeviceArrival:
                    _PingAllMatchingPrinters(
                            UsbDeviceConnectionEventType.Connected,
                            vid,
                            pid,
                            serialNumber,
                            location
                        );
                    break;
                case EventType.DeviceRemoveComplete:
                    _PingAllMatchingPrinters(
                            UsbDeviceConnectionEventType.Disconnected,
                            vid,
                            pid,
                            serialNumber,
                            location
                        );
                    break;
            }
        }


        /// <summary>
        /// Returns the cached request for the ID once the worker has processed it. How an unknown
        /// or unfinished ID is answered depends on PrintServerQueue.
        /// </summary>
        public PrintServerRequest RetrievePrintServerResults(Int32 requestID)
        {
            return printServerQueue.RetreiveResult(requestID);
        }

        /// <summary>
        /// Handles one request, and returning false stops the worker loop. The finally block caches
        /// and signals every dequeued request, including the not-initialized rejection and Stop. A
        /// caller waiting on the handle is therefore released after its results are written.
        /// </summary>
        private bool _ProcessRequestQueue()
        {
            PrintServerRequest request = printServerQueue.Dequeue();
            if (request == null)
            {
                return false;
            }

            try
            {
                // Request types that need a loaded configuration are answered with a failure set
                // and not dispatched. The check uses ConfigurationLoaded, because this code
                // already runs on the worker and Initialized would add nothing.
                if (request.RequestType.NeedsInitialization() && !this.ConfigurationLoaded)
                {
                    PrintServerErrors initializeFailed = new PrintServerErrors();
                    initializeFailed.Append("Print Server is not initialized.");

                    request.AddResult(
                            ParamNames.PrintServerErrors,
                            initializeFailed
                        );
                    request.AddResult(
                            ParamNames.PrintServerResult,
                            PrintServerResult.SystemFailure
                        );
                    request.AddResult(
                            ParamNames.Success,
                            false
                        );
                    request.AddResult(
                            ParamNames.ErrorString,
                            "Print Server is not initialized."
                        );
                    // PrintJobID 0 is the same value the print and ping paths return when no job
                    // was created.
                    request.AddResult(
                            ParamNames.PrintJobID,
                            0
                        );
                    // Returns true so the loop keeps serving requests after the rejection.
                    return true;
                }

                switch (request.RequestType)
                {
                    case PrintServerRequestType.Initialize:
                        _Initialize(request);
                        break;
                    case PrintServerRequestType.Uninitialize:
                        _Uninitialize();
                        break;
                    // Stop returns false after _Stop so the loop ends. The finally block still
                    // caches and signals this request before the method leaves.
                    case PrintServerRequestType.Stop:
                        _Stop(request);
                        return false;
                    case PrintServerRequestType.ProcessInitializeResult:
                        _ProcessInitializeResult(request);
                        break;
                    case PrintServerRequestType.ProcessUsbDeviceNotifyEvent:
                        _ProcessUsbDeviceNotifyEvent(request);
                        break;
                    case PrintServerRequestType.ProcessOnPrinterStatusChanged:
                        XEvents.RaiseIgnoreExceptions<PrinterStatusChangedEventArgs>(
                                PrinterStatusChangedEvent,
                                this,
                                request.GetParameter<PrinterStatusChangedEventArgs>(ParamNames.EventArgs)
                            );
                        break;
                    case PrintServerRequestType.ProcessOnInternalPrinterStatusChanged:
                        XEvents.RaiseIgnoreExceptions<InternalPrinterStatusChangedEventArgs>(
                                InternalPrinterStatusChangedEvent,
                                this,
                                request.GetParameter<InternalPrinterStatusChangedEventArgs>(ParamNames.EventArgs)
                            );
                        break;
                    // An exception reported by a container arrives here by way of
                    // PrinterContainer_OnUncaughtException and is raised on this thread.
                    case PrintServerRequestType.ProcessOnUncaughtException:
                        XEvents.Raise<PrintServerExceptionEventArgs>(
                                PrintUnhandledException,
                                this,
                                new PrintServerExceptionEventArgs(
                                    request.GetParameter<Exception>(ParamNames.PrintServerUncaughtException)
                                )
                            );
                        break;
                    case PrintServerRequestType.ProcessInternalPingResults:
                        _ProcessInternalPingResults(request);
                        break;
                    case PrintServerRequestType.ConfigurePrinter:
                        _ConfigurePrinter(request);
                        break;
                    case PrintServerRequestType.UnconfigurePrinter:
                        _UnconfigurePrinter(request);
                        break;
                    case PrintServerRequestType.GetConfiguredPrinters:
                        _GetConfiguredPrinters(request);
                        break;
                    case PrintServerRequestType.GetUnconfiguredUsbPrinters:
                        _GetUnconfiguredUsbPrinters(request);
                        break;
                    case PrintServerRequestType.PingTagPrinter:
                        _PingTagPrinter(request);
                        break;
                    case PrintServerRequestType.PrintTag:
                        _PrintTag(request);
                        break;
                    case PrintServerRequestType.StopTagPrinter:
                        _StopTagPrinter(request);
                        break;
                    case PrintServerRequestType.PingReceiptPrinter:
                        _PingReceiptPrinter(request);
                        break;
                    case PrintServerRequestType.PrintReceipt:
                        _PrintReceipt(request);
                        break;
                    case PrintServerRequestType.StopReceiptPrinter:
                        _StopReceiptPrinter(request);
                        break;
                    case PrintServerRequestType.AutoSenseTagPrinter:
                        _AutoSenseTagPrinter(request);
                        break;
                    case PrintServerRequestType.ResetTagPrinter:
                        _ResetTagPrinter(request);
                        break;
                    case PrintServerRequestType.FactoryResetTagPrinter:
                        _FactoryResetTagPrinter(request);
                        break;
                    case PrintServerRequestType.ProcessOnPrintTag:
                        _OnPrintTag(request);
                        break;
                    case PrintServerRequestType.ProcessOnPrintReceipt:
                        _OnPrintReceipt(request);
                        break;
                    case PrintServerRequestType.SetSpeedTagPrinter:
                        _SpeedSelectTagPrinter(request);
                        break;
                    case PrintServerRequestType.SetDensityTagPrinter:
                        _DensitySelectTagPrinter(request);
                        break;
                    // Terminate ends the loop without stopping printers or unloading the
                    // configuration.
                    case PrintServerRequestType.Terminate:
                        return false;
                    // None, or any type not listed, throws. The generic catch below turns that
                    // into an error result plus a PrintUnhandledException event, and the loop
                    // continues with the next request.
                    case PrintServerRequestType.None:
                    default:
                        throw new NotImplementedException(
                            "PrintServerRequestType not implemented!"
                        );
                }
            }
            catch (ObjectDisposedException e)
            {
                // A disposed object met during processing gets only an error string and a false
                // Success. No event is raised, and the loop continues.
                request.AddResult(ParamNames.ErrorString, e.ToString());
                request.AddResult(ParamNames.Success, false);
            }
            catch (Exception e)
            {
                // If writing results onto the request throws, the inner catch still reports the
                // original exception to subscribers.
                try
                {
                    PrintServerErrors unknownExceptionOccurred =
                        new PrintServerErrors("An exception occured");
                    request.AddResult(
                            ParamNames.PrintServerErrors,
                            unknownExceptionOccurred
                        );
                    request.AddResult(
                            ParamNames.PrintServerUncaughtException,
                            e
                        );
                    request.AddResult(
                            ParamNames.Success,
                            false
                        );

                    XEvents.Raise<PrintServerExceptionEventArgs>(
                            PrintUnhandledException,
                            this,
                            new PrintServerExceptionEventArgs(e)
                        );
                }
                catch (Exception)
                {
                    XEvents.Raise<PrintServerExceptionEventArgs>(
                            PrintUnhandledException,
                            this,
                            new PrintServerExceptionEventArgs(e)
                        );
                }
            }
            finally
            {
                // Caching before signalling means a waiter woken by the handle can already
                // retrieve the result by ID.
                printServerQueue.CacheResult(request);
                request.SignalWaitHandle();
            }

            return true;
        }

        /// <summary>
        /// Forwards the tag container's result, stored under ParamNames.PrintServerResult, to
        /// PrintTagResult subscribers.
        /// </summary>
        private void _OnPrintTag(PrintServerRequest request)
        {
            XEvents.Raise<PrintServerResultEventArgs>(
                    PrintTagResult,
                    this,
                    request.GetParameter<PrintServerResultEventArgs>(ParamNames.PrintServerResult)
                );
        }

        /// <summary>
        /// Forwards the receipt container's result, stored under ParamNames.PrintServerResult, to
        /// PrintReceiptResult subscribers.
        /// </summary>
        private void _OnPrintReceipt(PrintServerRequest request)
        {
            XEvents.Raise<PrintServerResultEventArgs>(
                    PrintReceiptResult,
                    this,
                    request.GetParameter<PrintServerResultEventArgs>(ParamNames.PrintServerResult)
                );
        }

        /// <summary>
        /// Unpacks the InternalPingResults that PrinterContainer_OnPingResult queued under
        /// ParamNames.InternalPing.
        /// </summary>
        private void _ProcessInternalPingResults(PrintServerRequest request)
        {
            _ProcessInternalPingResults(
                request.GetParameter<InternalPingResults>(ParamNames.InternalPing)
            );
        }

        /// <summary>
        /// Connected outcomes are forwarded as they are. For Disconnected, an OK result leaves the
        /// container running and raises nothing. Any other result stops and removes the container
        /// with that printer name first, then raises the Disconnected event.
        /// </summary>
        private void _ProcessInternalPingResults(InternalPingResults results)
        {
            switch (results.EventType)
            {
                case UsbDeviceConnectionEventType.Connected:
                    XEvents.Raise<UsbDeviceConnectionEventArgs>(
                            UsbDeviceConnectionEvent,
                            this,
                            new UsbDeviceConnectionEventArgs(
                                    UsbDeviceConnectionEventType.Connected,
                                    results.PrinterConfigurationItem,
                                    results.PrinterModelConfigurationItem
                                )
                        );
                    break;
                case UsbDeviceConnectionEventType.Disconnected:
                    if (results.Result == PrintServerResult.OK)
                    {
                        break;
                    }
                    switch (results.PrinterType)
                    {
                        case PrinterType.Tag:
                            // Stopping by name also detaches the container's handlers and disposes
                            // it, so a later request recreates it through _GetPrinterContainer.
                            _StopTagPrinter(results.PrinterConfigurationItem.Name);
                            break;
                        case PrinterType.Receipt:
                            _StopReceiptPrinter(results.PrinterConfigurationItem.Name);
                            break;
                    }
                    XEvents.Raise<UsbDeviceConnectionEventArgs>(
                            UsbDeviceConnectionEvent,
                            this,
                            new UsbDeviceConnectionEventArgs(
                                    UsbDeviceConnectionEventType.Disconnected,
                                    results.PrinterConfigurationItem,
                                    results.PrinterModelConfigurationItem
                                )
                        );
                    break;
            }
        }

        /// <summary>
        /// Disposes and clears every container without disposing this worker, then unloads the
        /// configuration. After this, requests that need initialization are rejected until the next
        /// Initialize.
        /// </summary>
        private void _Uninitialize()
        {
            _Stop(uninitialize: false);

            _UnloadConfiguration();
        }

        /// <summary>
        /// Results are written in the finally block, so Printers, Success and PrintServerErrors are
        /// set even when the lookup throws. The exception is recorded under
        /// PrintServerUncaughtException and Success stays false.
        /// </summary>
        private void _GetUnconfiguredUsbPrinters(PrintServerRequest request)
        {
            PrintServerErrors errors = null;
            IEnumerable<IPrinterDescriptor> unconfiguredUsbPrinters = new List<IPrinterDescriptor>();

            Boolean success = false;
            try
            {
                // Out arguments are written by reference, so the callee's opening null assignment
                // replaces the empty list declared above. If the callee throws after that, the
                // Printers result is null.
                success =
                    _GetUnconfiguredUsbPrinters(
                            request.GetParameter<PrinterType>(ParamNames.PrinterType),
                            out errors,
                            out unconfiguredUsbPrinters
                        );
            }
            catch (Exception e)
            {
                request.AddResult(
                        ParamNames.PrintServerUncaughtException,
                        e
                    );
            }
            finally
            {
                request.AddResult(
                        ParamNames.PrintServerErrors,
                        errors
                    );
                request.AddResult(
                        ParamNames.Printers,
                        unconfiguredUsbPrinters
                    );
                request.AddResult(
                        ParamNames.Success,
                        success
                    );
            }
        }

        /// <summary>
        /// Lists supported USB devices that are attached but not yet configured. Model items of the
        /// type are joined with every LibUsbDotNet registry entry on a hex key of VID then PID.
        /// Each joined device that _DeviceIsCurrentlyConfigured rejects becomes a descriptor with
        /// NotConnected status, a fresh internal status, and the device's serial and location.
        /// Returns true unless the configured-printer lookup fails.
        /// </summary>
        private bool _GetUnconfiguredUsbPrinters(PrinterType printerType, out PrintServerErrors errors, out IEnumerable<IPrinterDescriptor> unconfiguredUsbPrinters)
        {
            errors = null;
            unconfiguredUsbPrinters = null;
            IEnumerable<IPrinterDescriptor>
                configuredPrinters;

            if (!_GetConfiguredPrinters(printerType, out errors, out configuredPrinters))
            {
                return false;
            }

            // Builds the registry side of the join key. When parsing the symbolic name yields
            // null, the key is an empty string, which never equals a model key. Example: VID
            // 0x04D2 and PID 0x0010 give "04D20010" on both sides.
            Func<UsbRegistry, string> registryKey = usbRegistryItem =>
            {
                UsbSymbolicName symbolicName = UsbSymbolicName.Parse(usbRegistryItem.SymbolicName);
                return (symbolicName == null)
                    ? ""
                    : symbolicName.Vid.ToString("X4") + symbolicName.Pid.ToString("X4");
            };

            // The query is deferred, so device enumeration and the serial and location reads
            // happen inside the foreach below. The serial is read only for models that declare
            // one.
            var supportedPrinterModels =
                from printerModelConfigurationItem
                    in Config.GetPrinterModelConfigurationItems(printerType)
                join usbRegistryItem
                    in UsbDevice.AllDevices
                        on printerModelConfigurationItem.UsbVid.ToString("X4") +
                           printerModelConfigurationItem.UsbPid.ToString("X4")
                            equals registryKey(usbRegistryItem)
                        select
                            new _RegistryDevice
                            {
                                Model = printerModelConfigurationItem,
                                RegistryDevice = usbRegistryItem,
                                Serial = (!printerModelConfigurationItem.UsbHasSerialNumber)
                                            ? string.Empty
                                            : _DeviceGetSerialNumber(usbRegistryItem),
                                Location = _DeviceGetLocation(usbRegistryItem)
                            };

            List<IPrinterDescriptor> unconfiguredRegisteredDevices = new List<IPrinterDescriptor>();
            foreach (var rd in supportedPrinterModels)
            {
                // A device already matched by a configured printer is skipped, so the result only
                // offers devices that still need a configuration.
                if (!_DeviceIsCurrentlyConfigured(rd, configuredPrinters))
                {
                    UsbConnectionDescriptor
                        usbConnection = new UsbConnectionDescriptor
                        {
                            Serial = rd.Serial,
                            Location = rd.Location
                        };

                    IPrinterDescriptor
                        printerDescriptor = null;

                    // Any type other than Receipt builds a tag descriptor. The model is cast to
                    // the model class that matches the descriptor.
                    switch (printerType)
                    {
                        case PrinterType.Tag:
                        default:
                            printerDescriptor =
                                new TagPrinterDescriptor(
                                        PrinterStatus.NotConnected,
                                        new InternalPrinterStatus()
                                    )
                                {
                                    Connection = usbConnection,
                                    Model = (TagPrinterModelConfigurationItem)rd.Model
                                };
                            break;
                        case PrinterType.Receipt:
                            printerDescriptor =
                                new ReceiptPrinterDescriptor(
                                        PrinterStatus.NotConnected,
                                        new InternalPrinterStatus()
                                    )
                                {
                                    Connection = usbConnection,
                                    Model = (ReceiptPrinterModelConfigurationItem)rd.Model
                                };
                            break;
                    }

                    unconfiguredRegisteredDevices.Add(printerDescriptor);
                }
            }

            unconfiguredUsbPrinters = unconfiguredRegisteredDevices.AsEnumerable();

            return true;
        }

        /// <summary>
        /// Returns the serial in upper case. It comes from the parsed symbolic name first, then
        /// from the SerialNumber device property when that is blank, or else is an empty string.
        /// Upper case lets callers compare it with configured serials that are upper-cased too.
        /// </summary>
        private String _DeviceGetSerialNumber(UsbRegistry usbRegistry)
        {
            string usbSerial = UsbSymbolicName.Parse(usbRegistry.SymbolicName).SerialNumber.ToUpper();

            if (!string.IsNullOrWhiteSpace(usbSerial))
            {
                return usbSerial;
            }
            else
            {
                object usbSerialNumberObject;
                if (usbRegistry.DeviceProperties.TryGetValue("SerialNumber", out usbSerialNumberObject))
                {
                    return ((string)usbSerialNumberObject).ToUpper();
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the LocationInformation device property in upper case, or an empty string when
        /// the property is absent.
        /// </summary>
        private String _DeviceGetLocation(UsbRegistry usbRegistry)
        {
            object locationObject = null;
            if (usbRegistry.DeviceProperties.TryGetValue("LocationInformation", out locationObject))
            {
                return ((string)locationObject).ToUpper();
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// True when the model's USB VID and PID equal those of the registry entry.
        /// </summary>
        private bool _SameTypeOfDevice(PrinterModelConfigurationItem pmci, UsbRegistry registry)
        {
            return (pmci.UsbVid == registry.Vid) && (pmci.UsbPid == registry.Pid);
        }

        /// <summary>
        /// Decides whether a detected device is already a configured printer. No configured
        /// printers, or none with the same VID and PID, means not configured. Otherwise a
        /// configured printer matches when it uses location and its stored location equals the
        /// device's upper-cased one. A printer without location matches when the device model has
        /// no serial or the upper-cased serials agree. Example: with a serial-less model and one
        /// configured printer of that VID/PID, every further device of that model counts as
        /// configured.
        /// </summary>
        private bool _DeviceIsCurrentlyConfigured(
            _RegistryDevice regDevice,
            IEnumerable<IPrinterDescriptor> configuredPrinters
        )
        {
            String serial = _DeviceGetSerialNumber(regDevice.RegistryDevice);
            String location = _DeviceGetLocation(regDevice.RegistryDevice);

            // Count() enumerates the sequence anew each time. With the lazy descriptors from
            // _GetConfiguredPrinters, each pass rebuilds them and takes the container locks again.
            if (configuredPrinters.Count() == 0)
            {
                return false;
            }
            else if(configuredPrinters.Count(cp => _SameTypeOfDevice(cp.Model, regDevice.RegistryDevice)) == 0)
            {
                return false;
            }

            // This last count runs over all configured printers of the type, not only those that
            // passed the VID and PID check above.
            return configuredPrinters
                    .Count(
                        cp =>
                        {
                            var connection = (UsbConnectionDescriptor)cp.Connection;
                            if (connection.UseLocation)
                            {
                                return connection.Location == location;
                            }
                            else
                            {
                                if (!regDevice.Model.UsbHasSerialNumber)
                                {
                                    return true;
                                }
                                else
                                {
                                    return connection.Serial.ToUpper() == serial;
                                }
                            }
                        }
                    ) > 0;
        }

        /// <summary>
        /// Stores the lazy descriptor sequence on the request as it is. Each descriptor's container
        /// status is therefore read when the caller enumerates it, not when this request is
        /// processed.
        /// </summary>
        private void _GetConfiguredPrinters(PrintServerRequest request)
        {
            PrintServerErrors errors = null;
            IEnumerable<IPrinterDescriptor> configuredPrinters;

            Boolean success =
                _GetConfiguredPrinters(
                        request.GetParameter<PrinterType>(ParamNames.PrinterType),
                        out errors,
                        out configuredPrinters
                    );

            request.AddResult(
                    ParamNames.PrintServerErrors,
                    errors
                );
            request.AddResult(
                    ParamNames.Printers,
                    configuredPrinters
                );
            request.AddResult(
                    ParamNames.Success,
                    success
                );
        }

        /// <summary>
        /// Joins configured printers of the type with their models by model name, leaving out any
        /// printer whose model name has no match. Each descriptor takes its status from the running
        /// container of the same name, read under the matching lock. With no running container it
        /// gets NotConnected and a fresh InternalPrinterStatus. Types other than Receipt use the
        /// tag lists. The method returns true in every case.
        /// </summary>
        private bool _GetConfiguredPrinters(PrinterType printerType, out PrintServerErrors errors, out IEnumerable<IPrinterDescriptor> configuredPrinters)
        {
            errors = null;
            configuredPrinters = null;

            IEnumerable<PrinterConfigurationItem> printers;
            IEnumerable<PrinterModelConfigurationItem> printerModels;

            switch (printerType)
            {
                case PrinterType.Tag:
                    printers = Config.TagPrinters;
                    printerModels = Config.TagPrinterModels;
                    break;
                case PrinterType.Receipt:
                    printers = Config.ReceiptPrinters;
                    printerModels = Config.ReceiptPrinterModels;
                    break;
                default:
                    printers = Config.TagPrinters;
                    printerModels = Config.TagPrinterModels;
                    break;
            }

            // The select wraps a block in an immediately invoked Func, so one descriptor is built
            // per joined pair. Because LINQ defers it, the block runs again on every enumeration.
            configuredPrinters = from p in printers
                                 join m in printerModels on p.ModelName equals m.Name
                                 select ((Func<IPrinterDescriptor>)(() =>
                                 {
                                     PrinterStatus printerStatus = PrinterStatus.NotConnected;
                                     InternalPrinterStatus internalPrinterStatus = new InternalPrinterStatus();

                                     switch (printerType)
                                     {
                                         case PrinterType.Receipt:
                                             IPrinterContainer<ReceiptPrinter, ReceiptPrintJob> rpc;
                                             lock (_receiptPrinterContainersLock)
                                             {
                                                 if (_receiptPrinterContainers.TryGetValue(p.Name, out rpc))
                                                 {
                                                     printerStatus = rpc.PrinterStatus;
                                                     internalPrinterStatus = rpc.InternalPrinterStatus;
                                                 }
                                             }
                                             break;
                                         case PrinterType.Tag:
                                         default:
                                             IPrinterContainer<TagPrinter, TagPrintJob> tpc;
                                             lock (_tagPrinterContainersLock)
                                             {
                                                 if (_tagPrinterContainers.TryGetValue(p.Name, out tpc))
                                                 {
                                                     printerStatus = tpc.PrinterStatus;
                                                     internalPrinterStatus = tpc.InternalPrinterStatus;
                                                 }
                                             }
                                             break;
                                     }

                                     IPrinterDescriptor printerDescriptor = null;
                                     switch (printerType)
                                     {
                                         case PrinterType.Receipt:
                                             printerDescriptor =
                                                 new ReceiptPrinterDescriptor(printerStatus, internalPrinterStatus);
                                             break;
                                         case PrinterType.Tag:
                                         default:
                                             printerDescriptor =
                                                 new TagPrinterDescriptor(printerStatus, internalPrinterStatus);
                                             break;
                                     }
                                     printerDescriptor.Name = p.Name;
                                     printerDescriptor.Description = p.Description;
                                     // The connection descriptor is converted from the configured
                                     // connection parameters, so its kind follows the printer's
                                     // configured connection type.
                                     printerDescriptor.Connection = p.ConnectionParameters.ToConnectionDescriptor();
                                     printerDescriptor.Model = m;
                                     return printerDescriptor;
                                 }))();

            return true;
        }

        /// <summary>
        /// Records the outcome of adding a printer. On success the error list comes back null, so
        /// callers see no leftover start errors.
        /// </summary>
        private void _ConfigurePrinter(PrintServerRequest request)
        {
            PrintServerErrors errors = null;

            Boolean success =
                _ConfigurePrinter(
                        request.GetParameter<PrinterType>(ParamNames.PrinterType),
                        request.GetParameter<IPrinterDescriptor>(ParamNames.PrinterDescriptor),
                        out errors
                    );

            request.AddResult(
                    ParamNames.PrintServerErrors,
                    errors
                );
            request.AddResult(
                    ParamNames.Success,
                    success
                );
        }

        /// <summary>
        /// Adds a printer. It writes the descriptor's configuration fragment to the type's folder
        /// under the base path as &lt;name&gt;.config, replacing any existing file. It then adds
        /// the item to the loaded configuration and runs _Start over all configured printers. A
        /// write failure or a rejected AddPrinter returns false with errors. Otherwise it returns
        /// false only when _Start reports SystemFailure.
        /// </summary>
        private Boolean _ConfigurePrinter(
            PrinterType printerType,
            IPrinterDescriptor printerDescriptor,
            out PrintServerErrors errors
        )
        {
            errors = new PrintServerErrors();

            String configurationFragment =
                printerDescriptor.ToConfigurationFragment().ToString();
            String printerName = printerDescriptor.Name;

            String folderName;
            switch (printerType)
            {
                case PrinterType.Receipt:
                    folderName = Config.ReceiptPrinterConfigurationFolder;
                    break;
                case PrinterType.Tag:
                    folderName = Config.TagPrinterConfigurationFolder;
                    break;
                default:
                    folderName = Config.TagPrinterConfigurationFolder;
                    break;
            }

            // Example: a tag printer named P is written to the base path, then the tag
            // configuration folder, then P.config. UnconfigurePrinter deletes the same path.
            var path =
                Path.Combine(
                    _baseConfigurationPath,
                    folderName,
                    printerDescriptor.Name + ".config"
                );
            try
            {
                File.WriteAllText(path, configurationFragment);
            }
            catch (Exception e)
            {
                errors.Append(e.Message);
                errors.Append(e.StackTrace);
                return false;
            }

            PrinterConfigurationItem pci = printerDescriptor.ToPrinterConfigurationItem();
            if (!Config.AddPrinter(printerType, pci))
            {
                errors.Append(string.Format("Failed to configure '{0}'.", printerDescriptor.Name));
                return false;
            }

            // _Start skips printers whose containers are connected without counting them as
            // started. If every other printer is already running and only the new one fails, the
            // result is SystemFailure and false is returned, while the file and configuration
            // entry stay in place.
            PrintServerResult startResult = _Start(ref errors);
            if (startResult == PrintServerResult.SystemFailure)
            {
                return false;
            }

            errors = null; // Remove errors so as not to report about couldn't start one printer
                           // instead of another.

            return true;
        }


        /// <summary>
        /// Success here only means the base path was set and loading ran. The load outcome itself
        /// goes out through the InitializeResult event.
        /// </summary>
        private void _Initialize(PrintServerRequest request)
        {
            PrintServerErrors errors = null;

            Boolean success =
                _Initialize(
                        request.GetParameter<String>(ParamNames.ConfigurationParentFolderPath),
                        ref errors
                    );

            request.AddResult(
                    ParamNames.PrintServerErrors,
                    errors
                );
            request.AddResult(
                    ParamNames.Success,
                    success
                );
        }

        /// <summary>
        /// Initializes the Printer Server with the given parameters.
        /// </summary>
        /// <param name="configurationParentFolderPath">The absolute path to the
        /// configuation directory, or <c>null</c> if the current path is desired.</param>
        /// <param name="errors">The errors that occurred, if any.</param>
        /// <returns><c>true</c> if the system was initialized, <c>false</c> otherwise.
        /// </returns>
        private Boolean _Initialize(
                String configurationParentFolderPath,
                ref PrintServerErrors errors
            )
        {
            // Run on the worker, this is in effect a check that the configuration is already
            // loaded, since the thread is running while it executes this.
            if (this.Initialized)
            {
                PrintServerErrors.Append(ref errors, "Print Server already initialized.");
                return false;
            }

            // Example: a parent folder P gives P combined with Configuration. A null or blank
            // parent uses the folder of the executing assembly instead.
            _baseConfigurationPath =
                Path.Combine(
                        String.IsNullOrWhiteSpace(configurationParentFolderPath)
                            ? Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                            : configurationParentFolderPath,
                        ConfigurationFolderName
                    );

            // Runs synchronously on the worker. True is returned even when loading fails, because
            // that outcome goes out through InitializeResult.
            _InitializeThreadProc();
            return true;
        }

        /// <summary>
        /// Loads the configuration. On success it marks it loaded and starts every configured
        /// printer; on failure it unloads. It then raises InitializeResult at once. On success the
        /// event args are the default ones, and the result and errors of _Start are not placed in
        /// them.
        /// </summary>
        private void _InitializeThreadProc()
        {
            PrintServerResultEventArgs prea =
                new PrintServerResultEventArgs();
            PrintServerErrors errors =
                new PrintServerErrors();

            if (!_LoadConfiguration(ref errors))
            {
                // Unloading after a failed load also resets configurationStatus, so
                // ConfigurationLoaded stays false.
                _UnloadConfiguration();
                prea = new PrintServerResultEventArgs(
                        PrintServerResult.SystemFailure,
                        errors
                    );
            }
            else
            {
                // The status is set before _Start, so requests queued by containers during
                // start-up find the configuration marked loaded.
                Interlocked.Exchange(
                        ref configurationStatus,
                        STATUS_CONFIGURATION_INITIALIZED
                    );

                prea = new PrintServerResultEventArgs();
                _Start(ref errors);
            }

            // A request with ID -1 is built only to carry the args into _ProcessInitializeResult.
            // It is never queued or cached.
            PrintServerRequest psr = new PrintServerRequest(
                    -1,
                    PrintServerRequestType.ProcessInitializeResult,
                    null
                );
            psr.AddParameter(
                    ParamNames.EventArgs,
                    prea
                );
            _ProcessInitializeResult(psr);
        }

        /// <summary>
        /// Loads TPS.config from the base path through XConfiguration with XML file storage, under
        /// the name "BrisaLio.TPS.PrintServer", which _UnloadConfiguration also uses. On failure
        /// each configuration error is copied into errors. On success it preprocesses font glyphs
        /// and sets errors to null, discarding whatever list the caller passed in.
        /// </summary>
        private bool _LoadConfiguration(ref PrintServerErrors errors)
        {
            var configurationFilePath =
                Path.Combine(
                        _baseConfigurationPath,
                        ConfigurationFileName
                    );

            XXmlConfigurationFileSettings cfgFileSettings =
                new XXmlConfigurationFileSettings(configurationFilePath);

            XConfigurationSetup configurationSetup =
                new XConfigurationSetup(
                        "BrisaLio.TPS.PrintServer",
                        typeof(XXmlFileConfigurationStorage),
                        cfgFileSettings,
                        false
                    );

            XConfigurationException configException;
            // Load time is measured and written to the console on both outcomes.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            if (!XConfiguration.TryLoadConfiguration(
                        configurationSetup,
                        out configException
                    )
            )
            {
                foreach (string error in configException.Errors)
                {
                    PrintServerErrors.Append(ref errors, error);
                }
                Console.WriteLine("-- Configuration failed to load: " + stopwatch.ElapsedMilliseconds.ToString() + " ms");
                return false;
            }
            stopwatch.Stop();
            Console.WriteLine("-- Configuration loaded in: " + stopwatch.ElapsedMilliseconds.ToString() + " ms");

            ProcessFonts();

            errors = null;

            return true;
        }


        /// <summary>
        /// Prepares every glyph of every configured font with that font's DotsBetweenCharacters. It
        /// runs once per successful load, before any printer is started.
        /// </summary>
        private static void ProcessFonts()
        {
            foreach (FontConfigurationItem fci in Config.Fonts)
            {
                foreach (GlyphConfigurationItem gci in fci.Glyphs)
                {
                    gci.Process(fci.DotsBetweenCharacters);
                }
            }
        }

        /// <summary>
        /// Uses the same configuration name as _LoadConfiguration, then marks the configuration as
        /// not loaded.
        /// </summary>
        private void _UnloadConfiguration()
        {
            XConfiguration.UnloadConfiguration("BrisaLio.TPS.PrintServer");
            Interlocked.Exchange(
                    ref configurationStatus,
                    STATUS_CONFIGURATION_NOT_INITIALIZED
                );
        }

        /// <summary>
        /// Request form of _Start that records the errors and the overall PrintServerResult on the
        /// request.
        /// </summary>
        private void _Start(PrintServerRequest request)
        {
            PrintServerErrors errors = null;
            PrintServerResult result = _Start(ref errors);
            request.AddResult(
                    ParamNames.PrintServerErrors,
                    errors
                );
            request.AddResult(
                    ParamNames.PrintServerResult,
                    result
                );
        }

        /// <summary>
        /// Tries to create and start a container for each configured tag printer. The tag lock is
        /// held for the whole pass, so no other holder of the lock sees the dictionary half
        /// updated. The two out flags summarize the pass for _Start.
        /// </summary>
        private void _StartAllConfiguredTagPrinters(
            ref PrintServerErrors _printServerErrors,
            out bool somethingStarted,
            out bool somethingFailed
        )
        {
            somethingStarted = false;
            somethingFailed = false;

            lock (_tagPrinterContainersLock)
            {
                foreach (PrinterConfigurationItem pci in Config.TagPrinters)
                {
                    _TryCreateAndStartPrinter<TagPrinter, TagPrintJob>(
                            pci,
                            _tagPrinterContainers,
                            ref somethingStarted,
                            ref somethingFailed
                        );
                }
            }
        }

        /// <summary>
        /// Adds a created container to the dictionary. A container that fails to initialize is
        /// reported through PrinterContainerError, disposed and not stored. On success, any
        /// container already stored under the same name is disposed and then replaced.
        /// </summary>
        private bool _StartPrinterContainer<T, J>(IPrinterContainer<T, J> container, Dictionary<String, IPrinterContainer<T, J>> printerContainer)
            where J : PrintJob
        {
            // Handlers are attached before Initialize, so any event the container raises from then
            // on is queued as a worker request.
            container.OnPrintResult += PrinterContainer_OnPrintResult<T, J>;
            container.OnPingResult += PrinterContainer_OnPingResult;
            container.OnPrinterStatusChanged += Container_OnPrinterStatusChanged;
            container.OnInternalPrinterStatusChanged += Container_OnInternalPrinterStatusChanged;
            container.OnUncaughtException += PrinterContainer_OnUncaughtException;

            PrintServerErrors errors = new PrintServerErrors();

            try
            {
                if (!container.Initialize(ref errors))
                {
                    XEvents.RaiseIgnoreExceptions<PrinterContainerErrorEventArgs>(
                            PrinterContainerError,
                            this,
                            new PrinterContainerErrorEventArgs(container.Name, errors)
                        );
                    container.Dispose();
                    return false;
                }

                IPrinterContainer<T, J> priorPrinterContainer;
                // Disposing the earlier container first leaves only one live container per printer
                // name in the dictionary.
                if (printerContainer.TryGetValue(container.Name, out priorPrinterContainer))
                {
                    priorPrinterContainer.Dispose();
                    priorPrinterContainer = null;
                }

                printerContainer[container.Name] = container;
            }
            catch (Exception e)
            {
                XEvents.RaiseIgnoreExceptions<PrinterContainerErrorEventArgs>(
                        PrinterContainerError,
                        this,
                        new PrinterContainerErrorEventArgs(container.Name, new PrintServerErrors(e.ToString()))
                    );
                container.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Chooses receipt models when the item is a ReceiptPrinterConfigurationItem and tag models
        /// otherwise. It returns the first model whose name equals the item's ModelName, or null.
        /// </summary>
        private PrinterModelConfigurationItem GetModelFromConfiguration(PrinterConfigurationItem pci)
        {
            return
               ((pci is ReceiptPrinterConfigurationItem ) ?
                (IEnumerable<PrinterModelConfigurationItem>)Config.ReceiptPrinterModels : Config.TagPrinterModels)
                .Where(m => m.Name == pci.ModelName)
                .FirstOrDefault();
        }

        /// <summary>
        /// The runtime type of the configuration item picks the container class. The result is cast
        /// to the requested generic interface, so T and J must agree with that item type or the
        /// cast throws InvalidCastException.
        /// </summary>
        private IPrinterContainer<T, J> CreatePrinterContainer<T, J>(PrinterConfigurationItem pci, PrinterModelConfigurationItem pmci)
                where J : PrintJob
        {
            if (pci is ReceiptPrinterConfigurationItem)
            {
                ReceiptPrinterContainer receiptPrinter =
                    new ReceiptPrinterContainer(
                            (ReceiptPrinterConfigurationItem)pci,
                            (ReceiptPrinterModelConfigurationItem)pmci
                        );
                // The thread-terminated handler attached here is detached again by
                // _StopReceiptPrinter before disposal.
                receiptPrinter.PrinterThreadTerminated += ReceiptPrinterContainer_PrinterThreadTerminated;

                return (IPrinterContainer<T, J>)receiptPrinter;
            }

            TagPrinterContainer tagPrinter =
                new TagPrinterContainer(
                        pci,
                        (TagPrinterModelConfigurationItem)pmci
                    );
            tagPrinter.PrinterThreadTerminated += TagPrinterContainer_PrinterThreadTerminated;
            return (IPrinterContainer<T, J>)tagPrinter;
        }

        /// <summary>
        /// A stored container in any status other than NotConnected is left alone and counted
        /// neither as started nor as failed. A NotConnected one is replaced by a new container. A
        /// missing model, or an exception during creation or start, is appended to the
        /// _printServerErrors field and counts as a failure.
        /// </summary>
        private bool _TryCreateAndStartPrinter<T, J>(
                PrinterConfigurationItem printerConfigurationItem,
                Dictionary<string, IPrinterContainer<T, J>> printerContainerDictionary,
                ref bool somethingStarted,
                ref bool somethingFailed) where J : PrintJob
        {
            IPrinterContainer<T, J> priorPrinterContainer;

            if (printerContainerDictionary.TryGetValue(
                        printerConfigurationItem.Name,
                        out priorPrinterContainer
                    ) &&
                    priorPrinterContainer.PrinterStatus != PrinterStatus.NotConnected
                )
            {
                return true;
            }

            PrinterModelConfigurationItem pmci = GetModelFromConfiguration(printerConfigurationItem);
            if (pmci == null)
            {
                PrintServerErrors.Append(ref _printServerErrors, String.Format("The PrinterModel property value of '{0}' of Printer '{1}' is not valid.", printerConfigurationItem.ModelName, printerConfigurationItem.Name));
                somethingFailed = true;
                return false;
            }

            IPrinterContainer<T, J> printerContainer;

            try
            {
                printerContainer = CreatePrinterContainer<T, J>(printerConfigurationItem, pmci);
                if (_StartPrinterContainer(printerContainer, printerContainerDictionary))
                {
                    somethingStarted = true;
                }
                else
                {
                    somethingFailed = true;
                }
                return true;
            }
            catch (Exception e)
            {
                // The message and stack trace are kept so the failing printer can be traced from
                // the error list.
                string cfgErrorStr =
                     String.Format(
                         "PrintServer Init Failure: {0} -- {1}",
                         e.Message,
                         e.StackTrace
                     );

                PrintServerErrors.Append(ref _printServerErrors, cfgErrorStr);
                somethingFailed = true;
                return false;
            }
        }

        /// <summary>
        /// Receipt counterpart of the tag pass: it holds the receipt lock for the whole loop and
        /// reports the same two flags.
        /// </summary>
        private void _StartAllConfiguredReceiptPrinters(
            ref PrintServerErrors _printServerErrors,
            out bool somethingStarted,
            out bool somethingFailed
        )
        {
            somethingStarted = false;
            somethingFailed = false;

            lock (_receiptPrinterContainersLock)
            {
                foreach (ReceiptPrinterConfigurationItem pci in Config.ReceiptPrinters)
                {
                    _TryCreateAndStartPrinter<ReceiptPrinter, ReceiptPrintJob>(
                            pci,
                            _receiptPrinterContainers,
                            ref somethingStarted,
                            ref somethingFailed
                        );
                }
            }
        }

        /// <summary>
        /// Container event handlers run on whatever thread the container raises them on. Each one
        /// only builds a request with ID -1 and queues it, so the real work and the outward event
        /// happen on the worker thread. This one carries the printer name and the exception.
        /// </summary>
        private void PrinterContainer_OnUncaughtException(object sender, UnhandledExceptionEventArgs e)
        {
            PrintServerRequest request =
                new PrintServerRequest(
                        -1,
                        PrintServerRequestType.ProcessOnUncaughtException,
                        null
                    );
            request.AddParameter(
                    ParamNames.PrinterName,
                    e.PrinterConfigurationItem.Name
                );
            request.AddParameter(
                    ParamNames.PrintServerUncaughtException,
                    e.Exception
                );

            AddToQueue(request);
        }

        /// <summary>
        /// Queues a ping outcome. _ProcessInternalPingResults later raises connect events or stops
        /// the printers that stayed unreachable after a disconnect.
        /// </summary>
        private void PrinterContainer_OnPingResult(object sender, InternalPingResultEventArgs e)
        {
            PrintServerRequest request =
                 new PrintServerRequest(
                         -1,
                         PrintServerRequestType.ProcessInternalPingResults,
                         null
                     );
            request.AddParameter(
                    ParamNames.InternalPing,
                    e.InternalPingResult
                );

            AddToQueue(request);
        }

        /// <summary>
        /// The sender's interface type picks the request type. A tag container queues
        /// ProcessOnPrintTag, and any other container queues ProcessOnPrintReceipt.
        /// </summary>
        private void PrinterContainer_OnPrintResult<T, J>(object sender, PrintServerResultEventArgs e)
            where J : PrintJob
        {
            IPrinterContainer<T, J> ipc = (IPrinterContainer<T, J>)sender;
            PrintServerRequestType requestType =
                (ipc is IPrinterContainer<TagPrinter, TagPrintJob>) ?
                        PrintServerRequestType.ProcessOnPrintTag : PrintServerRequestType.ProcessOnPrintReceipt;

            PrintServerRequest request =
                new PrintServerRequest(
                        -1,
                        requestType,
                        null
                    );
            request.AddParameter(
                    ParamNames.PrintServerResult,
                    e
                );

            AddToQueue(request);
        }

        /// <summary>
        /// Queues an internal status change for forwarding through
        /// InternalPrinterStatusChangedEvent on the worker thread.
        /// </summary>
        private void Container_OnInternalPrinterStatusChanged(object sender, InternalPrinterStatusChangedEventArgs e)
        {
            PrintServerRequest request =
                new PrintServerRequest(
                        -1,
                        PrintServerRequestType.ProcessOnInternalPrinterStatusChanged,
                        null
                    );
            request.AddParameter(
                    ParamNames.EventArgs,
                    e
                );

            AddToQueue(request);
        }

        /// <summary>
        /// Queues a printer status change for forwarding through PrinterStatusChangedEvent on the
        /// worker thread.
        /// </summary>
        private void Container_OnPrinterStatusChanged(object sender, PrinterStatusChangedEventArgs e)
        {
            PrintServerRequest request =
                new PrintServerRequest(
                        -1,
                        PrintServerRequestType.ProcessOnPrinterStatusChanged,
                        null
                    );
            request.AddParameter(
                    ParamNames.EventArgs,
                    e
                );

            AddToQueue(request);
        }

        /// <summary>
        /// Combines the tag and receipt passes. The result is OK when nothing failed, which
        /// includes an empty configuration. It is SystemFailure when something failed and nothing
        /// started, and PartialFailure otherwise. Example: one tag printer starts and one receipt
        /// printer names an unknown model, giving PartialFailure.
        /// </summary>
        private PrintServerResult _Start(ref PrintServerErrors errors)
        {
            bool tagSomethingStarted = false;
            bool tagSomethingFailed = false;
            bool receiptSomethingStarted = false;
            bool receiptSomethingFailed = false;

            _StartAllConfiguredTagPrinters(ref errors, out tagSomethingStarted, out tagSomethingFailed);
            _StartAllConfiguredReceiptPrinters(ref errors, out receiptSomethingStarted, out receiptSomethingFailed);

            bool somethingStarted = tagSomethingStarted || receiptSomethingStarted;
            bool somethingFailed = tagSomethingFailed || receiptSomethingFailed;

            if (!somethingFailed)
            {
                return PrintServerResult.OK;
            }

            if (!somethingStarted)
            {
                return PrintServerResult.SystemFailure;
            }

            return PrintServerResult.PartialFailure;
        }

        /// <summary>
        /// When a receipt container reports that its printer thread ended, the container is stopped
        /// and removed. The next request for that name then creates a new one through
        /// _GetPrinterContainer.
        /// </summary>
        private void ReceiptPrinterContainer_PrinterThreadTerminated(object sender, PrinterEventArgs<ReceiptPrinter> e)
        {
            if (e.Printer != null)
            {
                _StopReceiptPrinter(e.Printer.Name);
            }
        }

        /// <summary>
        /// Same as the receipt case for tag containers: the ended container is removed so it can be
        /// recreated on demand.
        /// </summary>
        private void TagPrinterContainer_PrinterThreadTerminated(object sender, PrinterEventArgs<TagPrinter> e)
        {
            if (e.Printer != null)
            {
                _StopTagPrinter(e.Printer.Name);
            }
        }

        /// <summary>
        /// UninitializeOnStop decides whether the worker also disposes itself and unloads the
        /// configuration.
        /// </summary>
        private void _Stop(PrintServerRequest request)
        {
            _Stop(
                    request.GetParameter<Boolean>(ParamNames.UninitializeOnStop)
                );
        }

        /// <summary>
        /// Disposes and clears all tag containers, then all receipt containers, each under its own
        /// lock. An ObjectDisposedException ends the pass and is ignored. With uninitialize set,
        /// Dispose runs _Uninitialize, which repeats the now empty pass and unloads the
        /// configuration.
        /// </summary>
        private void _Stop(bool uninitialize)
        {
            try
            {
                lock (_tagPrinterContainersLock)
                {
                    foreach (var pair in _tagPrinterContainers.Values)
                    {
                        pair.Dispose();
                    }

                    _tagPrinterContainers.Clear();
                }

                lock (_receiptPrinterContainersLock)
                {
                    foreach (var pair in _receiptPrinterContainers.Values)
                    {
                        pair.Dispose();
                    }

                    _receiptPrinterContainers.Clear();
                }
            }
            catch (ObjectDisposedException)
            {

            }

            if (uninitialize)
            {
                this.Dispose();
            }
        }

        private void _StopTagPrinter(PrintServerRequest request)
        {
            _StopTagPrinter(
                    request.GetParameter<String>(ParamNames.PrinterName)
                );
        }

        /// <summary>
        /// Unknown names are ignored. The thread-terminated handler is detached first, so disposing
        /// the container cannot call back into this method. The container is then disposed and
        /// removed while the lock is still held.
        /// </summary>
        private void _StopTagPrinter(string printerName)
        {
            lock (_tagPrinterContainersLock)
            {
                IPrinterContainer<TagPrinter, TagPrintJob> printerContainer;
                if (!_tagPrinterContainers.TryGetValue(printerName, out printerContainer))
                {
                    return;
                }
                printerContainer.PrinterThreadTerminated -= TagPrinterContainer_PrinterThreadTerminated;
                _StopPrinter(printerContainer);
                _tagPrinterContainers.Remove(printerName);
            }
        }

        private void _StopReceiptPrinter(PrintServerRequest request)
        {
            _StopReceiptPrinter(
                    request.GetParameter<String>(ParamNames.PrinterName)
                );
        }

        /// <summary>
        /// Receipt counterpart of _StopTagPrinter, with the same order of detaching, disposing and
        /// removing under the receipt lock.
        /// </summary>
        private void _StopReceiptPrinter(string printerName)
        {
            lock (_receiptPrinterContainersLock)
            {
                IPrinterContainer<ReceiptPrinter, ReceiptPrintJob> printerContainer;
                if (!_receiptPrinterContainers.TryGetValue(printerName, out printerContainer))
                {
                    return;
                }
                printerContainer.PrinterThreadTerminated -= ReceiptPrinterContainer_PrinterThreadTerminated;
                _StopPrinter(printerContainer);
                _receiptPrinterContainers.Remove(printerName);
            }
        }

        /// <summary>
        /// Detaches the five event handlers attached in _StartPrinterContainer before disposing.
        /// Events raised during or after disposal then no longer queue requests for a removed
        /// printer.
        /// </summary>
        private void _StopPrinter<T, J>(IPrinterContainer<T, J> container)
            where J : PrintJob
        {
            container.OnPingResult -= PrinterContainer_OnPingResult;
            container.OnPrintResult -= PrinterContainer_OnPrintResult<T, J>;
            container.OnPrinterStatusChanged -= Container_OnPrinterStatusChanged;

            container.OnUncaughtException -= PrinterContainer_OnUncaughtException;

            container.OnInternalPrinterStatusChanged -= Container_OnInternalPrinterStatusChanged;

            container.Dispose();

        }

        /// <summary>
        /// Writes the ping job ID, error string and success flag onto the request. The job ID is 0
        /// when no container could be found or started.
        /// </summary>
        private void _PingTagPrinter(PrintServerRequest request)
        {
            int printJobID;
            String error;

            Boolean success =
                _PingTagPrinter(
                        request.GetParameter<String>(ParamNames.PrinterName),
                        request.GetParameter<Boolean>(ParamNames.InternalPing),
                        request.GetParameter<UsbDeviceConnectionEventType>(ParamNames.UsbDeviceConnectionEventType),
                        out printJobID,
                        out error
                    );

            request.AddResult(
                    ParamNames.PrintJobID,
                    printJobID
                );
            request.AddResult(
                    ParamNames.ErrorString,
                    error
                );
            request.AddResult(
                    ParamNames.Success,
                    success
                );
        }

        /// <summary>
        /// Finds or starts the named tag container under the tag lock and asks it to ping, passing
        /// internalPing and eventType through. The returned job ID identifies the ping, and the
        /// outcomes the container reports arrive through PrinterContainer_OnPingResult.
        /// </summary>
        private bool _PingTagPrinter(string tagPrinterName, bool internalPing, UsbDeviceConnectionEventType eventType, out Int32 printJobID, out String error)
        {
            error = null;
            printJobID = 0;

            lock (_tagPrinterContainersLock)
            {
                IPrinterContainer<TagPrinter, TagPrintJob> tagPrinterContainer;

                // Holding the lock across _GetPrinterContainer works because Monitor locks are
                // reentrant. The _Start it may call takes this lock again on the same thread.
                if (!_GetPrinterContainer(
                            tagPrinterName,
                            out tagPrinterContainer,
                            out error,
                            Config.TagPrinters,
                            _tagPrinterContainers
                    )
                )
                {
                    return false;
                }

                printJobID = tagPrinterContainer.Ping(internalPing, eventType);
                return true;
            }
        }

        /// <summary>
        /// Records the job ID, error and success of an auto-sense command, like the other tag
        /// command wrappers.
        /// </summary>
        private void _AutoSenseTagPrinter(PrintServerRequest request)
        {
            Int32 printJobID;
            String error;
            Boolean success =
                _AutoSenseTagPrinter(
                        request.GetParameter<String>(ParamNames.PrinterName),
                        out printJobID,
                        out error
                    );

            request.AddResult(
                    ParamNames.PrintJobID,
                    printJobID
                );
            request.AddResult(
                    ParamNames.ErrorString,
                    error
                );
            request.AddResult(
                    ParamNames.Success,
                    success
                );
        }

        /// <summary>
        /// Same find-or-start lookup as the other tag commands, followed by the container's
        /// AutoSense job.
        /// </summary>
        private bool _AutoSenseTagPrinter(string tagPrinterName, out Int32 printJobID, out String error)
        {
            printJobID = 0;

            lock (_tagPrinterContainersLock)
            {
                IPrinterContainer<TagPrinter, TagPrintJob> tagPrinterContainer;

                if (!_GetPrinterContainer(
                            tagPrinterName,
                            out tagPrinterContainer,
                            out error,
                            Config.TagPrinters,
                            _tagPrinterContainers
                    )
                )
                {
                    return false;
                }

                // The cast holds for containers stored by this worker, since
                // CreatePrinterContainer builds every tag container as a TagPrinterContainer.
                printJobID = ((TagPrinterContainer)tagPrinterContainer).AutoSense();
                return true;
            }
        }

        private void _SpeedSelectTagPrinter(PrintServerRequest request)
        {
            Int32 printJobID;
            String error;
            Boolean success =
                _SpeedSelectTagPrinter(
                        request.GetParameter<String>(ParamNames.PrinterName),
                request.GetParameter<Int32>(ParamNames.PrintSpeed),
                        out printJobID,
                        out error
                    );

            request.AddResult(
                    ParamNames.PrintJobID,
                    printJobID
                );
            request.AddResult(
                    ParamNames.ErrorString,
                    error
                );
            request.AddResult(
                    ParamNames.Success,
                    success
                );
        }

        /// <summary>
        /// Same lookup pattern. The speed value is passed to the container's SpeedSelect without
        /// being checked here.
        /// </summary>
        private bool _SpeedSelectTagPrinter(string tagPrinterName, int speed, out Int32 printJobID, out String error)
        {
            printJobID = 0;

            lock (_tagPrinterContainersLock)
            {
                IPrinterContainer<TagPrinter, TagPrintJob> tagPrinterContainer;

                if (!_GetPrinterContainer(
                            tagPrinterName,
                            out tagPrinterContainer,
                            out error,
                            Config.TagPrinters,
                            _tagPrinterContainers
                    )
                )
                {
                    return false;
                }

                printJobID = ((TagPrinterContainer)tagPrinterContainer).SpeedSelect(speed);
                return true;
            }
        }

        private void _DensitySelectTagPrinter(PrintServerRequest request)
        {
            Int32 printJobID;
            String error;
            Boolean success =
                _DensitySelectTagPrinter(
                        request.GetParameter<String>(ParamNames.PrinterName),
                request.GetParameter<Int32>(ParamNames.PrintDensity),
                        out printJobID,
                        out error
                    );

            request.AddResult(
                    ParamNames.PrintJobID,
                    printJobID
                );
            request.AddResult(
                    ParamNames.ErrorString,
                    error
                );
            request.AddResult(
                    ParamNames.Success,
                    success
                );
        }

        /// <summary>
        /// Same lookup pattern. The density value is passed to the container's DensitySelect
        /// without being checked here.
        /// </summary>
        private bool _DensitySelectTagPrinter(string tagPrinterName, int density, out Int32 printJobID, out String error)
        {
            printJobID = 0;

            lock (_tagPrinterContainersLock)
            {
                IPrinterContainer<TagPrinter, TagPrintJob> tagPrinterContainer;

                if (!_GetPrinterContainer(
                            tagPrinterName,
                            out tagPrinterContainer,
                            out error,
                            Config.TagPrinters,
                            _tagPrinterContainers
                    )
                )
                {
                    return false;
                }

                printJobID = ((TagPrinterContainer)tagPrinterContainer).DensitySelect(density);
                return true;
            }
        }

        private void _FactoryResetTagPrinter(PrintServerRequest request)
        {
            Int32 printJobID;
            String error;
            Boolean success =
                _FactoryResetTagPrinter(
                        request.GetParameter<String>(ParamNames.PrinterName),
                        out printJobID,
                        out error
                    );

            request.AddResult(
                    ParamNames.PrintJobID,
                    printJobID
                );
            request.AddResult(
                    ParamNames.ErrorString,
                    error
                );
            request.AddResult(
                    ParamNames.Success,
                    success
                );
        }

        /// <summary>
        /// Same lookup pattern, followed by the container's FactoryReset job. A printer that is not
        /// running may be started by the lookup first.
        /// </summary>
        private bool _FactoryResetTagPrinter(string tagPrinterName, out Int32 printJobID, out String error)
        {
            printJobID = 0;

            lock (_tagPrinterContainersLock)
            {
                IPrinterContainer<TagPrinter, TagPrintJob> tagPrinterContainer;

                if (!_GetPrinterContainer(
                            tagPrinterName,
                            out tagPrinterContainer,
                            out error,
                            Config.TagPrinters,
                            _tagPrinterContainers
                    )
                )
                {
                    return false;
                }

                printJobID = ((TagPrinterContainer)tagPrinterContainer).FactoryReset();
                return true;
            }
        }

        private void _ResetTagPrinter(PrintServerRequest request)
        {
            Int32 printJobID;
            String error;
            Boolean success =
                _ResetTagPrinter(
                        request.GetParameter<String>(ParamNames.PrinterName),
                        out printJobID,
                        out error
                    );

            request.AddResult(
                    ParamNames.PrintJobID,
                    printJobID
                );
            request.AddResult(
                    ParamNames.ErrorString,
                    error
                );
            request.AddResult(
                    ParamNames.Success,
                    success
                );
        }

        /// <summary>
        /// Same lookup pattern, followed by the container's Reset job.
        /// </summary>
        private bool _ResetTagPrinter(string tagPrinterName, out Int32 printJobID, out String error)
        {
            printJobID = 0;

            lock (_tagPrinterContainersLock)
            {
                IPrinterContainer<TagPrinter, TagPrintJob> tagPrinterContainer;

                if (!_GetPrinterContainer(
                            tagPrinterName,
                            out tagPrinterContainer,
                            out error,
                            Config.TagPrinters,
                            _tagPrinterContainers
                    )
                )
                {
                    return false;
                }

                printJobID = ((TagPrinterContainer)tagPrinterContainer).Reset();
                return true;
            }
        }

        private void _PrintTag(PrintServerRequest request)
        {
            Int32 printJobID;
            String error;
            Boolean success =
                _PrintTag(
                        request.GetParameter<TagPrintJob>(ParamNames.PrintJob),
                        out printJobID,
                        out error
                    );

            request.AddResult(
                    ParamNames.PrintJobID,
                    printJobID
                );
            request.AddResult(
                    ParamNames.ErrorString,
                    error
                );
            request.AddResult(
                    ParamNames.Success,
                    success
                );
        }

        /// <summary>
        /// Looks up the container by the job's PrinterName. On success the container's Print
        /// returns the job ID; on failure the ID stays 0 and error says why.
        /// </summary>
        private bool _PrintTag(TagPrintJob printJob, out Int32 printJobID, out String error)
        {
            lock (_tagPrinterContainersLock)
            {
                printJobID = 0;
                IPrinterContainer<TagPrinter, TagPrintJob> tagPrinterContainer;

                if (
                        !_GetPrinterContainer(
                                printJob.PrinterName,
                                out tagPrinterContainer,
                                out error,
                                Config.TagPrinters,
                                _tagPrinterContainers
                            )
                )
                {
                    return false;
                }

                printJobID = tagPrinterContainer.Print(printJob);
                return true;
            }
        }

        /// <summary>
        /// Receipt-only lookup that takes no lock itself. A stored container is returned at once,
        /// and an unknown name gives an error. For a known name, _Start runs before a message is
        /// chosen. A disposed object is turned into an error string.
        /// </summary>
        private bool _GetReceiptPrinterContainer(
            string receiptPrinterName,
            out IPrinterContainer<ReceiptPrinter, ReceiptPrintJob> receiptPrinterContainer,
            out String error
        )
        {
            try
            {
                error = null;

                if(_receiptPrinterContainers.TryGetValue(receiptPrinterName, out receiptPrinterContainer))
                {
                    return true;
                }

                ReceiptPrinterConfigurationItem rpci =
                    Config.ReceiptPrinters.FirstOrDefault(tp => tp.Name == receiptPrinterName);

                if (rpci == null)
                {
                    error = string.Format("Unknown Receipt Printer name '{0}'.", receiptPrinterName);
                    return false;
                }

                PrintServerErrors errors = null;

                if (_Start(ref errors) == PrintServerResult.SystemFailure ||
                    !_receiptPrinterContainers.TryGetValue(receiptPrinterName, out receiptPrinterContainer))
                {
                    error = string.Format("Receipt Printer '{0}' not connected.", receiptPrinterName);
                    return false;
                }

                error = "The Print Server is not Started.";
                return false;
            }
            catch (ObjectDisposedException)
            {
                receiptPrinterContainer = null;
                error = string.Format("Receipt Printer '{0}' was disposed.", receiptPrinterName);
                return false;
            }
        }

        /// <summary>
        /// Shared lookup for every printer command. A stored container is returned, and a name
        /// missing from the configured list gives an unknown-printer error. A configured printer
        /// without a container triggers _Start for all configured printers and a second lookup.
        /// Disposed objects and null references become error strings. Example: a tag printer
        /// removed after its thread ended is recreated by the next print request for it.
        /// </summary>
        private bool _GetPrinterContainer<T, J>(
            string printerName,
            out IPrinterContainer<T, J> printerContainer,
            out String error,
            IEnumerable<PrinterConfigurationItem> printerList,
            Dictionary<String, IPrinterContainer<T, J>> containerDictionary
        )
            where J : PrintJob
        {
            error = null;

            try
            {
                if (containerDictionary.TryGetValue(printerName, out printerContainer))
                {
                    return true;
                }

                PrinterConfigurationItem tpci =
                    printerList.FirstOrDefault(tp => tp.Name == printerName);

                if (tpci == null)
                {
                    error = "Unknown printer named '" + printerName + "'";
                    return false;
                }

                PrintServerErrors errors = null;

                // SystemFailure means nothing started and something failed. PartialFailure falls
                // through to the second lookup, which decides per name.
                if (_Start(ref errors) == PrintServerResult.SystemFailure)
                {
                    error = string.Format("Printer '{0}' not connected.", printerName);
                    return false;
                }

                if (containerDictionary.TryGetValue(printerName, out printerContainer))
                {
                    return true;
                }

                error = string.Format("Printer '{0}' failed to start.", printerName);
                return false;
            }
            catch (ObjectDisposedException)
            {
                printerContainer = null;
                error = string.Format("Printer '{0}' was disposed.", printerName);
                return false;
            }
            catch (NullReferenceException)
            {
                printerContainer = null;
                error = string.Format("Null Pointer Exception for '{0}'", printerName);
                return false;
            }
        }


        private void _PingReceiptPrinter(PrintServerRequest request)
        {
            int printJobID;
            String error;

            Boolean success =
                _PingReceiptPrinter(
                        request.GetParameter<String>(ParamNames.PrinterName),
                        request.GetParameter<Boolean>(ParamNames.InternalPing),
                        request.GetParameter<UsbDeviceConnectionEventType>(ParamNames.UsbDeviceConnectionEventType),
                        out printJobID,
                        out error
                    );

            request.AddResult(
                    ParamNames.PrintJobID,
                    printJobID
                );
            request.AddResult(
                    ParamNames.ErrorString,
                    error
                );
            request.AddResult(
                    ParamNames.Success,
                    success
                );
        }

        /// <summary>
        /// Receipt counterpart of _PingTagPrinter, holding the receipt lock while finding or
        /// starting the container.
        /// </summary>
        private bool _PingReceiptPrinter(string receiptPrinterName, bool internalPing, UsbDeviceConnectionEventType eventType, out Int32 printJobID, out String error)
        {
            lock (_receiptPrinterContainersLock)
            {
                printJobID = 0;
                IPrinterContainer<ReceiptPrinter, ReceiptPrintJob> receiptPrinterContainer;

                if (!_GetPrinterContainer(
                            receiptPrinterName,
                            out receiptPrinterContainer,
                            out error,
                            Config.ReceiptPrinters,
                            _receiptPrinterContainers
                    )
                )
                {
                    return false;
                }

                printJobID = receiptPrinterContainer.Ping(internalPing, eventType);

                return true;
            }
        }

        private void _PrintReceipt(PrintServerRequest request)
        {
            int printJobID;
            String error;

            Boolean success =
                _PrintReceipt(
                        request.GetParameter<ReceiptPrintJob>(ParamNames.PrintJob),
                        out printJobID,
                        out error
                    );

            request.AddResult(
                    ParamNames.PrintJobID,
                    printJobID
                );
            request.AddResult(
                    ParamNames.ErrorString,
                    error
                );
            request.AddResult(
                    ParamNames.Success,
                    success
                );
        }

        /// <summary>
        /// Receipt counterpart of _PrintTag: it resolves the job's PrinterName to a container under
        /// the receipt lock and returns its job ID.
        /// </summary>
        private bool _PrintReceipt(ReceiptPrintJob printJob, out Int32 printJobID, out String error)
        {
            lock (_receiptPrinterContainersLock)
            {
                printJobID = 0;
                IPrinterContainer<ReceiptPrinter, ReceiptPrintJob> receiptPrinterContainer;

                if (
                        !_GetPrinterContainer(
                                printJob.PrinterName,
                                out receiptPrinterContainer,
                                out error,
                                Config.ReceiptPrinters,
                                _receiptPrinterContainers
                            )
                )
                {
                    return false;
                }

                printJobID = receiptPrinterContainer.Print(printJob);
                return true;
            }
        }

        private void _UnconfigurePrinter(PrintServerRequest request)
        {
            PrintServerErrors errors = null;

            Boolean success =
                _UnconfigurePrinter(
                        request.GetParameter<PrinterType>(ParamNames.PrinterType),
                        request.GetParameter<IPrinterDescriptor>(ParamNames.PrinterDescriptor),
                        out errors
                    );

            request.AddResult(
                    ParamNames.PrintServerErrors,
                    errors
                );
            request.AddResult(
                    ParamNames.Success,
                    success
                );
        }

        /// <summary>
        /// Removes a printer. It deletes the printer's .config file, removes the printer from the
        /// loaded configuration, and stops its container. File.Delete does not throw for a file
        /// that is already gone, so false comes only from other I/O errors.
        /// </summary>
        private bool _UnconfigurePrinter(PrinterType printerType, IPrinterDescriptor printerDescriptor, out PrintServerErrors errors)
        {
            errors = new PrintServerErrors();

            String folderName;
            switch (printerType)
            {
                case PrinterType.Receipt:
                    folderName = Config.ReceiptPrinterConfigurationFolder;
                    break;
                case PrinterType.Tag:
                    folderName = Config.TagPrinterConfigurationFolder;
                    break;
                default:
                    folderName = Config.TagPrinterConfigurationFolder;
                    break;
            }

            var path =
                Path.Combine(
                    _baseConfigurationPath,
                    folderName,
                    printerDescriptor.Name + ".config"
                );
            try
            {
                File.Delete(path);
            }
            catch (Exception e)
            {
                errors.Append(e.Message);
                errors.Append(e.StackTrace);
                return false;
            }

            Config.RemovePrinter(printerType, printerDescriptor.Name);
            switch (printerType)
            {
                case PrinterType.Receipt:
                    _StopReceiptPrinter(printerDescriptor.Name);
                    break;
                case PrinterType.Tag:
                default:
                    _StopTagPrinter(printerDescriptor.Name);
                    break;
            }

            errors = null;
            return true;
        }

        /// <summary>
        /// Collects tag models first, then receipt models, whose USB VID and PID equal the notified
        /// ones. One device ID can therefore match several models of either type.
        /// </summary>
        private List<PrinterModelConfigurationItem> _FindMatchingPrinterModelsByVendorAndProductId(int vid, int pid)
        {
            List<PrinterModelConfigurationItem> models = new List<PrinterModelConfigurationItem>();

            var tagPrinterModel =
                Config.GetPrinterModelConfigurationItems(PrinterType.Tag)
                    .Where(pm => pm.UsbVid == vid && pm.UsbPid == pid).ToList();

            if (tagPrinterModel != null)
            {
                models.AddRange(tagPrinterModel);
            }

            var receiptPrinterModel =
                Config.GetPrinterModelConfigurationItems(PrinterType.Receipt)
                    .Where(pm => pm.UsbVid == vid && pm.UsbPid == pid).ToList();

            if (receiptPrinterModel != null)
            {
                models.AddRange(receiptPrinterModel);
            }

            return models;
        }

        /// <summary>
        /// A configured printer matches when it has the model name, a USB connection, and either an
        /// equal location (when location is not null) or an equal serial. Both are compared
        /// case-insensitively through ToUpper. Location from a notification is empty rather than
        /// null when no port is known. It then matches printers whose stored location is also
        /// empty.
        /// </summary>
        private bool _FindConfiguredUsbPrintersByModelMatchingLocationOrSerial(
            out List<PrinterConfigurationItem> printers,
            PrinterType type,
            string modelName,
            string serial,
            string location)
        {
            printers =
                Config
                    .GetPrinterConfigurationItems(type)
                    .Where(
                        p => (
                            (p.ModelName == modelName) &&
                            (p.ConnectionParameters.ConnectionType == ConnectionType.Usb))
                            && (
                                (
                                    (location != null) &&
                                    (((UsbConnectionParameters)p.ConnectionParameters).Location.ToUpper() == location.ToUpper())
                                )
                                ||
                                ((UsbConnectionParameters)p.ConnectionParameters).Serial.ToUpper() == serial.ToUpper()
                                )
                    ).ToList();

            if (printers.Count > 0)
            {
                return true;
            }

            // When nothing matches, the list becomes every printer of this model, whatever its
            // connection type, and false is returned. The caller pings this list as well but does
            // not count it as a match.
            printers = Config
                    .GetPrinterConfigurationItems(type)
                    .Where(p => p.ModelName == modelName).ToList();

            return false;
        }

        /// <summary>
        /// Sends an internal ping by printer name for the given type. Returns false when the
        /// container cannot be found or started, and for types other than Tag or Receipt.
        /// </summary>
        private bool _PingPrinter(PrinterType type, PrinterConfigurationItem printer, UsbDeviceConnectionEventType eventType)
        {
            int id;
            String error;
            switch (type)
            {
                case PrinterType.Tag:
                    return _PingTagPrinter(printer.Name, true, eventType, out id, out error);
                case PrinterType.Receipt:
                    return _PingReceiptPrinter(printer.Name, true, eventType, out id, out error);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Pings each printer returned for the model, whether it came from a real match or the
        /// fallback list. A printer whose ping cannot be sent gets an immediate
        /// UsbDeviceConnectionEvent with that printer and model. Returns true only when the list
        /// came from a serial or location match and was not empty.
        /// </summary>
        private bool _PingWithMatchingSerialOrLocation(
            UsbDeviceConnectionEventType eventType,
            PrinterModelConfigurationItem model,
            string serialNumber,
            string location)
        {
            // Only a model whose exact runtime type is TagPrinterModelConfigurationItem counts as
            // a tag model. Every other type, including subclasses, is treated as a receipt model.
            PrinterType type = (model.GetType() == typeof(TagPrinterModelConfigurationItem)) ?
                        PrinterType.Tag : PrinterType.Receipt;

            List<PrinterConfigurationItem> printers;
            bool matched = _FindConfiguredUsbPrintersByModelMatchingLocationOrSerial(
                out printers,
                type,
                modelName: model.Name,
                serial: serialNumber,
                location: location
            );

            if (printers.Count < 0)
            {
                return false;
            }

            bool pinged = false;
            // pinged becomes true for any non-empty list, whether or not each ping could be sent.
            foreach (PrinterConfigurationItem printer in printers)
            {
                if (!_PingPrinter(type, printer, eventType))
                {
                    XEvents.Raise<Common.UsbDeviceConnectionEventArgs>(
                            UsbDeviceConnectionEvent,
                            this,
                            new Common.UsbDeviceConnectionEventArgs(
                                    eventType,
                                    printer,
                                    model
                                )
                        );
                }
                pinged = true;
            }
            return pinged && matched;
        }

        /// <summary>
        /// Handles one USB arrival or removal. An unknown VID/PID raises a bare event with the
        /// device details. Otherwise each matching model's printers are pinged, and the ping
        /// outcomes return through queued ProcessInternalPingResults requests. When no model found
        /// a serial or location match, one event per model carries the model and the raw device
        /// details.
        /// </summary>
        private void _PingAllMatchingPrinters(
                UsbDeviceConnectionEventType eventType,
                int vid,
                int pid,
                string serialNumber,
                string location
            )
        {
            List<PrinterModelConfigurationItem> models = _FindMatchingPrinterModelsByVendorAndProductId(vid, pid);

            if (models.Count == 0)
            {
                XEvents.Raise<Common.UsbDeviceConnectionEventArgs>(
                        UsbDeviceConnectionEvent,
                        this,
                        new Common.UsbDeviceConnectionEventArgs(
                                eventType,
                                vid,
                                pid,
                                serialNumber,
                                location
                            )
                    );
                return;
            }

            bool wasPingedWithMatch = false;
            foreach (PrinterModelConfigurationItem model in models)
            {
                if (_PingWithMatchingSerialOrLocation(eventType, model, serialNumber, location))
                {
                    wasPingedWithMatch = true;
                }
            }

            // If no printers were configured with matching serial or location, send event 
            // with only vid and pid, so that configuration can be initiated.
            if (!wasPingedWithMatch)
            {
                foreach (PrinterModelConfigurationItem model in models)
                {
                    XEvents.Raise<Common.UsbDeviceConnectionEventArgs>(
                            UsbDeviceConnectionEvent,
                            this,
                            new Common.UsbDeviceConnectionEventArgs(
                                    eventType,
                                    model,
                                    vid,
                                    pid,
                                    serialNumber,
                                    location
                                )
                        );
                }
            }
        }

        /// <summary>
        /// Event args that hold a single InternalPingResults value behind a read-only property.
        /// </summary>
        internal class InternalPingResultsEventArgs : EventArgs
        {
            public InternalPingResults PingResults { get; private set; }

            public InternalPingResultsEventArgs(InternalPingResults PingResults)
            {
                this.PingResults = PingResults;
            }
        }

        /// <summary>
        /// _Uninitialize runs only on the explicit Dispose path, while the finalizer path only
        /// marks the object disposed. The flag makes every later call a no-op.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _Uninitialize();
                }

                this._disposed = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // Suppressing finalization after explicit disposal keeps the finalizer from running
            // Dispose(false) later.
            System.GC.SuppressFinalize(this);
        }

        ~PrintServerThreadWorker()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: false);
        }
    }
}
