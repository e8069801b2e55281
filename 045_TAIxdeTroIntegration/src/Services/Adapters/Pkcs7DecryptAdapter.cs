/*
 * Decrypts PKCS#7 data from one stream into another through the crypto library. If a thumbprint is
 * given, it is turned into a find parameter that selects the recipient certificate. Both streams
 * are rewound, so the caller can read the output from the start straight away.
 */
using System.IO;
using System.Threading;
using Microsoft.Extensions.Logging;
using TA.IxdeTro.Abstractions.CryptoOperationAdapter;
using TA.IxdeTro.Integration.Model;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Enums;

namespace TA.IxdeTro.Integration.Services.Adapters
{
    public class Pkcs7DecryptAdapter : IPkcs7DecryptAdapter
    {
        private readonly ILogger<Pkcs7DecryptAdapter> _logger;
        private readonly IIxdeTro _ixdeTro;

        public Pkcs7DecryptAdapter(IIxdeTro ixdeTro, ILogger<Pkcs7DecryptAdapter> logger)
        {
            _ixdeTro = ixdeTro;
            _logger = logger;
        }

        /// <summary>
        /// Both streams must be seekable, since Length and Position are read and set on them.
        /// </summary>
        public void Decrypt(Stream inputData, Stream outputData, string thumb, CancellationToken cancellationToken)
        {
            _logger.LogTrace($"Запрос дешифровки данных над данными длиной {inputData.Length}");
            // Rewinds the input so decryption starts at the first byte, even if the caller has
            // already read or written it.
            inputData.Position = 0;

            cancellationToken.ThrowIfCancellationRequested();
            
            // A null find parameter, from an empty thumbprint, passes no certificate constraint.
            // recipientInfo describes the certificate that was actually used.
            _ixdeTro
                .Decrypt
                .Pkcs7
                .Decrypt(inputData, outputData, out var recipientInfo, cancellationToken,
                    GetCertFindParams(thumb));
            
            // Rewinds the output so the caller's next read starts at the decrypted data.
            outputData.Position = 0;     
            _logger.LogTrace($"Запрос дешифровки данных окончен. Длина итогового потока данных {outputData.Length}. Использованный сертификат \n{Helpers.ObjectAdapter.PropertyList(recipientInfo)}");
        }

        private ICertFindParam GetCertFindParams(string thumb)
        {
            // Both null and an empty string count as no preference.
            if (string.IsNullOrEmpty(thumb))
            {
                return null;
            }
            
            _logger.LogInformation($"Запрос на использование сертификата с отпечатком [{thumb}]");
            
            var thumbParam = new TxCertFindParam()
            {
                TypeToSearchBy = CertParams.Thumb,
                DataToSearch = thumb,
            };

            return thumbParam;
        }
    }
}
