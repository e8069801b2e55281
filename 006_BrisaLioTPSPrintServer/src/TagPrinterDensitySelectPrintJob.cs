/*
 * A tag job that carries a requested density for a named printer. It is built with the same fixed
 * base arguments as the speed job.
 */
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.PrintServer
{
    class TagPrinterDensitySelectPrintJob : TagPrintJob
    {
        private int _density;
        public TagPrinterDensitySelectPrintJob(string printerName, int density)
            : base(printerName, false, UsbDeviceConnectionEventType.None)
        {
            this._density = density;
        }
        public int Density
        {
            get
            {
                return this._density;
            }
        }
    }
}
