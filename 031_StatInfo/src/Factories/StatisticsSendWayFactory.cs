using System.Collections.Generic;
using System.Linq;
using StatInfo.Interfaces.Configurations;
using StatInfo.Interfaces.Factories;
using StatInfo.Interfaces.StatisticsSendWay;

namespace StatInfo.Factories;

/// <summary>
/// The strategy the settings name (Statistics:StatisticsSendWayType).
/// </summary>
public class StatisticsSendWayFactory : IStatisticsSendWayFactory
{
    private readonly IEnumerable<IStatisticsSendWay> _sendWays;
    private readonly IMainConfiguration _mainConfiguration;

    public StatisticsSendWayFactory(IEnumerable<IStatisticsSendWay> sendWays, IMainConfiguration mainConfiguration)
    {
        _sendWays = sendWays;
        _mainConfiguration = mainConfiguration;
    }

    public IStatisticsSendWay GetStatisticsSendWay()
    {
        return _sendWays.Single(q => q.SupportStatisticsSendWayType == _mainConfiguration.StatisticsSendWayType);
    }
}
