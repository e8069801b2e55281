using System.Net;
using System.Net.Sockets;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using LandeRix.DB;
using LandeRix.Models;

namespace LandeRix.HelperClasses
{
    /// <summary>
    /// Receives music-analysis frames over UDP and keeps only the latest 96-byte frame for readers.
    /// </summary>
    public class MusicDongleHelper : BackgroundService
    {
        /// <summary>
        /// Replaced as a whole array rather than written into, so readers never see a half-copied
        /// frame.
        /// </summary>
        public static byte[] LastFrame = new byte[96];
        private const int ListenPort = 4882;
        private UdpClient? _udpClient;

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            Console.WriteLine($"UDP Service: Starting background listener on port {ListenPort}...");

            // 1. Create raw UDP socket (more control than UdpClient)
            var localEP = new IPEndPoint(IPAddress.Any, ListenPort);
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            
            // 2. Configure socket
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            // A tiny receive buffer makes the kernel drop backlog, so readers get fresh frames
            // instead of queued stale ones.
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, 200);
            
            // 3. Bind to port
            socket.Bind(localEP);
            Console.WriteLine("UDP Service: Bound successfully (Synchronous Mode).");

            // 4. Start blocking receive loop on a background thread
            _ = Task.Run(() => ReceiveLoop(socket, stoppingToken), stoppingToken);
            
            // Keep this task alive while the background thread runs
            await Task.Delay(Timeout.Infinite, stoppingToken);
        }

        /// <summary>
        /// Runs on a thread-pool thread because ReceiveFrom blocks; cancellation is only checked
        /// between datagrams.
        /// </summary>
        private void ReceiveLoop(Socket socket, CancellationToken token)
        {
            byte[] buffer = new byte[2048];
            EndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);
            
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // Blocking wait - NO context switching, immediate data delivery
                    int bytesRead = socket.ReceiveFrom(buffer, ref remoteEP);
                    
                    // Datagrams of any other length are silently discarded.
                    if (bytesRead == 96)
                    {
                        // Copy to new array for thread safety
                        byte[] frameCopy = new byte[96];
                        Buffer.BlockCopy(buffer, 0, frameCopy, 0, 96);
                        LastFrame = frameCopy;
                    }
                }
                catch (SocketException)
                {
                    // Ignore and keep receiving
                }
                catch (ObjectDisposedException)
                {
                    // Socket was closed
                    break;
                }
            }
        }
        
        /// <summary>
        /// Touches only _udpClient; the socket used by the receive loop is not closed here.
        /// </summary>
        public void StopListener()
        {
            Console.WriteLine("UDP Service: Stopping...");
            _udpClient?.Close();
            _udpClient = null;
        }
    }
}
