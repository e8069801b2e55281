/*
 * Sends one collection's data under its DiagNumber, from an ITxSpecificCollector returned by
 * ITxCollector.Start. Each kind of data has an overload that takes only a cancellation token and
 * another that takes the data from the caller.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telbenix.SystemData.Abstractions.Enums;
using TxCollector.Desktop.Abstractions.Dto.Cert;
using TxCollector.Desktop.Abstractions.Dto.CryptoStorage;
using TxCollector.Desktop.Abstractions.Dto.Pc;
using TxCollector.Desktop.Abstractions.Dto.Software;
using TxCollector.Desktop.Abstractions.Interfaces;

namespace TxCollector.Desktop.Abstractions.Services
{
	public interface ITxSpecificCollector
	{
		/// <summary>
		/// Identifies the collection that every send on this instance belongs to.
		/// </summary>
		string DiagNumber { get; }
 		Task SendPcConfiguration(CancellationToken cancellationToken);
		Task SendPcConfiguration(PcConfiguration pcConfiguration, CancellationToken cancellationToken);
		Task SendSoftwareConfiguration(CancellationToken cancellationToken);
		Task SendSoftwareConfiguration(SoftwareConfiguration softwareConfiguration, CancellationToken cancellationToken);
		Task SendCerts(CancellationToken cancellationToken);
		/// <summary>
		/// Narrows the certificate send to a single StorageType.
		/// </summary>
		Task SendCerts(StorageType storageType, CancellationToken cancellationToken);
		/// <summary>
		/// Sends a caller-supplied certificate list, labelled with the given StorageType.
		/// </summary>
		Task SendCerts(StorageType storageType, IList<CertInfo> certInfos, CancellationToken cancellationToken);
		Task SendCryptoStorage(CancellationToken cancellationToken);
		Task SendCryptoStorage(IList<CryptoStorage> cryptoStorages, CancellationToken cancellationToken);
		/// <summary>
		/// File content is read from sendFileInfo.DataStream, which is sent together with its name,
		/// comment and subdirectory.
		/// </summary>
		Task SendFile(ISendFileInfo sendFileInfo, CancellationToken cancellationToken);

		/// <summary>
		/// Binds the given subDiagNumber, with a comment, to this collector's DiagNumber.
		/// </summary>
		Task Bind(string subDiagNumber, string comment, CancellationToken cancellationToken);
	}
}
