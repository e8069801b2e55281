using System.Threading;
using System.Threading.Tasks;

namespace TA.Services.Interfaces.TxCollect
{
    /// <summary>
    /// Sends the service data to the collection server; returns the diagnostic number.
    /// </summary>
    public interface IServiceDataCollector
    {
        Task<string> Collect(bool collectOldLogs, CancellationToken cancellationToken);
    }
}
