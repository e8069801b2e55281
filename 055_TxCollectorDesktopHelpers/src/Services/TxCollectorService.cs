using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Telbenix.SystemData.Abstractions;
using TxCollector.Desktop.Abstractions.Dto.Start;
using TxCollector.Desktop.Abstractions.Services;

namespace TxCollector.Desktop.Services
{
	/// <summary>
	/// Opens a collection on the API: sends the workstation's start data and gets its diagnostic number.
	/// </summary>
	public class TxCollectorService : ITxCollector
	{
		private readonly ITxCollectorClient _client;
		private readonly IDataCollector _dataCollector;
		private readonly ILoggerFactory _loggerFactory;

		public TxCollectorService(ITxCollectorClient client, IDataCollector dataCollector, ILoggerFactory loggerFactory)
		{
			_client = client;
			_dataCollector = dataCollector;
			_loggerFactory = loggerFactory;
		}

		public async Task<ITxSpecificCollector> Start(CommonInfo commonInfo, CancellationToken cancellationToken)
		{
			var osData = _dataCollector.GetOsData;
			var startBody = new StartBody
			{
				ProductInfo = commonInfo.ProductInfo,
				SwId = commonInfo.SwId,
				PcId = osData?.ProductId,
				UserName = _dataCollector.GetUserInSystemInfo?.UserName,
				PcName = _dataCollector.GetPcInfo?.Name,
				TempFolderPath = Path.GetTempPath(),
				OsInfo = osData is null ? null : new OsInfo
				{
					Name = osData.Name,
					Version = osData.Version?.FullVersion,
					Architecture = osData.Architecture
				}
			};

			var preparedInfo = await _client.SendPostWithJsonContentAsync<StartBody, PreparedInfo>(
				"api/v1/start", startBody, cancellationToken);
			return new TxSpecificCollector(preparedInfo.DiagNumber, _client, _dataCollector,
				_loggerFactory.CreateLogger<TxSpecificCollector>());
		}
	}
}
