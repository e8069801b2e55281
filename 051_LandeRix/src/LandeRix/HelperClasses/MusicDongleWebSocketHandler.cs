/*
 * Keeps a shared list of connected WebSocket clients and pushes 96-byte binary frames to all of
 * them. HandleWebSocket adds a socket and keeps it by reading and discarding messages until a
 * close or an error, then removes and disposes it. BroadcastFrame starts BroadcastFrameAsync
 * without awaiting it. That method lets one broadcast run at a time and drops any frame that
 * arrives while one is in progress. The list is guarded by _clientLock, and each broadcast sends
 * to a snapshot of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace LandeRix.HelperClasses
{
    public class MusicDongleWebSocketHandler
    {
        private static readonly List<WebSocket> _clients = new List<WebSocket>();
        private static readonly object _clientLock = new object();
        /// <summary>
        /// One permit, held for a whole broadcast across every client, so it decides whether a new
        /// frame is sent or dropped.
        /// </summary>
        private static readonly SemaphoreSlim _sendSemaphore = new SemaphoreSlim(1, 1);
        private static int _broadcastCount = 0;
        private static int _droppedCount = 0;
        private static System.Diagnostics.Stopwatch _broadcastWatch = new();

        public static async Task HandleWebSocket(WebSocket webSocket)
        {
            lock (_clientLock)
            {
                _clients.Add(webSocket);
                Console.WriteLine($"WebSocket client connected. Total clients: {_clients.Count}");
            }

            try
            {
                var buffer = new byte[1024];
                while (webSocket.State == WebSocketState.Open)
                {
                    // Received data is ignored; with no cancellation token, only a close message,
                    // a non-open state or an exception ends the loop.
                    var result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, "Closing", CancellationToken.None);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("WebSocket error: " + ex.Message);
            }
            finally
            {
                lock (_clientLock)
                {
                    // A broadcast may already have removed this socket as dead; List.Remove then
                    // just returns false.
                    _clients.Remove(webSocket);
                    Console.WriteLine($"WebSocket client disconnected. Total clients: {_clients.Count}");
                }
                webSocket.Dispose();
            }
        }

        // Non-blocking fire-and-forget broadcast
        public static void BroadcastFrame(byte[] frameData)
        {
            if (frameData == null || frameData.Length != 96) return;
            
            // Skip semaphore entirely - fire immediately in background
            _ = BroadcastFrameAsync(frameData);
        }
        
        private static async Task BroadcastFrameAsync(byte[] frameData)
        {
            if (!_broadcastWatch.IsRunning)
            {
                _broadcastWatch.Start();
            }
            
            // Drop frame if still sending previous one
            if (!await _sendSemaphore.WaitAsync(0))
            {
                // With a zero timeout, WaitAsync returns false at once while a broadcast holds the
                // permit, so the frame is counted and discarded instead of queued.
                _droppedCount++;
                // Logs on the 60th, 120th, 180th dropped frame and so on.
                if (_droppedCount % 60 == 0)
                {
                    Console.WriteLine($"⚠️  WebSocket: Dropped {_droppedCount} frames (broadcast too slow)");
                }
                return;
            }
            
            try
            {
                _broadcastCount++;
                var sw = System.Diagnostics.Stopwatch.StartNew();
                
                List<WebSocket> clientsCopy;
                lock (_clientLock)
                {
                    // Copying under the lock lets sends run without holding it, so connects and
                    // disconnects are not held up by slow clients.
                    clientsCopy = new List<WebSocket>(_clients);
                }

                // Create segment once, reused for all clients
                var segment = new ArraySegment<byte>(frameData);
                // Locked on itself because the per-client lambdas continue concurrently once their
                // sends finish or fail.
                var deadClients = new List<WebSocket>();

                // Send to all clients in parallel
                var sendTasks = clientsCopy.Select(async client =>
                {
                    if (client.State == WebSocketState.Open)
                    {
                        try
                        {
                            await client.SendAsync(segment, WebSocketMessageType.Binary, true, CancellationToken.None);
                        }
                        catch
                        {
                            lock (deadClients)
                            {
                                deadClients.Add(client);
                            }
                        }
                    }
                    else
                    {
                        lock (deadClients)
                        {
                            deadClients.Add(client);
                        }
                    }
                });

                // The permit stays taken until the slowest client finishes, so one slow connection
                // makes frames drop for all clients.
                await Task.WhenAll(sendTasks);
                sw.Stop();
                
                // Remove closed clients
                if (deadClients.Count > 0)
                {
                    lock (_clientLock)
                    {
                        foreach (var dead in deadClients)
                        {
                            _clients.Remove(dead);
                        }
                    }
                }
                
                // Log performance stats every 60 broadcasts
                if (_broadcastCount % 60 == 0)
                {
                    // _broadcastWatch starts on the first broadcast and never resets, and
                    // _broadcastCount counts only sent frames, so this is a lifetime average: 600
                    // frames sent over 20 s gives 30.0 FPS.
                    double broadcastFps = _broadcastCount / _broadcastWatch.Elapsed.TotalSeconds;
                    Console.WriteLine($"✅ WebSocket Broadcast: {broadcastFps:F1} FPS | Last send: {sw.ElapsedMilliseconds}ms | Dropped: {_droppedCount} | Clients: {clientsCopy.Count}");
                }
            }
            finally
            {
                // Released in finally so an exception cannot leave the permit taken, which would
                // make every later frame drop.
                _sendSemaphore.Release();
            }
        }
    }
}
