/*
 * Declares closing all windows, with an exit code that defaults to zero.
 */
namespace QuataVik.Services.Abstractions;

public interface IQuitService
{
    void CloseAllWindows(int exitCode = 0);
}
