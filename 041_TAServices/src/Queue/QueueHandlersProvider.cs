/*
 * Looks up a queue handler by type and name among all registered IQueueHandler<T> services. The
 * first one whose Name equals the given name exactly, case included, is returned, and if none
 * matches an ArgumentException is thrown.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using TA.Services.Interfaces.Queue;

namespace TA.Services.Queue
{
    public class QueueHandlersProvider : IQueueHandlersProvider
    {
        private readonly IServiceProvider _serviceProvider;

        public QueueHandlersProvider(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Получение обработчика очереди.
        /// </summary>
        /// <typeparam name="T">Тип задачи - для интерфейса.</typeparam>
        /// <param name="name">Имя очереди - для реализации.</param>
        public IQueueHandler<T> GetQueueHandler<T>(string name)
        {
            // Handlers are resolved from the provider on every call, and when two share a name the
            // earlier registration wins.
            var handler = _serviceProvider
                .GetServices<IQueueHandler<T>>()
                .FirstOrDefault(q => q.Name.Equals(name));

            if (handler == null)
            {
                throw new ArgumentException($"Не найден обработчик очередей с именем: [{name}]!");
            }

            return handler;
        }
    }
}
