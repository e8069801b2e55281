/*
 * Connects a receipt printer to the generic printer container. Ping requests are queued as ping
 * jobs. When a job is handled, it either pings the printer or prints, and the printer's
 * PrintResult becomes a result event args object. The printer is created by reflection from the
 * model configuration's class type and prepared with both configuration items. Every handler and
 * InitializePrinter then work on the shared _printer field, so that field must already hold the
 * instance. Status handling is fixed: a write always reports success and a read always reports
 * Normal.
 */
namespace BrisaLio.TPS.PrintServer
{
  using BrisaLio.Core.Configuration;
  using Common;
  using Common.Configuration;
  using Cross;
  using BrisaLio.TPS.PrintServer.ReceiptPrinters;

  internal class ReceiptPrinterContainer : PrinterContainer<ReceiptPrinter, ReceiptPrintJob>
  {
    public ReceiptPrinterContainer(ReceiptPrinterConfigurationItem receiptPrinterConfigurationItem, 
                                   ReceiptPrinterModelConfigurationItem receiptPrinterModelConfigurationItem)
      : base(receiptPrinterConfigurationItem, receiptPrinterModelConfigurationItem)
    {
    }

    /// <summary>
    /// Wraps the request in a ping job named after the configured printer and returns whatever
    /// Enqueue returns.
    /// </summary>
    public override int Ping(bool internalPing, UsbDeviceConnectionEventType eventType)
    {
      return Enqueue(new ReceiptPrinterPingPrintJob(_printerConfigurationItem.Name, internalPing, eventType));
    }

    /// <summary>
    /// No status is written to the device, so the result is always Success.
    /// </summary>
    protected override PrintResult _HandlePrinterStatusWrite()
    {
      return PrintResult.Success;
    }

    /// <summary>
    /// The device is not queried; the level is always Normal.
    /// </summary>
    protected override InternalPrinterStatus _HandlePrinterStatusRead()
    {
      InternalPrinterStatus internalStatus = new InternalPrinterStatus
      {
        Level = InternalPrinterStatus.StatusLevel.Normal
      };

      return internalStatus;
    }

    /// <summary>
    /// The status job carries no printer name or options.
    /// </summary>
    protected override ReceiptPrintJob CreateStatusPrintJob()
    {
      return new ReceiptPrinterStatusPrintJob();
    }

    /// <summary>
    /// Sends a normal job to the printer and maps the outcome. Failure and any unlisted value both
    /// give Failure, Timeout gives FailureTimeout, and Success carries no error. The trailing false
    /// marks this as a print rather than a ping result.
    /// </summary>
    private PrintServerResultEventArgs _HandleReceiptPrintJob(ReceiptPrintJob job)
    {
      string errorMessage;
      PrintResult result;

      result = _printer.Print(job, out errorMessage);
      switch (result)
      {
        case PrintResult.Success:
          {
            return new PrintServerResultEventArgs(job.JobID, false);
          }
        case PrintResult.Failure:
        default:
          {
            return new PrintServerResultEventArgs(job.JobID, PrintServerResult.Failure, new PrintServerErrors(errorMessage), false);
          }
        case PrintResult.Timeout:
          {
            return new PrintServerResultEventArgs(job.JobID, PrintServerResult.FailureTimeout, new PrintServerErrors(errorMessage), false);
          }
      }
    }

    /// <summary>
    /// Builds a result that holds the job ID, USB event type and both configuration items. The ping
    /// outcome then decides its form: success returns it as is, a timeout uses WithTimeout, and a
    /// failure or an unlisted value uses WithError.
    /// </summary>
    protected override InternalPingResultEventArgs _HandleInternalPing(ReceiptPrintJob job)
    {
      InternalPingResults pingResults = new InternalPingResults(PrinterType.Receipt,
                                                                job.JobID,
                                                                job.EventType,
                                                                _printerConfigurationItem,
                                                                _printerModelConfigurationItem);
      string errorMessage;
      PrintResult result;

      result = _printer.Ping(out errorMessage);
      switch (result)
      {
        case PrintResult.Success:
          {
            return new InternalPingResultEventArgs(pingResults);
          }
        case PrintResult.Failure:
        default:
          {
            return new InternalPingResultEventArgs(pingResults.WithError(new PrintServerErrors(errorMessage)));
          }
        case PrintResult.Timeout:
          {
            return new InternalPingResultEventArgs(pingResults.WithTimeout(new PrintServerErrors(errorMessage)));
          }
      }

    }

    /// <summary>
    /// Uses the same outcome mapping as a print, but passes true so the result is marked as a ping.
    /// The separate default case gives the same Failure result as the Failure case.
    /// </summary>
    protected override PrintServerResultEventArgs _HandlePrintJobPing(ReceiptPrintJob job)
    {
      string errorMessage;
      PrintResult result;

      result = _printer.Ping(out errorMessage);
      switch (result)
      {
        case PrintResult.Success:
          {
            return new PrintServerResultEventArgs(job.JobID, true);
          }
        case PrintResult.Failure:
          {
            return new PrintServerResultEventArgs(job.JobID, PrintServerResult.Failure, new PrintServerErrors(errorMessage), true);
          }
        case PrintResult.Timeout:
          {
            return new PrintServerResultEventArgs(job.JobID, PrintServerResult.FailureTimeout, new PrintServerErrors(errorMessage), true);
          }
        default:
          {
            return new PrintServerResultEventArgs(job.JobID, PrintServerResult.Failure, new PrintServerErrors(errorMessage), true);
          }
      }
    }

    protected override PrintServerResultEventArgs _HandlePrintJob(ReceiptPrintJob job)
    {
      // Dispatches on the runtime type: a ReceiptPrinterPingPrintJob or any subclass is pinged,
      // and every other ReceiptPrintJob is printed.
      return (job is ReceiptPrinterPingPrintJob) ? _HandlePrintJobPing(job) : _HandleReceiptPrintJob(job);
    }

    protected override ReceiptPrinter CreatePrinter(ref PrintServerErrors errors)
    {
      // The configured type needs a public parameterless constructor. The cast throws if the type
      // is not a ReceiptPrinter. The errors argument is not written here.
      ReceiptPrinter receiptPrinter = (ReceiptPrinter)System.Activator.CreateInstance(_printerModelConfigurationItem.PrinterClassType);
      receiptPrinter.Prepare((ReceiptPrinterConfigurationItem)_printerConfigurationItem, (ReceiptPrinterModelConfigurationItem)_printerModelConfigurationItem);

      return receiptPrinter;
    }

    protected override PrintResult InitializePrinter(ref PrintServerErrors errors)
    {
      // Errors are passed by reference so the printer can fill them in.
      return _printer.Initialize(ref errors);
    }

    public override bool Connected()
    {
      return _printer.Connected;
    }

    /// <summary>
    /// Dispose(false) is the finalizer path of the dispose pattern, so managed objects are not
    /// released from here.
    /// </summary>
    ~ReceiptPrinterContainer()
    {
      Dispose(false);
    }
  }
}
