/*
 * Event data that carries a single receipt printer, set by the constructor and read-only from
 * outside the class.
 */
using System;

namespace BrisaLio.TPS.PrintServer
{
    class ReceiptPrinterEventArgs : EventArgs
    {
        public ReceiptPrinters.ReceiptPrinter ReceiptPrinter { get; private set; }
        public ReceiptPrinterEventArgs(ReceiptPrinters.ReceiptPrinter ReceiptPrinter)
        {
            this.ReceiptPrinter = ReceiptPrinter;
        }
    }
}
