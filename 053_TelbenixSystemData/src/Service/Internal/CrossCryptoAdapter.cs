using Microsoft.Extensions.DependencyInjection;
using IxdeTro.Interface.Base;
using Telbenix.SystemData.Abstractions.CryptoAdapter;

namespace Telbenix.SystemData.Service.Internal
{
    /// <summary>
    /// Gives the crypto library to one operation at a time; the library is resolved on first use,
    /// so a missing library fails the operation, not the collector.
    /// </summary>
    public class CrossCryptoAdapter : ICrossCryptoAdapter
    {
        private readonly object _lock = new();
        private readonly Lazy<IIxdeTro> _ixdeTro;

        public CrossCryptoAdapter(IServiceProvider serviceProvider)
        {
            _ixdeTro = new Lazy<IIxdeTro>(serviceProvider.GetRequiredService<IIxdeTro>);
        }

        public T OperateWithIxdeTro<T>(Func<IIxdeTro, T> operation)
        {
            lock (_lock)
                return operation(_ixdeTro.Value);
        }
    }
}
