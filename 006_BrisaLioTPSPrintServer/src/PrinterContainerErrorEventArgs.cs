/*
 * Carries a printer name and a PrintServerErrors value as event data; both are set only by the
 * constructor, since the private setters keep them read-only outside the class.
 */
namespace BrisaLio.TPS.PrintServer
{
    using System;

    using BrisaLio.TPS.Cross;

    internal class PrinterContainerErrorEventArgs : EventArgs
    {
        #region Constructors

        public PrinterContainerErrorEventArgs(string printer, PrintServerErrors e)
        {
            PrinterName = printer;
            PrintServerErrors = e;
        }

        #endregion Constructors

        #region Properties

        public string PrinterName { get; private set; }

        public PrintServerErrors PrintServerErrors { get; private set; }

        #endregion Properties
    }
}
