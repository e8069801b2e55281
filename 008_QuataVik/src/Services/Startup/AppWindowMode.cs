/*
 * Has the same three members as AppMode, in the same order, so their underlying values 0 to 2 line
 * up.
 */
namespace QuataVik.Services.Startup;

public enum AppWindowMode
{
    Command,
    Daemon,
    Update
}
