/*
 * Lists the recipients that can decrypt an encrypted document. The Base64 input is validated and
 * decoded into a stream, the named certificate store of the current user is opened through
 * IIxdeTro, and that store reports the recipients found in the content. Each recipient is reduced
 * to its issuer and serial number, logged, and returned in a list. The decoded stream belongs to
 * this handler and is disposed in a finally block, whether the lookup succeeds or throws.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Helpers.StreamOperations;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Support.GetRecipientInfo;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface.Base;
using RecipientInfo = Processor.Interfaces.DTO.Support.GetRecipientInfo.RecipientInfo;

namespace Processor.Processors.Support
{
    /// <summary>
    /// Получение информации о получателях, которые могут расшифровать входящий документ
    /// </summary>
    internal class GetRecipientInfoHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        #region _ctor

        private readonly IIxdeTro _iIxdeTro;
        private readonly IBase64Converter _base64Converter;
        private readonly ILogger<GetRecipientInfoHandler> _logger;

        public override string[] Methods { get; } =
        {
            MethodNames.GetRecipientInfo
        };

        public GetRecipientInfoHandler(IIxdeTro iIxdeTro, IBase64Converter base64Converter, ILogger<GetRecipientInfoHandler> logger)
        {
            _iIxdeTro = iIxdeTro;
            _base64Converter = base64Converter;
            _logger = logger;
        }

        #endregion

        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            // Input that StreamHelper.IsBadInputStream rejects fails with ArgumentException before
            // any decoding or store access happens.
            if (StreamHelper.IsBadInputStream(input.Base64EncryptedContent))
                throw new ArgumentException("Передано пустое описание зашифрованного контента для получения информации о получателях!");

            var base64DecodedContent = await _base64Converter.Decode(input.Base64EncryptedContent);
            try
            {
                // Rewinds the decoded stream so GetRecipientInfo reads it from its first byte, not
                // from wherever the decoder left the position.
                base64DecodedContent.Position = 0;
                var txCertStore = _iIxdeTro.IxdeTroCertificateOperations.OpenStore(StoreLocation.CurrentUser, input.StoreName);
                // ReSharper disable once MethodSupportsCancellation
                additionalParams.CancellationToken.ThrowIfCancellationRequested();
                var recipientInfo = txCertStore.GetRecipientInfo(base64DecodedContent, additionalParams.CancellationToken);
                return new OutputDto
                {
                    Recipients = recipientInfo.Select(re =>
                    {
                        additionalParams.CancellationToken.ThrowIfCancellationRequested();
                        _logger.LogInformation($"Работа с сертификатом с серийником [{re.SerialNumber}]");
                        return new RecipientInfo
                        {
                            Issuer = re.Issuer,
                            SerialNumber = re.SerialNumber
                        };
                    }).ToList()
                };
            }
            finally
            {
                await base64DecodedContent.DisposeAsync();
            }
        }
    }
}
