/*
 * Mutable record of one internal ping: the printer type, job ID, USB connection event and the
 * configuration it concerns, plus an outcome that starts as Success with no errors. WithError and
 * WithTimeout change that outcome in place and return the same instance, so either can be chained
 * straight onto construction.
 */
using System;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.PrintServer
{
  [Serializable]
  internal class InternalPingResults
  {
    public InternalPingResults(PrinterType printerType, int printJobID, UsbDeviceConnectionEventType eventType,
      PrinterConfigurationItem printerConfigurationItem, PrinterModelConfigurationItem printerModelConfigurationItem)
    {
      PrinterType = printerType;
      PrintJobID = printJobID;
      EventType = eventType;
      Result = PrintServerResult.Success;
      PrintServerErrors = null;
      PrinterConfigurationItem = printerConfigurationItem;
      PrinterModelConfigurationItem = printerModelConfigurationItem;
    }

    public PrintServerResult Result { get; private set; }
    public PrinterType PrinterType { get; private set; }
    public int PrintJobID { get; private set; }
    public UsbDeviceConnectionEventType EventType { get; private set; }
    public PrintServerErrors PrintServerErrors { get; private set; }
    public PrinterModelConfigurationItem PrinterModelConfigurationItem { get; private set; }
    public PrinterConfigurationItem PrinterConfigurationItem { get; private set; }

    /// <summary>
    /// Overwrites any earlier outcome; calling WithTimeout afterwards replaces Failure and its
    /// error with Timeout and the new error.
    /// </summary>
    public InternalPingResults WithError(PrintServerErrors error)
    {
      Result = PrintServerResult.Failure;
      PrintServerErrors = error;
      return this;
    }

    public InternalPingResults WithTimeout(PrintServerErrors error)
    {
      Result = PrintServerResult.Timeout;
      PrintServerErrors = error;
      return this;
    }
  }
}
