/*
 * Tag printer contract; it adds the print-head resolution as a decimal dpi.
 */
using System;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Interfaces
{
    public interface ITagPrinter : IPrinter<TagPrintJob>, IDisposable
    {
        decimal PrinterDpi { get; }


    }
}
