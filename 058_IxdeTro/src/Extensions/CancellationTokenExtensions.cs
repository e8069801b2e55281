/*
 * Lets operations poll a CancellationToken: when cancellation has been requested, Check throws a
 * CancellationException after passing it to the logger.
 */
using System.Threading;
using IxdeTro.Helper;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Exceptions;

namespace IxdeTro.Extensions
{
    internal static class CancellationTokenExtensions
    {
        public static void Check(this CancellationToken cancellationToken, ICryptoLoggerAdapter logger)
        {
            if (cancellationToken.IsCancellationRequested)
                throw new CancellationException().LogException(logger);
        }
    }
}
