using System;
using System.IO.Ports;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.PrintServer.Connections
{
    /// <summary>A printer on a serial port.</summary>
    public class SerialConnection : Connection
    {
        private SerialConnectionParameters _parameters;
        private SerialPort _port;
        private readonly object _ioLock = new object();

        public override void ProcessParameters(ConnectionParameters parameters)
        {
            _parameters = (SerialConnectionParameters)parameters;
        }

        public override bool Initialize(ref PrintServerErrors errors)
        {
            try
            {
                _port = new SerialPort(_parameters.PortName, _parameters.BaudRate, _parameters.Parity, _parameters.DataBits, _parameters.StopBitsEnum)
                {
                    Handshake = _parameters.Handshake,
                    Encoding = _parameters.Encoding ?? System.Text.Encoding.ASCII
                };
                _port.Open();
                return true;
            }
            catch (Exception e)
            {
                PrintServerErrors.Append(ref errors, $"Cannot open serial port {_parameters.PortName} ({e.Message})");
                DisposeConnection();
                return false;
            }
        }

        public override Result Write(byte[] bytes, out string error)
        {
            lock (_ioLock)
            {
                error = null;
                if (_port == null || !_port.IsOpen)
                {
                    error = "Not connected";
                    return Result.NotConnected;
                }
                try
                {
                    _port.Write(bytes, 0, bytes.Length);
                    return Result.Success;
                }
                catch (TimeoutException)
                {
                    error = "Printer not ready";
                    return Result.TimeOut;
                }
                catch (Exception e)
                {
                    error = "Failed to write to printer: " + e.Message;
                    return Result.Failure;
                }
            }
        }

        public override Result Read(byte[] readBuffer, int readBufferIndex, int timeoutMilliseconds, out int totalByteCount, out string error)
        {
            lock (_ioLock)
            {
                totalByteCount = 0;
                error = null;
                if (_port == null || !_port.IsOpen)
                {
                    error = "Not connected";
                    return Result.NotConnected;
                }
                try
                {
                    _port.ReadTimeout = timeoutMilliseconds;
                    do
                    {
                        int count = _port.Read(readBuffer, readBufferIndex, readBuffer.Length - readBufferIndex);
                        readBufferIndex += count;
                        totalByteCount += count;
                        System.Threading.Thread.Sleep(20);
                    } while (_port.BytesToRead > 0 && readBufferIndex < readBuffer.Length);
                    return Result.Success;
                }
                catch (TimeoutException)
                {
                    error = "Printer not ready";
                    return Result.TimeOut;
                }
                catch (Exception e)
                {
                    error = "Failed to read from printer: " + e.Message;
                    return Result.Failure;
                }
            }
        }

        protected override void DisposeConnection()
        {
            _port?.Dispose();
            _port = null;
        }
    }
}
