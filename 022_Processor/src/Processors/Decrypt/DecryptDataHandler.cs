/*
 * Decrypts Base64 content with a raw session key and initialization vector, and returns the
 * plaintext as Base64. Handler checks the inputs, decodes the content into a stream and looks up
 * the sender certificate, from supplied certificate data for DecryptData2 or by thumbprint
 * otherwise. It then looks up the recipient certificate by thumbprint and records license usage.
 * Finally it runs the raw decryption into a second stream and encodes that stream back to Base64.
 * Both certificates are disposed before the result is encoded.
 */
using AdditionalCertParams = TA.IxdeTro.Integration.Model.AdditionalCertParams;
using Helpers.Interfaces;
using Helpers.StreamOperations;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Decrypt.DecryptData;
using Processor.Interfaces.Support;
using System;
using System.Threading.Tasks;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using Telbenix.Optimization.Abstractions;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.InternalAbstract;

namespace Processor.Processors.Decrypt
{
    internal class DecryptDataHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly IIxdeTro _iIxdeTro;
        private readonly IBase64Converter _base64Converter;
        private readonly IStreamHandler _streamHandler;
        private readonly ICertificateLicenseInfo _certificateLicenseInfo;
        private readonly ILogger<DecryptDataHandler> _logger;

        /// <summary>
        /// Both method names route to this one handler. Handler tells them apart only when it looks
        /// up the sender certificate.
        /// </summary>
        public override string[] Methods { get; } = { MethodNames.DecryptData,
                                                      MethodNames.DecryptData2 };


        public DecryptDataHandler(IIxdeTro iIxdeTro,
                                  IBase64Converter base64Converter,
                                  IStreamHandler streamHandler,
                                  ICertificateLicenseInfo certificateLicenseInfo,
                                  ILogger<DecryptDataHandler> logger)
        {
            _iIxdeTro = iIxdeTro;
            _base64Converter = base64Converter;
            _streamHandler = streamHandler;
            _certificateLicenseInfo = certificateLicenseInfo;
            _logger = logger;
        }


        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            if (string.IsNullOrEmpty(input.Base64SessionKey))
                throw new ArgumentException("Передан пустой контент сессионного ключа для расшифровки!");
            if (string.IsNullOrEmpty(input.Base64InitializationVector))
                throw new ArgumentException("Передан пустой контент вектора инициализации для расшифровки!");
            // The content check goes through StreamHelper rather than a plain null or empty test.
            if (StreamHelper.IsBadInputStream(input.Base64EncryptedContent))
                throw new ArgumentException("Передан пустой контент для расшифровки!");

            // Both streams live until the result below is encoded, so the return happens inside
            // these using blocks.
            await using (var inputContent = await _base64Converter.Decode(input.Base64EncryptedContent, true))
            await using (var decContent = _streamHandler.CreateStream(input.Base64EncryptedContent.Length))
            {
                // Rewinding means decryption reads from the start, wherever the decoder left the
                // position.
                inputContent.Position = 0;

                X509Certificate2Tx? certSender = null;
                // One validator is built up front and shared by the sender and recipient
                // thumbprint lookups.
                var tempValidator = _iIxdeTro.CreateValidator(AdditionalCertParams.CreateDefaultInfoFromInputDto(input, false));

                try
                {
                    // The comparison ignores case, so any casing of DecryptData2 takes the
                    // public-key route. That route gets no validator.
                    if (input.MethodName.Equals(MethodNames.DecryptData2, StringComparison.InvariantCultureIgnoreCase))
                    {
                        certSender = _iIxdeTro.GetCertificateByPublicKey(input.SenderCertificateData, cancellationToken: additionalParams.CancellationToken);
                    }
                    else
                    {
                        certSender = _iIxdeTro.GetCertificateByThumbprint(
                           input.SenderCertificateThumbprint,
                           input.StoreName,
                           cancellationToken: additionalParams.CancellationToken,
                           certValidator: tempValidator);
                    }

                    // certSender is not null-checked here, so a lookup that returns null fails at
                    // this call.
                    certSender.LogCert(_logger);

                    // This cancellation check sits before the recipient lookup. Cancelling at this
                    // point releases only the sender certificate, through the finally block.
                    additionalParams.CancellationToken.ThrowIfCancellationRequested();

                    using (var certRecipient = _iIxdeTro.GetCertificateByThumbprint(
                        input.RecipientCertificateThumbprint,
                        input.StoreName,
                        cancellationToken: additionalParams.CancellationToken,
                        certValidator: tempValidator))
                    {
                        // License flags follow the recipient certificate alone, since its private
                        // key does the decryption.
                        _certificateLicenseInfo.PrivateKeyUsed = true;
                        _certificateLicenseInfo.AreAllCertsWithCpLicense = certRecipient.HasCryptoProLicence;

                        // Convert.FromBase64String throws FormatException for malformed key or
                        // vector text. The earlier checks only reject null or empty values.
                        var encryptorParams = new RawEncryptorParams
                        {
                            SessionKey = Convert.FromBase64String(input.Base64SessionKey),
                            InitializeVector = Convert.FromBase64String(input.Base64InitializationVector),
                        };

                        additionalParams.CancellationToken.ThrowIfCancellationRequested();
                        _iIxdeTro.Decrypt.Raw.Decrypt(inputContent, decContent, certSender, certRecipient, encryptorParams, cancellationToken: additionalParams.CancellationToken);

                        // Rewinding the output means Encode reads all the decrypted bytes rather
                        // than starting at the end of the written data.
                        decContent.Position = 0;
                    }
                }
                finally
                {
                    // certSender is set inside the branches and stays null if a lookup throws,
                    // hence the null-conditional dispose.
                    certSender?.Dispose();
                }

                // Encoding reads decContent before the outer using disposes it.
                return new OutputDto
                {
                    DecryptedData = await _base64Converter.Encode(decContent),
                };
            }
        }
    }
}
