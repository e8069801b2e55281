/*
 * Runs a delegate and turns any exception it throws into a logged warning plus the default value
 * of the result type, so callers always get a value back instead of an exception.
 */
using Helpers.Interfaces.Exceptions;
using Microsoft.Extensions.Logging;
using System;

namespace Helpers.Exceptions
{
    /// <summary>
    /// <see cref="ICallWrapper"/>
    /// </summary>
    public class CallWrapper : ICallWrapper
    {
        private readonly ILogger<CallWrapper> _logger;

        public CallWrapper(ILogger<CallWrapper> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// <see cref="ICallWrapper.WrapCall{T}"/>
        /// </summary>
        public T WrapCall<T>(Func<T> getVal)
        {
            try
            {
                _logger.LogTrace("Попытка выполнить метод: " + getVal.Method.Name);
                return getVal();
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Ошибка при попытке выполнить: " + getVal.Method.Name);
                // A reference type yields null and a value type its zero value, so the caller
                // cannot tell a failure from a genuine default result.
                return default(T);
            }
        }
    }
}
