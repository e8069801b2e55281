/*
 * Handles DecryptSoapMy requests by decrypting SOAP content without passing any certificate list
 * to the decrypt call. Empty content is rejected. In base64 mode the content is decoded first and
 * the result encoded afterwards, and the intermediate streams are disposed. In raw mode the
 * caller's stream is read directly and the decrypted stream is returned as is.
 */
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Decrypt.DecryptSoapMy;
using Processor.Interfaces.Support;
using System;
using System.Threading.Tasks;
using Helpers.StreamOperations;
using Telbenix.Optimization.Abstractions;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface.Base;

namespace Processor.Processors.Decrypt;

/// <summary>
/// Обработчик для приходящих в методе DecryptSoapMy запросов на дешифровку формата Soap
/// </summary>
internal class DecryptSoapMyHandler(
    IIxdeTro iIxdeTro,
    IBase64Converter base64Converter,
    IStreamHandler streamHandler,
    ICertificateLicenseInfo certificateLicenseInfo)
    : ProcessHandlerBase<InputDto, OutputDto>
{
    #region Properties

    /// <summary>
    /// <see cref="MethodNames.DecryptSoapMy"/>
    /// </summary>
    public override string[] Methods { get; } = [MethodNames.DecryptSoapMy];

    private readonly IIxdeTro _iIxdeTro = iIxdeTro;
    private readonly IBase64Converter _base64Converter = base64Converter;
    private readonly IStreamHandler _streamHandler = streamHandler;
    private readonly ICertificateLicenseInfo _certificateLicenseInfo = certificateLicenseInfo;

    #endregion

    #region Methods

    /// <summary>
    /// Обработать входящие данные и вернуть результат
    /// </summary>
    public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        if (input.Content.IsBadInputStream())
            throw new ArgumentException("Передан пустой контент для дешифровки формата soap!");

        // In base64 mode this is a new decoded stream owned by this call; otherwise it is the
        // caller's stream itself.
        var inputContent = additionalParams.OperateLikeBase64
            ? await _base64Converter.Decode(input.Content)
            : input.Content;

        //заполнить с чем-то заранее, чтобы не пришлось расширять стрим
        var decContent = _streamHandler.CreateStream(input.Content.Length);

        try
        {
            // Rewound so decryption starts at the first byte of whichever stream was chosen above.
            inputContent.Position = 0;

            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            // This overload receives only the two streams and the token, so no certificates are
            // looked up or disposed here.
            _iIxdeTro.Decrypt.Soap.Decrypt(inputContent, decContent, additionalParams.CancellationToken);

            // Rewound so the encoder or the caller reads the plaintext from the start.
            decContent.Position = 0;

            return new OutputDto
            {
                DecContent = additionalParams.OperateLikeBase64
                    ? await _base64Converter.Encode(decContent)
                    : decContent
            };
        }

        finally
        {
            // The decoded input and the raw result are private only in base64 mode, where the
            // encoded copy is returned. In raw mode both belong to the caller and must stay open.
            if (additionalParams.OperateLikeBase64)
            {
                await inputContent.DisposeAsync();
                await decContent.DisposeAsync();
            }
        }
    }

    #endregion
}
