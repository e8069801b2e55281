using Processor.Interfaces;
using Helpers.StreamOperations;
using Microsoft.Extensions.Logging;
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Encrypt;
using Processor.Interfaces.DTO.Encrypt.MrEncrypt;
using System.Collections.Generic;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Support;
using Telbenix.Optimization.Abstractions;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;

namespace Processor.Processors.Encrypt;

/// <summary>
/// Обработчик шифрования сертификатами
/// </summary>
internal class MrEncryptHandler : ProcessHandlerBase<InputDto, OutputDto>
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
    private readonly ILogger<MrEncryptHandler> _logger;

    /// <summary>
    /// Перечень методов обрабатываемых обработчиком для данной команды
    /// </summary>
    public override string[] Methods { get; } =
    {
        MethodNames.MrEncrypt
    };

    /// <summary>
    /// Инициализация <see cref="MrEncryptHandler"/>
    /// </summary>
    /// <param name="iIxdeTro"> Динамичная библиотека для работы с криптографией </param>
    /// <param name="base64Converter"> Библиотека для преобразования бинарника в base64 и обратно </param>
    /// <param name="streamHandler"> Обработчик потоков </param>
    /// <param name="logger"> Логгер </param>
    public MrEncryptHandler(
        IIxdeTro iIxdeTro,
        IBase64Converter base64Converter,
        IStreamHandler streamHandler,
        ILogger<MrEncryptHandler> logger)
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
            throw new ArgumentException("Передано пустое описание контента для шифрования!");

        // This throws only when both lists are null or empty. One non-empty list is enough, and
        // the check runs before decoding.
        if (input.PublicKeysArrayBase64?.Count is null or 0)
            if (input.PublicKeysArrayThumb?.Count is null or 0)
                throw new Exception("Элементы описывающие публичные ключи или отпечатки не найдены");

        Stream inputContent = await _base64Converter.Decode(input.Content);

        await using (inputContent)
        {
            Stream encContent = _streamHandler.CreateStream(input.Content.Length);
            await using (encContent)
            {
                // The list is declared outside the try so that the finally block can dispose it.
                // It stays null if GetCertificates throws, and then the finally block disposes
                // nothing.
                List<X509Certificate2Tx>? certs = null;

                try
                {
                    inputContent.Position = 0;

                    var certInfo = CertInfoHelper.GetCertFindParamList(input.PublicKeysArrayBase64, input.PublicKeysArrayThumb);
                    certs = _iIxdeTro.GetCertificates(certInfo, input, additionalParams.CancellationToken).LogCertArray(_logger);

                    additionalParams.CancellationToken.ThrowIfCancellationRequested();
                    // Every certificate in the list is a recipient of the one envelope. The DTO
                    // encoding and algorithm values are converted to library types at the call.
                    _iIxdeTro.Encrypt.Pkcs7.Encrypt(
                        inputContent,
                        encContent,
                        certs,
                        additionalParams.CancellationToken,
                        input.EncodingType.Convert(),
                        input.CryptoAlgorithmType.Convert());

                    encContent.Position = 0;
                }
                finally
                {
                    // The certificates are disposed before Encode runs. The ciphertext is already
                    // in encContent, so encoding does not need them.
                    certs?.ForEach(cert => cert.Dispose());
                }

                // The result is encoded outside the try, but still inside the stream blocks, so
                // encContent is open while it is read.
                return new OutputDto
                {
                    EncContent = await _base64Converter.Encode(encContent)
                };
            }
        }
    }
}
