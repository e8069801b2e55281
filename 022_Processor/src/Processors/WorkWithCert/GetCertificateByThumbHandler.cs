/*
 * Finds a certificate by thumbprint in the named store at the location IDoclinerStatus reports,
 * using a validator that only checks the private key, and returns its raw bytes as Base64. When
 * the certificate carries TokenInfo, that info is converted to the extended form; otherwise the
 * store is opened again to learn the name of the storage holding the private key. Lookup and store
 * failures are not caught here and reach the caller.
 */
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.CertOperation.GetCertificateByThumb;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.Support;
using TA.IxdeTro.Integration.Extensions;
using IxdeTro.Interface.Base;
using System.Security.Cryptography.X509Certificates;

namespace Processor.Processors.WorkWithCert
{
    /// <summary>
    /// Обработчик метода поиска и выборки сертификата по Thumb в хранилище
    /// </summary>
    internal class GetCertificateByThumbHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        /// <summary>
        /// <see cref="IIxdeTro"/>
        /// </summary>
        private readonly IIxdeTro _iIxdeTro;

        /// <summary>
        /// <see cref="IDoclinerStatus"/>.
        /// </summary>
        private readonly IDoclinerStatus _doclinerStatus;

        /// <summary>
        /// <see cref="ILogger"/>.
        /// </summary>
        private readonly ILogger<GetCertificateByThumbHandler> _logger;

        /// <inheritdoc cref="MethodProcessorBase.Methods"/>
        public override string[] Methods { get; } =
        {
            MethodNames.GetCertificateByThumb
        };

        /// <summary>
        /// Конструктор обработчика
        /// </summary>
        /// <param name="doclinerStatus"><see cref="IDoclinerStatus"/>.</param>
        /// <param name="iIxdeTro"><see cref="IIxdeTro"/></param>
        /// <param name="logger"><see cref="ILogger{GetCertificateByThumbHandler}"/></param>
        public GetCertificateByThumbHandler(IDoclinerStatus doclinerStatus, IIxdeTro iIxdeTro, ILogger<GetCertificateByThumbHandler> logger)
        {
            _doclinerStatus = doclinerStatus;
            _iIxdeTro = iIxdeTro;
            _logger = logger;
        }

        /// <inheritdoc />
        public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            //Ищем
            using var certTx = _iIxdeTro.GetCertificateByThumbprint(
                                        input.SelectedThumb,
                                        input.StoreName,
                                        additionalParams.CancellationToken,
                                        _iIxdeTro.CreateValidatorOnlyForPrivateKey(),
                                        _doclinerStatus.GetActualStore);


            //Логгируем
            certTx.LogCert(_logger);

            //Берем результат
            var outputDto = new OutputDto
            {
                CertContentInB64 = Convert.ToBase64String(certTx.RawData),
            };

            // TokenInfo and StorageName exclude each other in the output: a certificate with token
            // info never gets a StorageName.
            if (certTx.TokenInfo != null)
            {
                outputDto.TokenInfo = certTx.TokenInfo.ConvertTokenInfoExtended();
            }
            else
            {
                // Cancellation is checked only on this branch, before the second store access.
                additionalParams.CancellationToken.ThrowIfCancellationRequested();

                var store = _iIxdeTro.IxdeTroCertificateOperations.OpenStore(_doclinerStatus.GetActualStore, input.StoreName);

                // certTx is still usable here because the using declaration disposes it only when
                // Handler returns.
                outputDto.StorageName = store.GetPrivateKeyStoreName(certTx, additionalParams.CancellationToken);
            }

            return Task.FromResult(outputDto);
        }
    }
}
