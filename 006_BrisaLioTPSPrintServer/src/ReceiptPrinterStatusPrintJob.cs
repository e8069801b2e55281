/*
 * A receipt status job built through the base constructor with true, adding nothing else.
 */
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.PrintServer
{
    class ReceiptPrinterStatusPrintJob : ReceiptPrintJob
    {
        public ReceiptPrinterStatusPrintJob()
            : base(true)
        {
        }
    }
}
