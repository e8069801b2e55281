/*
 * Exposes a command's mutable run state: mode and return value as integers, plus language,
 * local-resource and logging switches.
 */
namespace QuataVik.Services.Abstractions;

public interface ICommandExecutionContext
{
    int Mode { get; set; }
    int ReturnValue { get; set; }
    string? AppLanguage { get; set; }
    bool LocalResources { get; set; }
    bool AppLog { get; set; }
}
