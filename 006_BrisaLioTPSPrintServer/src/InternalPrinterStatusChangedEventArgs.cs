/*
 * Event payload raised by PrinterContainer when its InternalPrinterStatus setter accepts a new
 * value, carrying the printer's configuration with the previous and the new internal status.
 */
using System;
using BrisaLio.TPS.Common.Configuration;

namespace BrisaLio.TPS.PrintServer
{
  public class InternalPrinterStatusChangedEventArgs : EventArgs
  {
    public InternalPrinterStatusChangedEventArgs(PrinterConfigurationItem printer,
      InternalPrinterStatus _oldStatus, InternalPrinterStatus _newStatus)
    {
      _printerConfigurationItem = printer;
      this._oldStatus = _oldStatus;
      this._newStatus = _newStatus;
    }

    protected PrinterConfigurationItem _printerConfigurationItem;
    protected InternalPrinterStatus _oldStatus;
    protected InternalPrinterStatus _newStatus;

    public PrinterConfigurationItem PrinterConfigurationItem
    {
      get { return _printerConfigurationItem; }
    }

    /// <summary>
    /// InternalStatus is the new value; OldInternalStatus is the one it replaced.
    /// </summary>
    public InternalPrinterStatus InternalStatus
    {
      get { return _newStatus; }
    }

    public InternalPrinterStatus OldInternalStatus
    {
      get { return _oldStatus; }
    }
  }
}
