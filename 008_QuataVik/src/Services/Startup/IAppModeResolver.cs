/*
 * Maps a StartupRequest to one AppMode value in a single synchronous call.
 */
namespace QuataVik.Services.Startup;

public interface IAppModeResolver
{
    AppMode Resolve(StartupRequest request);
}
