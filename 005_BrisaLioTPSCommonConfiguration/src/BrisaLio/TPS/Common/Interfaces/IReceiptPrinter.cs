using System;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Interfaces
{
    public interface IReceiptPrinter : IPrinter<ReceiptPrintJob>, IDisposable
    {
        /// <summary>
        /// Indicates the number of receipt copies to produce with a PrintReceipt command using an attached receipt.
        /// </summary>
        int ReceiptCopies { get; }



        /// <summary>
        /// Receives both the printer and the model configuration.
        /// </summary>
        void Prepare(ReceiptPrinterConfigurationItem printerConfigurationItem, ReceiptPrinterModelConfigurationItem printerModelConfigurationItem);
    }
}
