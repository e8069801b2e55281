using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;

namespace QuataVik.ViewModels;

/// <summary>
/// Base of QuataVik's view models: a ReactiveObject that reaches the application's services.
/// </summary>
public abstract class ViewModelBase : ReactiveObject
{
    private readonly IServiceProvider? _services;

    protected ViewModelBase(IServiceProvider? services = null)
    {
        _services = services;
    }

    /// <summary>The provider given to the constructor, else the running application's one.</summary>
    protected IServiceProvider? ServiceProvider => _services ?? App.Current?.Services;

    protected T? GetService<T>() where T : class => ServiceProvider?.GetService<T>();
}
