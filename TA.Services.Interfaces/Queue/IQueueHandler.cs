using System.Threading.Tasks;

namespace TA.Services.Interfaces.Queue
{
    /// <summary>
    /// A named queue whose items are handed to the HandleElement subscribers.
    /// </summary>
    public interface IQueueHandler<T>
    {
        delegate Task ElementHandler(T item);

        event ElementHandler HandleElement;

        string Name { get; }

        void AddToQueue(T item);

        void CancelHandling();
    }

    public interface IQueueHandlersProvider
    {
        IQueueHandler<T> GetQueueHandler<T>(string name);
    }

    public interface IQueueHandlerConfig
    {
        /// <summary>
        /// How many items of one queue are handled at once.
        /// </summary>
        int TasksCountLimit { get; }
    }
}
