using Processor.Interfaces;
using Helpers.StreamOperations;
using Microsoft.Extensions.Logging;
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Encrypt;
using Processor.Interfaces.DTO.Encrypt.EncryptXml;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Support;
using Telbenix.Optimization.Abstractions;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface.Base;

namespace Processor.Processors.Encrypt;

/// <summary>
/// Обработчик шифрования сертификатом
/// </summary>
internal class EncryptXmlHandler : ProcessHandlerBase<InputDto, OutputDto>
{
    /// <summary>
    /// Динамичная библиотека для работы с криптографией
    /// </summary>
    private readonly IIxdeTro _iIxdeTro;

    /// <summary>
    /// Библиотека для преобразования бинарника в base64 и обратно
    /// </summary>
    private readonly IBase64Converter _base64Converter;

    /// <summary>
    /// Обработчик потоков
    /// </summary>
    private readonly IStreamHandler _streamHandler;

    /// <summary>
    /// Логгер
    /// </summary>
    private readonly ILogger<EncryptXmlHandler> _logger;

    /// <summary>
    /// Перечень методов обрабатываемых обработчиком для данной команды
    /// </summary>
    public override string[] Methods { get; } =
    {
        MethodNames.EncryptXml
    };

    /// <summary>
    /// Инициализация <see cref="EncryptXmlHandler"/>
    /// </summary>
    /// <param name="iIxdeTro"> Динамичная библиотека для работы с криптографией </param>
    /// <param name="base64Converter"> Библиотека для преобразования бинарника в base64 и обратно </param>
    /// <param name="streamHandler"> Обработчик потоков </param>
    /// <param name="logger"> Логгер </param>
    public EncryptXmlHandler(
        IIxdeTro iIxdeTro,
        IBase64Converter base64Converter,
        IStreamHandler streamHandler,
        ILogger<EncryptXmlHandler> logger)
    {
        _iIxdeTro = iIxdeTro;
        _base64Converter = base64Converter;
        _streamHandler = streamHandler;
        _logger = logger;
    }

    /// <summary>
    /// Обработчик
    /// </summary>
    /// <param name="input"> Входная модель </param>
    /// <param name="additionalParams"> Дополнительный параметры обработки запроса </param>
    /// <returns> Выходная модель </returns>
    public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        if (input.Content.IsBadInputStream())
            throw new ArgumentException("Передано пустое описание контента для шифрования xml!");

        // XML encryption uses only the recipient list; no sender certificate is involved.
        var certInfo = CertInfoHelper.GetCertFindParamList(input.PublicKeysArrayBase64, input.PublicKeysArrayThumb);

        // Unlike the SOAP handler, the content is decoded before the certificate lookup, so a
        // failed lookup happens after the decoding work.
        Stream inputContent = await _base64Converter.Decode(input.Content);

        await using (inputContent)
        {
            Stream encContent = _streamHandler.CreateStream(input.Content.Length);
            await using (encContent)
            {
                inputContent.Position = 0;

                // A single certificate is resolved from the list. It is disposed after Encode
                // finishes, because the return is awaited inside this block.
                using (var cert = _iIxdeTro.GetCertificate(certInfo, input, additionalParams.CancellationToken))
                {
                    // No role suffix is passed, since there is only one certificate here.
                    cert.LogCert(_logger);

                    additionalParams.CancellationToken.ThrowIfCancellationRequested();

                    _iIxdeTro.Encrypt.Xml.Encrypt(inputContent, encContent, cert, additionalParams.CancellationToken);

                    // The position is rewound so that Encode reads the ciphertext from its start.
                    encContent.Position = 0;

                    return new OutputDto
                    {
                        EncContent = await _base64Converter.Encode(encContent)
                    };
                }
            }
        }
    }
}
