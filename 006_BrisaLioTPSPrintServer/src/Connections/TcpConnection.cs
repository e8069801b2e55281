using System;
using System.IO;
using System.Net.Sockets;
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.PrintServer.Connections
{
    /// <summary>A network printer's raw port (9100 style): bytes written go to the printer, replies are read back.</summary>
    public class TcpConnection : Connection
    {
        private const int ConnectTimeoutMilliseconds = 5000;
        private TcpConnectionParameters _parameters;
        private TcpClient _client;
        private NetworkStream _stream;
        private readonly object _ioLock = new object();

        public override void ProcessParameters(ConnectionParameters parameters)
        {
            _parameters = (TcpConnectionParameters)parameters;
        }

        public override bool Initialize(ref PrintServerErrors errors)
        {
            try
            {
                _client = new TcpClient();
                if (!_client.ConnectAsync(_parameters.IPAddress, _parameters.Port).Wait(ConnectTimeoutMilliseconds))
                {
                    PrintServerErrors.Append(ref errors, $"Timed out connecting to {_parameters.IPAddress}:{_parameters.Port}");
                    DisposeConnection();
                    return false;
                }
                _stream = _client.GetStream();
                return true;
            }
            catch (Exception e)
            {
                PrintServerErrors.Append(ref errors, $"Cannot connect to {_parameters.IPAddress}:{_parameters.Port} ({e.GetBaseException().Message})");
                DisposeConnection();
                return false;
            }
        }

        public override Result Write(byte[] bytes, out string error)
        {
            lock (_ioLock)
            {
                error = null;
                if (_stream == null)
                {
                    error = "Not connected";
                    return Result.NotConnected;
                }
                try
                {
                    _stream.Write(bytes, 0, bytes.Length);
                    _stream.Flush();
                    return Result.Success;
                }
                catch (IOException e) when (e.InnerException is SocketException se && se.SocketErrorCode == SocketError.TimedOut)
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
                if (_stream == null)
                {
                    error = "Not connected";
                    return Result.NotConnected;
                }
                try
                {
                    _stream.ReadTimeout = timeoutMilliseconds;
                    // The first read waits up to the timeout; what follows right after it belongs to the same reply.
                    do
                    {
                        int count = _stream.Read(readBuffer, readBufferIndex, readBuffer.Length - readBufferIndex);
                        if (count == 0)
                        {
                            error = "Printer closed the connection";
                            return totalByteCount > 0 ? Result.Success : Result.Failure;
                        }
                        readBufferIndex += count;
                        totalByteCount += count;
                        System.Threading.Thread.Sleep(20);
                    } while (_stream.DataAvailable && readBufferIndex < readBuffer.Length);
                    return Result.Success;
                }
                catch (IOException e) when (e.InnerException is SocketException se && se.SocketErrorCode == SocketError.TimedOut)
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
            _stream?.Dispose();
            _client?.Dispose();
            _stream = null;
            _client = null;
        }
    }
}
