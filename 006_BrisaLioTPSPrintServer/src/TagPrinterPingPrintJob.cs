/*
 * A tag ping job carrying the printer name, the internal-ping flag and the USB connection event
 * type.
 */
namespace BrisaLio.TPS.PrintServer
{
  using Common.Configuration;
  using BrisaLio.TPS.Cross;

  internal class TagPrinterPingPrintJob : TagPrintJob
  {
    public TagPrinterPingPrintJob(string printerName, bool internalPing, UsbDeviceConnectionEventType eventType)
      : base(printerName, internalPing, eventType)
    {
    }
  }
}
