using Processor.Interfaces;
using Helpers.StreamOperations;
using Microsoft.Extensions.Logging;
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Encrypt;
using Processor.Interfaces.DTO.Encrypt.EncryptData;
using System.Security.Cryptography.X509Certificates;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using Telbenix.Optimization.Abstractions;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;
using X509Certificate2Tx = IxdeTro.Interface.Data.InternalAbstract.X509Certificate2Tx;

namespace Processor.Processors.Encrypt;

/// <summary>
/// Обработчик шифрования зашифрование содержимого сертификатом
/// </summary>
internal class EncryptDataHandler : ProcessHandlerBase<InputDto, OutputDto>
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
    private readonly ILogger<EncryptDataHandler> _logger;

    /// <summary>
    /// Перечень методов обрабатываемых обработчиком для данной команды
    /// </summary>
    public override string[] Methods { get; } =
    {
        MethodNames.EncryptData,
        MethodNames.EncryptData2,
    };

    /// <summary>
    /// Инициализация <see cref="EncryptDataHandler"/>
    /// </summary>
    /// <param name="iIxdeTro"> Динамичная библиотека для работы с криптографией </param>
    /// <param name="base64Converter"> Библиотека для преобразования бинарника в base64 и обратно </param>
    /// <param name="streamHandler"> Обработчик потоков </param>
    /// <param name="logger"> Логгер </param>
    public EncryptDataHandler(
        IIxdeTro iIxdeTro,
        IBase64Converter base64Converter,
        IStreamHandler streamHandler,
        ILogger<EncryptDataHandler> logger)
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
        // Bad content is rejected before decoding, so no stream is created for it.
        if (input.Base64Content.IsBadInputStream())
            throw new ArgumentException("Передан пустой контент для шифрования!");

        Stream inputContent = await _base64Converter.Decode(input.Base64Content);

        await using (inputContent)
        {
            // The buffer is sized from the base64 input, which is about 4/3 of the decoded data:
            // 400 base64 characters decode to 300 bytes.
            Stream encContent = _streamHandler.CreateStream(input.Base64Content.Length);
            await using (encContent)
            {
                // The decoder may leave the stream at its end. Rewinding makes encryption start
                // from the first byte.
                inputContent.Position = 0;

                // The recipient is resolved before the sender, so a failed recipient lookup or
                // validation stops the request before the sender store is searched. Both
                // certificates are disposed when their blocks exit, including on exceptions.
                using (X509Certificate2Tx recipientParam = GetRecipientInf(input, additionalParams.CancellationToken))
                {
                    recipientParam.LogCert(_logger, " получателя");

                    using (X509Certificate2Tx senderCertParam = GetSenderInf(input, additionalParams.CancellationToken))
                    {
                        senderCertParam.LogCert(_logger, " отправителя");
                        // This is the last cancellation check before encryption. The token is also
                        // passed into EncryptData.
                        additionalParams.CancellationToken.ThrowIfCancellationRequested();

                        // The raw API takes the sender before the recipient. The SOAP handler
                        // passes them in the opposite order.
                        var paramEnc = _iIxdeTro.Encrypt.Raw.EncryptData(
                            inputContent,
                            encContent,
                            senderCertParam,
                            recipientParam,
                            additionalParams.CancellationToken);

                        // Writing leaves the position at the end. Without the rewind, Encode would
                        // read nothing.
                        encContent.Position = 0;

                        // Encode is awaited inside the using blocks, so both streams stay open
                        // until the ciphertext has been read. The IV and session key are returned
                        // separately from the ciphertext, each as base64.
                        return new OutputDto
                        {
                            Base64InitializationVector = Convert.ToBase64String(paramEnc.InitializeVector),
                            Base64SessionKey = Convert.ToBase64String(paramEnc.SessionKey),
                            Base64EncryptedData = await _base64Converter.Encode(encContent)
                        };
                    }
                }
            }
        }
    }

    /// <summary>
    /// Получение отправителя
    /// </summary>
    /// <param name="input"> Входная модель </param>
    /// <param name="cancellationToken"> Токен отменты задачи </param>
    private X509Certificate2Tx GetSenderInf(InputDto input, CancellationToken cancellationToken)
    {
        // The thumbprint takes precedence. The serial number is used only when the thumbprint is
        // null or empty.
        var validator = _iIxdeTro.CreateValidator(input.CreateDefaultInfoFromInputDto(false));

        return string.IsNullOrEmpty(input.SenderCertificateThumbprint)
            ? _iIxdeTro.GetCertificateBySerialNumber(
                input.SenderCertificateSerialNumber,
                input.StoreName,
                cancellationToken,
                validator)
            : _iIxdeTro.GetCertificateByThumbprint(
                input.SenderCertificateThumbprint,
                input.StoreName,
                cancellationToken,
                validator);
    }

    /// <summary>
    /// Получение получателя
    /// </summary>
    /// <param name="input"> Входная модель </param>
    /// <param name="cancellationToken"> Токен отменты задачи </param>
    private X509Certificate2Tx GetRecipientInf(InputDto input, CancellationToken cancellationToken)
    {
        var validator = _iIxdeTro.CreateValidator(input.CreateDefaultInfoFromInputDto(false));

        // Only EncryptData looks the recipient up in the store, by thumbprint or serial number.
        // Every other method name, EncryptData2 here, builds the recipient from
        // Base64ConRecipientCertificateData without the validator. The comparison ignores case.
        if (input.MethodName.Equals(MethodNames.EncryptData, StringComparison.InvariantCultureIgnoreCase))
            return string.IsNullOrEmpty(input.RecipientCertificateThumbprint)
                ? _iIxdeTro.GetCertificateBySerialNumber(
                    input.RecipientCertificateSerialNumber,
                    input.StoreName,
                    cancellationToken,
                    validator)
                : _iIxdeTro.GetCertificateByThumbprint(
                    input.RecipientCertificateThumbprint,
                    input.StoreName,
                    cancellationToken,
                    validator);

        // This check covers only the public-key path; the store lookups above receive the token
        // themselves.
        cancellationToken.ThrowIfCancellationRequested();

        return _iIxdeTro.GetCertificateByPublicKey(input.Base64ConRecipientCertificateData, cancellationToken);
    }
}
