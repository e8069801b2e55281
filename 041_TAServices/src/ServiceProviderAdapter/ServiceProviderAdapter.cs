using System;
using Microsoft.Extensions.DependencyInjection;
using TA.Services.Interfaces.ServiceProviderAdapter;

namespace TA.Services.ServiceProviderAdapter;

public class ServiceProviderAdapter : IServiceProviderAdapter
{
    private readonly IServiceScopeFactory _scopeFactory;

    public ServiceProviderAdapter(IServiceScopeFactory scopeFactory)
    {
        _scopeFactory = scopeFactory;
    }

    public void MakeScopeOperation<T>(Action<T> operation)
    {
        using var scope = _scopeFactory.CreateScope();
        operation(scope.ServiceProvider.GetRequiredService<T>());
    }

    public R MakeScopeOperation<T, R>(Func<T, R> operation)
    {
        using var scope = _scopeFactory.CreateScope();
        return operation(scope.ServiceProvider.GetRequiredService<T>());
    }
}
