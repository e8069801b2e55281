/*
 * Passes print server requests between threads under one lock and parks finished requests in a
 * cache keyed by RequestID until RetreiveResult claims them. Enqueue and CacheResult pulse the
 * same lock, so a waiting Dequeue also wakes when a result is cached.
 */
using System.Collections.Generic;
using System.Threading;

namespace BrisaLio.TPS.PrintServer
{
  internal class PrintServerQueue
  {
    private readonly Queue<PrintServerRequest> queue = new Queue<PrintServerRequest>();
    private readonly Dictionary<int, PrintServerRequest> resultsCache = new Dictionary<int, PrintServerRequest>();
    private object _lock = new object();

    public void EnqueueUnsafe(PrintServerRequest printServerRequest)
    {
      queue.Enqueue(printServerRequest);
    }

    public void Enqueue(PrintServerRequest printServerRequest)
    {
      lock (_lock)
      {
        queue.Enqueue(printServerRequest);
        Monitor.PulseAll(_lock);
      }
    }

    public PrintServerRequest Dequeue()
    {
      lock (_lock)
      {
        if (queue.Count > 0)
          return queue.Dequeue();

        // Waits once with no timeout; after a wake-up from CacheResult the queue may still be
        // empty, and null is returned.
        Monitor.Wait(_lock);

        if (queue.Count > 0)
          return queue.Dequeue();

        return null;
      }
    }

    internal void CacheResult(PrintServerRequest request)
    {
      if (!request.HasResults)
        return;
      
      lock (_lock)
      {
        // A second result with the same RequestID overwrites the first.
        resultsCache[request.RequestID] = request;
        Monitor.PulseAll(_lock);
      }
    }

    public PrintServerRequest RetreiveResult(int requestID)
    {
      lock (_lock)
      {
        PrintServerRequest request = null;
        if (resultsCache.TryGetValue(requestID, out request))
        {
          // Each result is claimed once; a repeat call returns null.
          resultsCache.Remove(requestID);
          return request;
        }

        return null;
      }
    }
  }
}
