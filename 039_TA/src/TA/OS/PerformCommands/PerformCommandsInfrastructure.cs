/*
 * Registers the command-processing services in the DI container, with every service scoped except
 * the config.
 */
using Microsoft.Extensions.DependencyInjection;
using TA.OS.PerformCommands.Abstractions;
using TA.OS.PerformCommands.Abstractions.Config;
using TA.OS.PerformCommands.Abstractions.Interfaces.Processing;
using TA.OS.PerformCommands.Abstractions.Interfaces.Processing.CommandOperator.Handler;
using TA.OS.PerformCommands.Abstractions.Interfaces.Transport;
using TA.OS.PerformCommands.Config;
using TA.OS.PerformCommands.Processing;
using TA.OS.PerformCommands.Processing.CommandOperator.Handler.Specific;
using TA.OS.PerformCommands.ResponseProcessing;
using TA.OS.PerformCommands.Transport;

namespace TA.OS.PerformCommands;

public class PerformCommandsInfrastructure
{
    /// <summary>
    /// Must run during service collection setup, before a scope resolves IPerformCommands.
    /// </summary>
    public static void Deploy(IServiceCollection services)
    {
        // Scoped lifetime gives each scope its own PerformCommands together with the request
        // client and processors it depends on.
        services.AddScoped<IPerformCommands, PerformCommands>();
        services.AddScoped<IAgentResponseSerializer, AgentResponseSerializer>();
        services.AddScoped<IRequestClient, RequestClient>();
        services.AddScoped<ISignPackageProcessor, SignPackageProcessor>();
        services.AddScoped<IDecryptPackageProcessor, DecryptPackageProcessor>();
        services.AddScoped<ISignPayloadProcessor, SignPayloadProcessor>();
        services.AddScoped<IDecryptPayloadProcessor, DecryptPayloadProcessor>();
        services.AddScoped<IAgentCommandHandler, AgentCommandHandler>();
        // The config is a singleton, so one instance and its rethrow flags are shared across all
        // scopes.
        services.AddSingleton<IPerformCommandsConfig, PerformCommandsConfig>();
    }
}
