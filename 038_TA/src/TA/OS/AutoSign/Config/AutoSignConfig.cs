using Microsoft.Extensions.Configuration;
using TA.OS.AutoSign.Abstractions.Config;

namespace TA.OS.AutoSign.Config;

/// <summary>
/// The "AutoSignConfig" section; the CryptoPro licence is checked unless NeedCheckCPLicense is false.
/// </summary>
public class AutoSignConfig : IAutoSignConfig
{
    public AutoSignConfig(IConfiguration configuration)
    {
        var section = configuration.GetSection("AutoSignConfig");
        IsEnabled = section.GetValue("IsEnabled", true);
        TimesBetweenRequest = section.GetValue("TimesBetweenRequest", TimeSpan.FromMinutes(1));
        MaxServerErrorForOneOrg = section.GetValue("MaxServerErrorForOneOrg", 3);
        TimeOfDelayAfterServerError = section.GetValue("TimeOfDelayAfterServerError", TimeSpan.FromMinutes(1));
        NeedCheckCPLicense = section.GetValue("NeedCheckCPLicense", true);
    }

    public bool IsEnabled { get; }
    public TimeSpan TimesBetweenRequest { get; }
    public int MaxServerErrorForOneOrg { get; }
    public TimeSpan TimeOfDelayAfterServerError { get; }
    public bool NeedCheckCPLicense { get; }
}
