using Microsoft.Extensions.Configuration;
using Processor.Interfaces.DelayService;

namespace Processor.DelayService;

/// <summary>
/// The "DelayService" section of the agent's settings: off unless IsActive, then a random pause between
/// MinimumDelaySec and MaximumDelaySec before each call.
/// </summary>
public class DelayServiceConfiguration : IDelayServiceConfiguration
{
    private readonly IConfiguration _configuration;

    public DelayServiceConfiguration(IConfiguration configuration)
    {
        _configuration = configuration.GetSection("DelayService");
    }

    public bool IsActive => _configuration.GetValue("IsActive", false);
    public int MinimumDelaySec => _configuration.GetValue("MinimumDelaySec", 0);
    public int MaximumDelaySec => _configuration.GetValue("MaximumDelaySec", 0);
}
