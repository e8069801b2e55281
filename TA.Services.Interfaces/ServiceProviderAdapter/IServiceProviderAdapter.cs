using System;

namespace TA.Services.Interfaces.ServiceProviderAdapter
{
    /// <summary>
    /// Runs an operation on a service resolved from a new DI scope, which is disposed after it.
    /// </summary>
    public interface IServiceProviderAdapter
    {
        void MakeScopeOperation<T>(Action<T> operation);
        R MakeScopeOperation<T, R>(Func<T, R> operation);
    }
}
