using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>Runs the VaTech bridge program to read patient identifiers.</summary>
internal sealed class VaTechBridgeClient
{
    private readonly IAppConfig _appConfig;

    public VaTechBridgeClient(IAppConfig appConfig)
    {
        _appConfig = appConfig;
    }
}
