/*
 * Registers JsonToStreamOperationsManual as the single shared IJsonToStreamOperations
 * implementation and returns the same collection for chaining.
 */
using Microsoft.Extensions.DependencyInjection;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions;

namespace Telbenix.Optimization.JsonToStreamOperations;

public static class Infrastructure
{
    public static IServiceCollection Deploy(
        IServiceCollection serviceCollection)
        => serviceCollection.AddSingleton<IJsonToStreamOperations, JsonToStreamOperationsManual>();
}
