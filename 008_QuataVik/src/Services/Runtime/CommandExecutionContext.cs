/*
 * Mutable per-invocation settings, defaulting to Mode 2, local resources on, logging off, an empty
 * language and a zero return value.
 */
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Runtime;

/// <summary>
/// Per-invocation command settings.
/// </summary>
internal sealed class CommandExecutionContext : ICommandExecutionContext
{
    public int ReturnValue { get; set; }
    public int Mode { get; set; } = 2;
    public bool AppLog { get; set; }
    public string AppLanguage { get; set; } = string.Empty;
    public bool LocalResources { get; set; } = true;
}
