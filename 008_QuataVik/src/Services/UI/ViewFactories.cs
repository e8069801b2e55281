using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.UI;

/// <summary>Builds views from the container: a registered view as registered, any other with its constructor's services.</summary>
internal sealed class ViewFactory : IViewFactory
{
    private readonly IServiceProvider _services;

    public ViewFactory(IServiceProvider services)
    {
        _services = services;
    }

    public T Create<T>() where T : Control => (T)Create(typeof(T));

    public Control Create(Type viewType)
        => (Control)(_services.GetService(viewType) ?? ActivatorUtilities.CreateInstance(_services, viewType));
}

/// <summary>Builds view models from the container in the same way.</summary>
internal sealed class ViewModelFactory : IViewModelFactory
{
    private readonly IServiceProvider _services;

    public ViewModelFactory(IServiceProvider services)
    {
        _services = services;
    }

    public T Create<T>() where T : class
        => _services.GetService<T>() ?? ActivatorUtilities.CreateInstance<T>(_services);
}
