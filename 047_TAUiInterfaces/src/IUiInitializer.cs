/*
 * Settable delegates: one registers services, the other receives the built service provider.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace TA.Ui.Interfaces;

public interface IUiInitializer
{
    Action<IServiceCollection> InitializeServices { get; set; }
    Action<IServiceProvider> GetRequiredService { get; set; }
}
