/*
 * Event data pairing a printer's configuration item with an exception; both are fixed in the
 * constructor and exposed through properties whose setters are private to the class.
 */
namespace BrisaLio.TPS.PrintServer
{
    using System;

    using BrisaLio.TPS.Common.Configuration;

    internal class UnhandledExceptionEventArgs : EventArgs
    {
        #region Constructors

        public UnhandledExceptionEventArgs(PrinterConfigurationItem printer, Exception e)
        {
            PrinterConfigurationItem = printer;
            Exception = e;
        }

        #endregion Constructors

        #region Properties

        public PrinterConfigurationItem PrinterConfigurationItem { get; private set; }

        public Exception Exception { get; private set; }

        #endregion Properties
    }
}
