/*
 * A tag status job built through the base constructor with true, adding nothing else.
 */
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.PrintServer
{
    class TagPrinterStatusPrintJob : TagPrintJob
    {
        public TagPrinterStatusPrintJob()
            : base(true)
        {
        }
    }
}
