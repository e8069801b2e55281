using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Telbenix.SystemData.Abstractions;
using Telbenix.SystemData.Abstractions.Enums;
using TxCollector.Desktop.Abstractions.Dto.Cert;
using TxCollector.Desktop.Abstractions.Dto.CryptoStorage;
using TxCollector.Desktop.Abstractions.Dto.FileUpload;
using TxCollector.Desktop.Abstractions.Dto.Pc;
using TxCollector.Desktop.Abstractions.Dto.Software;
using TxCollector.Desktop.Abstractions.Interfaces;
using TxCollector.Desktop.Abstractions.Services;
using TxCollector.Desktop.Helpers;

namespace TxCollector.Desktop.Services
{
	/// <summary>
	/// Sends everything under one diagnostic number; the overloads without data collect it through
	/// <see cref="IDataCollector"/>. Data the collector could not read (null) is not sent.
	/// </summary>
	public class TxSpecificCollector : ITxSpecificCollector
	{
		private readonly ITxCollectorClient _client;
		private readonly IDataCollector _dataCollector;
		private readonly ILogger<TxSpecificCollector> _logger;

		public TxSpecificCollector(string diagNumber, ITxCollectorClient client, IDataCollector dataCollector, ILogger<TxSpecificCollector> logger)
		{
			DiagNumber = diagNumber;
			_client = client;
			_dataCollector = dataCollector;
			_logger = logger;
		}

		public string DiagNumber { get; }

		private string Route(string tail) => $"api/v1/{Uri.EscapeDataString(DiagNumber)}/{tail}";

		public Task SendPcConfiguration(CancellationToken cancellationToken) =>
			SendPcConfiguration(TypesConverter.ConvertToPcConfiguration(_dataCollector.GetPcInfo), cancellationToken);

		public Task SendPcConfiguration(PcConfiguration pcConfiguration, CancellationToken cancellationToken) =>
			_client.SendPostWithJsonContentAsync(Route("pc"), pcConfiguration, cancellationToken);

		public Task SendSoftwareConfiguration(CancellationToken cancellationToken) =>
			SendSoftwareConfiguration(TypesConverter.ConvertToSoftwareConfiguration(_dataCollector.GetSoftwareInfo), cancellationToken);

		public Task SendSoftwareConfiguration(SoftwareConfiguration softwareConfiguration, CancellationToken cancellationToken) =>
			_client.SendPostWithJsonContentAsync(Route("software"), softwareConfiguration, cancellationToken);

		public async Task SendCerts(CancellationToken cancellationToken)
		{
			foreach (var storageType in Enum.GetValues<StorageType>())
				await SendCerts(storageType, cancellationToken);
		}

		public async Task SendCerts(StorageType storageType, CancellationToken cancellationToken)
		{
			var certificates = _dataCollector.GetCertificates(storageType, cancellationToken);
			if (certificates is null)
			{
				_logger.LogWarning($"Сертификаты хранилища [{storageType}] не получены, не отправляем их");
				return;
			}

			await SendCerts(storageType, certificates.Select(TypesConverter.ConvertToCertInfo).ToList(), cancellationToken);
		}

		public Task SendCerts(StorageType storageType, IList<CertInfo> certInfos, CancellationToken cancellationToken) =>
			_client.SendPostWithJsonContentAsync(Route($"certs/{storageType}"), certInfos, cancellationToken);

		public async Task SendCryptoStorage(CancellationToken cancellationToken)
		{
			var storages = _dataCollector.GetStorages;
			if (storages is null)
			{
				_logger.LogWarning("Крипто-хранилища не получены, не отправляем их");
				return;
			}

			await SendCryptoStorage(storages.Select(TypesConverter.ConvertToCryptoStorage).ToList(), cancellationToken);
		}

		public Task SendCryptoStorage(IList<CryptoStorage> cryptoStorages, CancellationToken cancellationToken) =>
			_client.SendPostWithJsonContentAsync(Route("crypto-storages"), cryptoStorages, cancellationToken);

		/// <summary>
		/// Announces the file, sends it from the start of the stream in the chunks the API asks for,
		/// then asks the API to assemble it.
		/// </summary>
		public async Task SendFile(ISendFileInfo sendFileInfo, CancellationToken cancellationToken)
		{
			var uploadStart = TypesConverter.ConvertToUploadStart(sendFileInfo);
			var chunkInfo = await _client.SendPostWithJsonContentAsync<UploadStart, ChunkUploadInfo>(
				Route("files"), uploadStart, cancellationToken);
			_logger.LogInformation($"Файл [{sendFileInfo.FileName}] ({uploadStart.FileDescription.Size} байт) отправляем частями: {chunkInfo.ChunkCount}");

			var stream = sendFileInfo.DataStream;
			stream.Position = 0;
			var buffer = new byte[chunkInfo.ChunkSize];
			for (var index = 0; index < chunkInfo.ChunkCount; index++)
			{
				var read = await stream.ReadAtLeastAsync(buffer, buffer.Length, false, cancellationToken);
				using var chunk = new MemoryStream(buffer, 0, read, false);
				await _client.SendPostWithFileContentAsync(Route($"files/{chunkInfo.FileId}/chunks/{index}"), chunk, cancellationToken);
			}

			await _client.SendPostAsync(Route($"files/{chunkInfo.FileId}/complete"), cancellationToken);
		}

		public Task Bind(string subDiagNumber, string comment, CancellationToken cancellationToken) =>
			_client.SendPostWithJsonContentAsync(Route($"bind/{Uri.EscapeDataString(subDiagNumber)}"), new { comment }, cancellationToken);
	}
}
