/*
 * Starts a collection from CommonInfo and returns the ITxSpecificCollector that carries out the
 * individual sends.
 */
using System.Threading;
using System.Threading.Tasks;
using TxCollector.Desktop.Abstractions.Dto.Start;

namespace TxCollector.Desktop.Abstractions.Services
{
	public interface ITxCollector
	{
		Task<ITxSpecificCollector> Start(CommonInfo commonInfo, CancellationToken cancellationToken);
	}
}
