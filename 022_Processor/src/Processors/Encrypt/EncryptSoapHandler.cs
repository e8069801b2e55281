using Processor.Interfaces;
using Helpers.StreamOperations;
using Microsoft.Extensions.Logging;
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Encrypt;
using Processor.Interfaces.DTO.Encrypt.EncryptSoap;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Support;
using Telbenix.Optimization.Abstractions;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;

namespace Processor.Processors.Encrypt;

/// <summary>
/// Обработчик шифрования сертификатом
/// </summary>
internal class EncryptSoapHandler : ProcessHandlerBase<InputDto, OutputDto>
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
    private readonly ILogger<EncryptSoapHandler> _logger;

    /// <summary>
    /// Перечень методов обрабатываемых обработчиком для данной команды
    /// </summary>
    public override string[] Methods { get; } =
    {
        MethodNames.EncryptSoap
    };

    /// <summary>
    /// Инициализация <see cref="EncryptSoapHandler"/>
    /// </summary>
    /// <param name="iIxdeTro"> Динамичная библиотека для работы с криптографией </param>
    /// <param name="base64Converter"> Библиотека для преобразования бинарника в base64 и обратно </param>
    /// <param name="streamHandler"> Обработчик потоков </param>
    /// <param name="logger"> Логгер </param>
    public EncryptSoapHandler(
        IIxdeTro iIxdeTro,
        IBase64Converter base64Converter,
        IStreamHandler streamHandler,
        ILogger<EncryptSoapHandler> logger)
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
        // Empty content is rejected before any certificate lookup.
        if (input.Content.IsBadInputStream())
            throw new ArgumentException("Передано пустое описание для шифрования контента soap!");

        // The recipient list comes from PublicKeysArrayBase64 and PublicKeysArrayThumb, the sender
        // list from the *Sender pair. Swapping them swaps the roles.
        var certInfo = CertInfoHelper.GetCertFindParamList(input.PublicKeysArrayBase64, input.PublicKeysArrayThumb);
        var certInfoSender = CertInfoHelper.GetCertFindParamList(input.PublicKeysArrayBase64Sender, input.PublicKeysArrayThumbSender);

        // Both certificates are resolved before the content is decoded, so a lookup failure never
        // pays for decoding. The recipient is resolved first, and the two are disposed in reverse
        // order.
        using (var certificateRecipient = _iIxdeTro.GetCertificate(certInfo, input, additionalParams.CancellationToken))
        {
            certificateRecipient.LogCert(_logger, " получателя");

            using (var certificateSender = _iIxdeTro.GetCertificate(certInfoSender, input, additionalParams.CancellationToken))
            {
                certificateSender.LogCert(_logger, " отправителя");

                Stream inputContent = await _base64Converter.Decode(input.Content);

                await using (inputContent)
                {
                    // The output buffer is sized from the encoded input length, not the decoded
                    // length.
                    Stream encContent = _streamHandler.CreateStream(input.Content.Length);
                    await using (encContent)
                    {
                        inputContent.Position = 0;
                        additionalParams.CancellationToken.ThrowIfCancellationRequested();

                        // The SOAP API takes the recipient before the sender, which is the reverse
                        // of raw EncryptData.
                        _iIxdeTro.Encrypt.Soap.Encrypt(
                            inputContent,
                            encContent,
                            certificateRecipient,
                            certificateSender,
                            additionalParams.CancellationToken);

                        // The position is rewound so that Encode reads the whole result, not from
                        // where writing stopped.
                        encContent.Position = 0;

                        // Encode is awaited before the streams and certificates are disposed.
                        return new OutputDto
                        {
                            EncContent = await _base64Converter.Encode(encContent),
                        };
                    }
                }

            }
        }
    }
}
