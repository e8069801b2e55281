/*
 * Event payload raised by PrinterContainer's PrinterStatus setter whenever the status actually
 * changes, carrying the printer's configuration along with the previous and the new status.
 */
using System;
using BrisaLio.TPS.Common.Configuration;

namespace BrisaLio.TPS.PrintServer
{
  public class PrinterStatusChangedEventArgs : EventArgs
  {
    public PrinterStatusChangedEventArgs(PrinterConfigurationItem printer,
      PrinterStatus _oldStatus, PrinterStatus _newStatus)
    {
      _printerConfigurationItem = printer;
      this._oldStatus = _oldStatus;
      this._newStatus = _newStatus;
    }

    protected PrinterConfigurationItem _printerConfigurationItem;
    protected PrinterStatus _oldStatus;
    protected PrinterStatus _newStatus;

    public PrinterConfigurationItem PrinterConfigurationItem
    {
      get { return _printerConfigurationItem; }
    }

    /// <summary>
    /// Status is the new value and OldStatus the one it replaced.
    /// </summary>
    public PrinterStatus Status
    {
      get { return _newStatus; }
    }

    public PrinterStatus OldStatus
    {
      get { return _oldStatus; }
    }
  }
}
