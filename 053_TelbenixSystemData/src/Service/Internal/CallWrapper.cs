/*
 * Runs a delegate and turns any exception into default(T). It logs the delegate's method name at
 * trace level before the call and logs a warning with the exception when the call fails.
 */
using System;
using Microsoft.Extensions.Logging;
using Telbenix.SystemData.InternalAbstractions;

namespace Telbenix.SystemData.Service.Internal
{
    public class CallWrapper : ICallWrapper
    {
        private readonly ILogger<CallWrapper> _logger;

        public CallWrapper(ILogger<CallWrapper> logger)
        {
            _logger = logger;
        }

        public T WrapCall<T>(Func<T> getVal)
        {
            try
            {
                _logger.LogTrace("Попытка выполнить метод: " + getVal.Method.Name);
                return getVal.Invoke();
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Ошибка при попытке выполнить: " + getVal.Method.Name);
                // Reference and nullable results come back as null and numbers as 0, so callers
                // can't tell a failed call from a real default value.
                return default(T);
            }
        }
    }
}
