/*
 * Serves two methods that hash Base64 content with the hash algorithm of a stored certificate. It
 * first rejects content that IsBadInputStream flags, then decodes and rewinds the stream. Next it
 * looks up the certificate, checks for cancellation, and returns the hash Base64-encoded. The
 * certificate lookup depends on the method name: MrCalcHashCert searches by serial number, and any
 * other name, such as MrCalcHashThumb, searches by thumbprint.
 */
using System;
using TA.IxdeTro.Abstractions.Enums;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface.Base;
using System.Threading.Tasks;
using Helpers.StreamOperations;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Hash.MrCalcHashCert;

namespace Processor.Processors.Hash
{
    class MrCalcHashCertHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        private readonly IIxdeTro _iIxdeTro;
        private readonly IBase64Converter _base64Converter;

        /// <summary>
        /// Both names route to this handler, and GetCertificate tells them apart only by
        /// input.MethodName. A name added here that does not match MrCalcHashCert therefore falls
        /// through to the thumbprint search.
        /// </summary>
        public override string[] Methods { get; } = new[] { MethodNames.MrCalcHashCert, MethodNames.MrCalcHashThumb };

        public MrCalcHashCertHandler(IIxdeTro iIxdeTro, IBase64Converter base64Converter)
        {
            _iIxdeTro = iIxdeTro;
            _base64Converter = base64Converter;
        }

        /// <summary>
        /// Обработка метода для хэширования с помощью сертификата
        /// </summary>
        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            if (input.Content.IsBadInputStream())
            {
                throw new ArgumentException("Передано пустой описание контента для хеширования!");
            }

            // Among these handlers, only this one passes Decode a second argument. The stream is
            // then rewound so that the hash starts at the first byte.
            await using var contentStream = await _base64Converter.Decode(input.Content, true);
            contentStream.Position = 0;

            // The certificate is disposed when Handler returns, which is after CalcHash has read
            // its HashAlgorithm.
            using var hashCert = GetCertificate(input, additionalParams.CancellationToken);
            additionalParams.CancellationToken.ThrowIfCancellationRequested();

            return new OutputDto
            {
                HashContent = Convert.ToBase64String(_iIxdeTro.Hash.CalcHash(contentStream, hashCert.HashAlgorithm)),
            };
        }


        private IxdeTro.Interface.Data.InternalAbstract.X509Certificate2Tx GetCertificate(InputDto input, System.Threading.CancellationToken cancellationToken)
        {
            // если метод с полным именем, то серт поиск через сериал номер, а если без полного имени то по отпечатку
            bool fullType = input.MethodName.Equals(MethodNames.MrCalcHashCert, StringComparison.InvariantCultureIgnoreCase);
            // The comparison ignores case, so a MethodName that differs from MrCalcHashCert only
            // in letter case still selects the serial-number search on input.Cert.
            return fullType ? _iIxdeTro.GetCertificateBySearchType(input, new CertFindParams { TypeToSearchBy = CertParams.SerialNumber, DataToSearch = input.Cert }, cancellationToken) :
                _iIxdeTro.GetCertificateBySearchType(input, new CertFindParams { TypeToSearchBy = CertParams.Thumbprint, DataToSearch = input.CertThumb }, cancellationToken);
        }
    }
}
