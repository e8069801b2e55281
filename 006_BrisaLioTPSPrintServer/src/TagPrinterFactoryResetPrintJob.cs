/*
 * A tag job with only a printer name; null goes to the other base argument.
 */
namespace BrisaLio.TPS.PrintServer
{
  using Cross;

  internal class TagPrinterFactoryResetPrintJob : TagPrintJob
  {
    public TagPrinterFactoryResetPrintJob(string printerName)
      : base(printerName, null)
    {
    }
  }
}
