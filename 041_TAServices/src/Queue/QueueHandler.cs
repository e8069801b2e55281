using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.Queue;

namespace TA.Services.Queue
{
    /// <summary>
    /// Queue that hands each added item to the HandleElement subscribers on a background worker,
    /// with at most TasksCountLimit handlers running at once.
    /// </summary>
    public class QueueHandler<T> : IQueueHandler<T>, IDisposable
    {
        private readonly ILogger<QueueHandler<T>> _logger;
        private readonly IQueueHandlerConfig _config;
        private readonly ConcurrentQueue<T> _queue = new ConcurrentQueue<T>();
        private readonly List<Task> _taskList = new List<Task>();
        private readonly object _locker = new object();
        private Task _handler;
        private CancellationTokenSource _ctSource = new CancellationTokenSource();

        public event IQueueHandler<T>.ElementHandler HandleElement;
        public string Name { get; }

        public QueueHandler(ILogger<QueueHandler<T>> logger, IQueueHandlerConfig config, string name)
        {
            Name = name;
            _logger = logger;
            _config = config;
        }

        public void AddToQueue(T item)
        {
            _queue.Enqueue(item);
            _logger.LogTrace($"В очередь на обработку [{Name}] добавлен элемент [{item}].");
            lock (_locker)
            {
                // The lock keeps two concurrent callers from both starting a worker; a new one
                // starts only when none exists or the previous one has finished.
                if (_handler == null || _handler.IsCompleted)
                {
                    // The worker keeps this token: CancelHandling swaps the source, and Dispose disposes it.
                    var token = _ctSource.Token;
                    _handler = Task.Run(() => Handle(token), token);
                }
            }
        }

        public void CancelHandling()
        {
            _logger.LogInformation("Вызвана остановка обработки очереди: [" + Name + "]");
            // Items still queued are kept; replacing the source lets the next AddToQueue start a
            // worker with an uncancelled token.
            _ctSource.Cancel();
            _ctSource.Dispose();
            _ctSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Runs until the queue is empty, no HandleElement subscriber is attached, or the token
        /// that CancelHandling cancels is cancelled; items left queued wait for the next AddToQueue.
        /// </summary>
        private void Handle(CancellationToken token)
        {
            _logger.LogInformation("Начата обработка очереди: [" + Name + "]");
            while (!token.IsCancellationRequested)
            {
                if (_queue.IsEmpty || HandleElement == null)
                {
                    // An item added after the check above finds this worker not yet completed and
                    // starts none, so the check is made again under the lock; a worker that ends
                    // clears itself there, and the next AddToQueue starts a new one.
                    lock (_locker)
                    {
                        if (!_queue.IsEmpty && HandleElement != null)
                            continue;
                        _handler = null;
                    }
                    break;
                }
                _taskList.RemoveAll(x => x.IsCompleted);
                // Free handler slots, e.g. a limit of 4 with 3 unfinished tasks leaves 1.
                var freeSlots = _config.TasksCountLimit - _taskList.Count;
                while (freeSlots > 0 && _queue.Count > 0 && HandleElement != null)
                {
                    if (HandleElement != null && _queue.TryDequeue(out var handledObj))
                    {
                        // If the token is already cancelled when this is scheduled, the handler is
                        // not invoked.
                        var task = Task.Run(async () => await HandleElement(handledObj), token);
                        _taskList.Add(task);
                        --freeSlots;
                    }
                }
                if (_taskList.Count >= _config.TasksCountLimit)
                {
                    // Throws OperationCanceledException when the token is cancelled while waiting,
                    // which ends the worker.
                    Task.WaitAny(_taskList.ToArray(), token); // ждём любой поток, задача которого завершится на данной итерации.
                }
            }
        }
        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _ctSource.Dispose();
                }

                _disposedValue = true;
            }
        }
        private bool _disposedValue;

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
