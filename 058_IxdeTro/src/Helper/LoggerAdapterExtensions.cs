using System;
using IxdeTro.Interface.Base;

namespace IxdeTro.Helper
{
    internal static class LoggerAdapterExtensions
    {
        /// <summary>Logs the exception and returns it, for <c>throw logger.LogException(...)</c>.</summary>
        public static Exception LogException(this ICryptoLoggerAdapter logger, Exception exception) =>
            exception.LogException(logger);
    }
}
