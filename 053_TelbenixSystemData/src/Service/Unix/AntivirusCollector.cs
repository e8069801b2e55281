/*
 * Unix antivirus collector that returns null for any input, so it reports no antivirus data.
 */
using Telbenix.SystemData.Abstractions.Software;
using Telbenix.SystemData.InternalAbstractions;

namespace Telbenix.SystemData.Service.Unix;

internal class AntivirusCollector : IAntivirusCollector
{
    public IEnumerable<IAntivirusInfo> CollectAntivirusInfo(bool serverLikeWork)
    {
        return null;
    }
}
