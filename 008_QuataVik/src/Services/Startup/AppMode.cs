/*
 * Top-level run mode: command, daemon or update.
 */
namespace QuataVik.Services.Startup;

public enum AppMode
{
    Command,
    Daemon,
    Update
}
