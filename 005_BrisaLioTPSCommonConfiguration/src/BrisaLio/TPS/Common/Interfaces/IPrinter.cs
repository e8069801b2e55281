/*
 * Contract for one printer that takes print jobs of type T: initialize it, print with error text
 * returned, cancel, and expose a raw ping command.
 */
using System;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Interfaces
{
    public interface IPrinter<T> : IDisposable where T : PrintJob
    {
        string Name { get; }
        PrintResult Initialize(ref PrintServerErrors errors);

        PrinterConfigurationItem ConfigurationItem { get; }

        PrintResult Print(T printJob, out string error);
        void Cancel();

        byte[] PingCommand { get; }
    }
}
