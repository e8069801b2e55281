/*
 * Drives one printer from two background threads. Print and the reader thread's periodic status
 * request put jobs into one queue, which _ProcessPrintQueue drains, sending each job to the
 * printer; a status write's outcome goes on a second queue to the reader, which then refreshes the
 * internal status. Each outcome from the printer is mapped onto PrinterStatus, which raises
 * OnPrinterStatusChanged when it changes, and print and ping results go out through OnPrintResult
 * and OnPingResult. Initialize must succeed first: it creates the printer and starts the writer,
 * then the reader.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BrisaLio.Core;
using BrisaLio.TPS.Common;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Common.Interfaces;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.PrintServer
{
  internal abstract partial class PrinterContainer<T, J> : IDisposable, IPrinterContainer<T, J>
    where T : IPrinter<J> where J : PrintJob
  {
    /// <summary>
    /// Subclasses supply the device-specific work: creating and initializing the printer, handling
    /// each kind of job, and building the status job the reader enqueues.
    /// </summary>
    public abstract int Ping(bool internalPing, UsbDeviceConnectionEventType eventType);
    protected abstract InternalPingResultEventArgs _HandleInternalPing(J job);
    protected abstract PrintServerResultEventArgs _HandlePrintJobPing(J job);
    protected abstract PrintServerResultEventArgs _HandlePrintJob(J job);
    protected abstract J CreateStatusPrintJob();

    public event EventHandler<PrinterEventArgs<T>> PrinterThreadTerminated;
    public event EventHandler<PrintServerResultEventArgs> OnPrintResult;
    public event EventHandler<InternalPingResultEventArgs> OnPingResult;
    public event EventHandler<UnhandledExceptionEventArgs> OnUncaughtException;
    public event EventHandler<PrinterStatusChangedEventArgs> OnPrinterStatusChanged;
    public event EventHandler<InternalPrinterStatusChangedEventArgs> OnInternalPrinterStatusChanged;

    private Thread _printerThread;
    private Thread _printerThreadReader;

    protected PrinterConfigurationItem _printerConfigurationItem;
    protected PrinterModelConfigurationItem _printerModelConfigurationItem;

    public string Name
    {
      get { return _printerConfigurationItem.Name; }
    }

    /// <summary>
    /// Once _threadStatus is THREAD_DONE, Initialize refuses to start and both processing methods
    /// return false, ending their loops.
    /// </summary>
    private const int THREAD_RUNNING = 0;
    private const int THREAD_DONE = 1;

    private int _threadStatus = THREAD_RUNNING;
    private Queue<J> _printQueue = new Queue<J>();
    private Queue<PrintResult> _printQueueReaderResult = new Queue<PrintResult>();
    private object _sync = new object();
    private object _readSync = new object();
    private object _statusSync = new object();
    private bool _disposed;
    private PrinterStatus _status = PrinterStatus.Offline;
    private InternalPrinterStatus _internalPrinterStatus = new InternalPrinterStatus();
    /// <summary>
    /// Milliseconds on the DateTime tick scale at which the reader last received a status-write
    /// outcome; starting at construction time delays the first periodic status request by about 10
    /// seconds.
    /// </summary>
    private long lastWrittenTime = DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond;

    public PrinterContainer(PrinterConfigurationItem _printerConfigurationItem,
      PrinterModelConfigurationItem _printerModelConfigurationItem)
    {
      this._printerConfigurationItem = _printerConfigurationItem;
      this._printerModelConfigurationItem = _printerModelConfigurationItem;
    }

    protected int Enqueue(J printJob)
    {
      // Status jobs all get -1; every other job draws the next value atomically from the static
      // counter on PrintServerThread, so a counter at 41 gives this job 42.
      int jobId = (printJob.InternalStatus) ? -1 : Interlocked.Increment(ref PrintServerThread.PrintJobIDCounter);
      printJob.JobID = jobId;

      lock (_sync)
      {
        _printQueue.Enqueue(printJob);
        Monitor.PulseAll(_sync);
      }

      return jobId;
    }

    protected void EnqueueJobId(PrintResult result)
    {
      lock (_readSync)
      {
        _printQueueReaderResult.Enqueue(result);
        Monitor.PulseAll(_readSync);
      }
    }

    protected T _printer;
    protected abstract T CreatePrinter(ref PrintServerErrors errors);
    protected abstract PrintResult InitializePrinter(ref PrintServerErrors errors);

    public bool Initialize(ref PrintServerErrors errors)
    {
      if (_threadStatus == THREAD_DONE)
        return false;

      _printer = CreatePrinter(ref errors);

      // CreatePrinter can fail by returning default(T) or by returning a printer while adding to
      // errors; either way no thread is started.
      if (object.Equals(_printer, default(T)))
      {
        errors.Append("Failed to create printer of type " + _printerModelConfigurationItem.PrinterClassType);
        return false;
      }

      if (errors != null && errors.Count > 0)
        return false;

      // Each thread is started and waited on before moving on, so the writer has signalled before
      // the reader is even created.
      using (ManualResetEventSlim _waitHandle = new ManualResetEventSlim(false))
      {
        _printerThread = new Thread(() => { this._ThreadProc(_waitHandle); });
        _printerThread.Name = _printerConfigurationItem.Name + " Writer";
        _printerThread.IsBackground = true;
        _printerThread.Start();

        _waitHandle.Wait();

        Console.WriteLine(_printerConfigurationItem.Name + " Writer Initialized");
      }
      using (ManualResetEventSlim _waitHandle = new ManualResetEventSlim(false))
      {
        _printerThreadReader = new Thread(() => { this._ReadThreadProc(_waitHandle); });
        _printerThreadReader.Name = _printerConfigurationItem.Name + " Reader";
        _printerThreadReader.IsBackground = true;
        _printerThreadReader.Start();

        _waitHandle.Wait();

        Console.WriteLine(_printerConfigurationItem.Name + " Reader Initialized");
      }
      return true;
    }

    public int Print(J printJob)
    {
      return Enqueue(printJob);
    }

    private void _TryInitilizePrinter()
    {
      // The errors gathered here are dropped; only the returned PrintResult reaches the container,
      // through the status mapping.
      PrintServerErrors errors = new PrintServerErrors();
      PrintResult initResult = InitializePrinter(ref errors);
      _HandlePrinterStatusFromPrintResult(initResult);
    }

    private void _HandlePrinterStatusFromPrintResult(PrintResult result)
    {
      // Any value outside these four leaves PrinterStatus unchanged.
      switch (result)
      {
        case PrintResult.Success:
          PrinterStatus = PrinterStatus.Ready;
          break;
        case PrintResult.Bussy:
          PrinterStatus = PrinterStatus.Bussy;
          break;
        case PrintResult.Offline:
        case PrintResult.Failure:
          PrinterStatus = PrinterStatus.Offline;
          break;
      }
    }

    protected abstract PrintResult _HandlePrinterStatusWrite();
    protected abstract InternalPrinterStatus _HandlePrinterStatusRead();

    private void _ReadThreadProc(ManualResetEventSlim _waitHandle)
    {
      // Signals first so Initialize can go on, then loops until _ProcessPrintResult returns false,
      // which happens only once _threadStatus is THREAD_DONE.
      _waitHandle.Set();
      while (_ProcessPrintResult())
      {
        // process print command result queue
      }
    }

    private J _DequeuePrintJob()
    {
      lock (_sync)
      {
        if (_printQueue.Count > 0)
          return _printQueue.Dequeue();

        // Waits once with no timeout; a pulse that leaves the queue empty yields default(J), which
        // _ProcessPrintQueue treats as nothing to do.
        Monitor.Wait(_sync);

        if (_printQueue.Count > 0)
          return _printQueue.Dequeue();

        return default(J);
      }
    }

    private PrintResult? _DequeuePrintJobId()
    {
      lock (_readSync)
      {
        if (_printQueueReaderResult.Count > 0)
          return _printQueueReaderResult.Dequeue();

        // Waits at most 5000 ms, so the reader wakes at least every 5 seconds to check whether a
        // status request is due; null means a timeout.
        Monitor.Wait(_readSync, 5000);

        if (_printQueueReaderResult.Count > 0)
          return _printQueueReaderResult.Dequeue();

        return null;
      }
    }

    private bool _ProcessPrintQueue()
    {
      if (_threadStatus == THREAD_DONE)
        return false;

      J printJob = default(J);
      try
      {
        printJob = _DequeuePrintJob();
        // Checked again after the possibly long wait, so a stop requested meanwhile ends the loop
        // instead of handling the job.
        if (_threadStatus == THREAD_DONE)
          return false;

        if (printJob == null)
          return true;

        // An Offline printer gets an initialization attempt before each job; the job is handled
        // whatever that attempt yields.
        if (PrinterStatus.Offline == PrinterStatus)
        {
          _TryInitilizePrinter();
        }
 
        return _HandleResult(printJob);
      }
      catch (Exception e)
      {
        XEvents.Raise(OnUncaughtException, this, new UnhandledExceptionEventArgs(_printerConfigurationItem, e));
        // A job already dequeued still gets a Failure result carrying its JobID, and returning
        // true keeps the loop alive after the exception.
        if (printJob != null)
        {
          PrintServerErrors _error = new PrintServerErrors("Unexpected Error");
          PrintServerResultEventArgs result = new PrintServerResultEventArgs(printJob.JobID,
            PrintServerResult.Failure, _error, false);
          XEvents.Raise(OnPrintResult, this, result);
        }

        return true;
      }
    }

    private bool _ProcessPrintResult()
    {
      if (_threadStatus == THREAD_DONE)
        return false;

      try
      {
        // The gap since the last outcome is measured before the wait below, so the up to 5 seconds
        // spent waiting are not counted in this round.
        long timenow = DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond;
        long difference = timenow - lastWrittenTime;

        PrintResult? result = _DequeuePrintJobId();

        if (_threadStatus == THREAD_DONE)
          return false;

        if (result == null)
        {
          if (PrinterStatus.Bussy != PrinterStatus)
          {
            // Example: last outcome at 0 ms, this round starts at 12000 ms, the wait times out,
            // and a status job is enqueued. While no outcome arrives, each timed-out round past 10
            // seconds adds another one unless Bussy.
            if (difference > 10000)
            {
              Enqueue(
                CreateStatusPrintJob());
            }
          }
          return true;
        }

        lastWrittenTime = timenow;

        if (result != null)
        {
          switch ((PrintResult) result)
          {
            case PrintResult.Success:
              {
                // Only a successful status write leads to reading the internal status; Failure,
                // Bussy and Offline outcomes just restart the 10-second window.
                InternalPrinterStatus = _HandlePrinterStatusRead();
                lock (_statusSync)
                {
                  // Ready is set only if the printer is not Bussy, so a print the writer has
                  // started meanwhile keeps its Bussy status.
                  if (PrinterStatus.Bussy != PrinterStatus)
                    PrinterStatus = PrinterStatus.Ready;
                }
                return true;
              }
            case PrintResult.Failure:
            case PrintResult.Bussy:
            case PrintResult.Offline:
              {
                break;
              }
            default:
              {
                break;
              }
          }
        }
        return true;
      }
      catch (Exception e)
      {
        XEvents.Raise(OnUncaughtException, this, new UnhandledExceptionEventArgs(_printerConfigurationItem, e));
        return true;
      }
    }

    private bool _HandleResult(J printJob)
    {
      // A status job holds Bussy during the write, maps its outcome to the status, and queues that
      // outcome for the reader.
      if (printJob.InternalStatus)
      {
        PrinterStatus = PrinterStatus.Bussy;
        PrintResult result = _HandlePrinterStatusWrite();
        _HandlePrinterStatusFromPrintResult(result);
        EnqueueJobId(result);
        return true;
      }

      // An internal ping only updates the status and notifies OnPingResult; it raises no
      // OnPrintResult.
      if (printJob.Ping && printJob.InternalPing)
      {
        InternalPingResultEventArgs pingResult = _HandleInternalPing(printJob);
        _HandlePrinterContainerStatusFromResult(pingResult.InternalPingResult.Result);
        // Listeners get the same outcome that was used for the status.
        XEvents.Raise(OnPingResult, this, pingResult);
        return true;
      }

      // Set under _statusSync so the reader's check-then-set of Ready can't interleave with it.
      lock (_statusSync)
      {
        PrinterStatus = PrinterStatus.Bussy;
      }

      PrintServerResultEventArgs r = _HandlePrintJob(printJob);
      _HandlePrinterContainerStatusFromResult(r.Result);

      XEvents.Raise(OnPrintResult, this, r);

      return true;
    }

    private void _HandlePrinterContainerStatusFromResult(PrintServerResult result)
    {
      switch (result)
      {
        case PrintServerResult.Success:
          PrinterStatus = PrinterStatus.Ready;
          return;
        case PrintServerResult.Timeout:
          PrinterStatus = PrinterStatus.Bussy;
          return;
        case PrintServerResult.Failure:
          PrinterStatus = PrinterStatus.Offline;
          return;
      }
    }

    public PrinterStatus PrinterStatus
    {
      get { return _status; }
      protected set
      {
        if (_status == value)
          return;

        var oldStatus = _status;
        _status = value;

        XEvents.Raise(OnPrinterStatusChanged, this,
          new PrinterStatusChangedEventArgs(_printerConfigurationItem, oldStatus, _status));
      }
    }

    public InternalPrinterStatus InternalPrinterStatus
    {
      get { return _internalPrinterStatus; }
      protected set
      {
        // An equal value is ignored. For the filter below: current level Error with entries, then
        // OK while Ready, is stored and raised; current OK, or a non-OK level with no entries,
        // then OK while Ready, is dropped.
        if (_internalPrinterStatus == value)
          return;

        // An OK level is accepted while the printer is Offline or when it clears a condition the
        // printer reported that was not OK (an error, a wait, a pause). Otherwise OK updates are
        // ignored, so listeners mostly see changes to non-OK levels and the OK that clears one.
        if (value.Level == InternalPrinterStatus.StatusLevel.OK && _status != PrinterStatus.Offline
          && (_internalPrinterStatus.Level == InternalPrinterStatus.StatusLevel.OK || _internalPrinterStatus.Status.Count == 0))
        {
          return;
        }

        var oldStatus = _internalPrinterStatus;
        _internalPrinterStatus = value;

        XEvents.Raise(OnInternalPrinterStatusChanged, this,
          new InternalPrinterStatusChangedEventArgs(_printerConfigurationItem, oldStatus, _internalPrinterStatus));
      }
    }

    public abstract bool Connected();

    public virtual void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    ~PrinterContainer()
    {
      Dispose(false);
    }
  }
}
