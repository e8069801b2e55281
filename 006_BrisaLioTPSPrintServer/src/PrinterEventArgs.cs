/*
 * Event data that carries one printer of any type, fixed at construction.
 */
using System;

namespace BrisaLio.TPS.PrintServer
{
    class PrinterEventArgs<T> : EventArgs
    {
        public T Printer { get; private set; }
        public PrinterEventArgs(T Printer)
        {
            this.Printer = Printer;
        }
    }
}
