/*
 * A tag job that carries a requested speed for a named printer. It uses the base constructor with
 * false and UsbDeviceConnectionEventType.None.
 */
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.PrintServer
{
    class TagPrinterSpeedSelectPrintJob : TagPrintJob
    {
        private int _speed;
        public TagPrinterSpeedSelectPrintJob(string printerName, int speed)
            : base(printerName, false, UsbDeviceConnectionEventType.None)
        {
            this._speed = speed;
        }
        public int Speed
        {
            get
            {
                return this._speed;
            }
        }
    }
}
