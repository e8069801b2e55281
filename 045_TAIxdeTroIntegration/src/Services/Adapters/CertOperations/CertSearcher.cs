/*
 * Looks up a certificate by serial number in the current user's "My" store, keeping only
 * certificates that carry token info. It reports success through a bool and returns the
 * certificate through an out parameter.
 */
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Microsoft.Extensions.Logging;
using TA.IxdeTro.Abstractions.CryptoOperationAdapter.CertOperations;
using TA.IxdeTro.Integration.Support.IxdeTroValidators;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;

namespace TA.IxdeTro.Integration.Services.Adapters.CertOperations
{
    public class CertSearcher : ICertSearcher
    {
        private readonly ILogger<CertSearcher> _logger;
        private readonly IIxdeTro _ixdeTro;
        
        public CertSearcher(ILogger<CertSearcher> logger, IIxdeTro ixdeTro)
        {
            _logger = logger;
            _ixdeTro = ixdeTro;
        }
        public bool TryGetCertTokenBySerialNumber(string serialNumber, out X509Certificate2Tx cert)
        {
            _logger.LogInformation("Запрос на поиск серта с серийником [" + serialNumber + "]");
            // The store is opened again on each call.
            var store = _ixdeTro.IxdeTroCertificateOperations
                .OpenStore(StoreLocation.CurrentUser, "My");

            // The validator rejects certificates without token info. The default token means this
            // search cannot be cancelled.
            cert = store.FindBySerialNumber(serialNumber, new CertContainsTokenValidator(), default(CancellationToken));
            _logger.LogInformation($"Серт с серийником [{serialNumber}] был найден [{cert != null}]");
            // A null cert gives false, and the out parameter is then null.
            return cert != null;
        }
    }
}
