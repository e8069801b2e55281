using System;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.PrintServer.Connections
{
    /// <summary>
    /// A printer's byte channel (TCP, serial or USB). Create picks the class named after the
    /// connection parameters' type ("Tcp" gives TcpConnection) and hands it its parameters.
    /// </summary>
    public abstract class Connection : IDisposable
    {
        public enum Result
        {
            Success,
            Failure,
            TimeOut,
            NotConnected
        }

        private bool _disposed;

        public abstract void ProcessParameters(ConnectionParameters parameters);
        public abstract bool Initialize(ref PrintServerErrors errors);
        public abstract Result Write(byte[] bytes, out string error);
        public abstract Result Read(byte[] readBuffer, int readBufferIndex, int timeoutMilliseconds, out int totalByteCount, out string error);
        protected abstract void DisposeConnection();

        public static bool Create(PrinterModelConfigurationItem printerModelConfigurationItem, PrinterConfigurationItem printerConfigurationItem,
            ConnectionParameters connectionParameters, out Connection connection, ref PrintServerErrors errors)
        {
            connection = null;
            if (connectionParameters == null)
            {
                PrintServerErrors.Append(ref errors, $"Printer '{printerConfigurationItem.Name}' has no connection parameters");
                return false;
            }
            string className = typeof(Connection).Namespace + "." + connectionParameters.ConnectionType + "Connection";
            Type connectionType = typeof(Connection).Assembly.GetType(className);
            if (connectionType == null)
            {
                PrintServerErrors.Append(ref errors, $"Printer '{printerConfigurationItem.Name}': no connection class {className}");
                return false;
            }
            connection = (Connection)Activator.CreateInstance(connectionType);
            if (connection is UsbConnection usbConnection)
            {
                usbConnection.Vid = printerModelConfigurationItem.UsbVid;
                usbConnection.Pid = printerModelConfigurationItem.UsbPid;
                usbConnection.EndPointIn = printerModelConfigurationItem.UsbEndPointIn;
                usbConnection.EndPointOut = printerModelConfigurationItem.UsbEndPointOut;
                usbConnection.WriteTimeoutMilliseconds = printerModelConfigurationItem.UsbWriteTimeoutMilliseconds;
            }
            connection.ProcessParameters(connectionParameters);
            return true;
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            DisposeConnection();
            GC.SuppressFinalize(this);
        }
    }
}
