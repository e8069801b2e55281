using Microsoft.Extensions.DependencyInjection;
using TA.OS.AutoSign.Abstractions.Models.DB;
using TA.OS.AutoSign.Abstractions.Services;

namespace TA.OS.AutoSign.Models;

/// <summary>One running auto-sign worker: its scope, task and token source.</summary>
public class StartAutoImportInfo : IDisposable
{
    public IServiceScope Scope { get; set; }
    public Task StartOperationTask { get; set; }
    public CancellationTokenSource CancellationTokenSource { get; set; }
    public OrgData OrgData { get; set; }
    public IAutoSignWorker Worker { get; set; }
    public CancellationToken WorkerToken { get; set; }

    public void Dispose()
    {
        CancellationTokenSource?.Dispose();
        Scope?.Dispose();
    }
}
