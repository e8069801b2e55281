/*
 * Extracts the content wrapped inside a PKCS#7 signed message. The Base64 SignData is validated
 * and decoded into a stream, an output stream sized to the input length is created through
 * IStreamHandler, and the Pkcs7 verifier of IIxdeTro unpacks into it. The output is then rewound
 * and Base64-encoded for the response. Nested finally blocks dispose the output stream first and
 * then the decoded input, on success and on failure alike.
 */
using System;
using System.Threading.Tasks;
using Helpers.StreamOperations;
using Processor.Interfaces;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Support.MrUnpackSignedFile;
using Telbenix.Optimization.Abstractions;
using Telbenix.Optimization.Base64Converter.Abstractions;
using IxdeTro.Interface.Base;

namespace Processor.Processors.Support
{
    /// <summary>
    /// Распаковка контента из SignData
    /// </summary>
    internal class MrUnpackSignedFileHandler : ProcessHandlerBase<InputDto, OutputDto>
    {
        #region _ctor

        private readonly IIxdeTro _iIxdeTro;
        private readonly IBase64Converter _base64Converter;
        private readonly IStreamHandler _streamHandler;

        public override string[] Methods { get; } = { MethodNames.MrUnpackSignedFile };

        public MrUnpackSignedFileHandler(IIxdeTro iIxdeTro, IBase64Converter base64Converter, IStreamHandler streamHandler)
        {
            _iIxdeTro = iIxdeTro;
            _base64Converter = base64Converter;
            _streamHandler = streamHandler;
        }

        #endregion

        public override async Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
        {
            if (StreamHelper.IsBadInputStream(input.SignData)) throw new ArgumentException("Передан пустой контент для распаковки подписанного контента!");
            var inputData = await _base64Converter.Decode(input.SignData);
            try
            {
                inputData.Position = 0;
                // Created outside the inner try, so if CreateStream throws there is no output
                // stream to dispose and only the outer finally runs.
                var exportedData = _streamHandler.CreateStream(inputData.Length);
                try
                {
                    // ReSharper disable once MethodSupportsCancellation
                    additionalParams.CancellationToken.ThrowIfCancellationRequested();
                    _iIxdeTro.VerifySign.Pkcs7.UnpackSignedFile(inputData, exportedData, additionalParams.CancellationToken);
                    // Rewinds the stream after UnpackSignedFile has written to it, so encoding
                    // starts from its first byte.
                    exportedData.Position = 0;
                    return new OutputDto { UnpackData = await _base64Converter.Encode(exportedData) };
                }
                finally
                {
                    await exportedData.DisposeAsync();
                }
            }
            finally
            {
                await inputData.DisposeAsync();
            }
        }
    }
}
