/*
 * Marks a receipt job as a ping so the receipt container pings the printer instead of printing.
 */
namespace BrisaLio.TPS.PrintServer
{
  using Common.Configuration;
  using Cross;

  internal class ReceiptPrinterPingPrintJob : ReceiptPrintJob
  {
    public ReceiptPrinterPingPrintJob(string printerName, bool internalPing, UsbDeviceConnectionEventType eventType)
      : base(printerName, internalPing, eventType)
    {
    }
  }
}
