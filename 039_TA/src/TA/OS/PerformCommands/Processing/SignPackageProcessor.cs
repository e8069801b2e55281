/*
 * Signs every image of a package with every certificate of that package by dispatching agent
 * commands, returning one SignImageOut per image and certificate. ProcessPackage takes each
 * image's content from its inline Image string or downloads it by file id, and disposes that
 * stream after all certificates are done. HandleSign rewinds the shared stream for each
 * certificate and picks handlers by sign type. Handlers whose command returns a stream pass it to
 * HandleStreamContentResponse, which keeps the signature as text or uploads it and stores a file
 * id. Cancellation is checked before each image.
 */
using Helpers.StreamOperations;
using Processor.Interfaces.DTO.Const;
using MrSignInputDto = Processor.Interfaces.DTO.Sign.MrSign.InputDto;
using MrSignAttachInputDto = Processor.Interfaces.DTO.Sign.MrSignAttach.InputDto;
using MrSignByHashDto = Processor.Interfaces.DTO.Sign.MrSignByHash.InputDto;
using SignSoapInputDto = Processor.Interfaces.DTO.Sign.SignSoap.InputDto;
using XmlSignerInfo = Processor.Interfaces.DTO.Sign.SignSoap.XmlSignerInfo;
using SignXadesInputDto = Processor.Interfaces.DTO.Sign.SignXades.InputDto;
using SignXmlInputDto = Processor.Interfaces.DTO.Sign.SignXml.InputDto;
using TA.OS.PerformCommands.Abstractions;
using TA.OS.PerformCommands.Abstractions.Config;
using TA.OS.PerformCommands.Abstractions.Interfaces.Processing;
using TA.OS.PerformCommands.Abstractions.Interfaces.Processing.CommandOperator.Handler;
using TA.OS.PerformCommands.Abstractions.Interfaces.Transport;
using TA.OS.PerformCommands.Abstractions.Models;
using Telbenix.Optimization.Base64Converter.Abstractions;
using Microsoft.Extensions.Logging;
using System.Text;
using System.Text.Json;
using CertificateDTO = TA.OS.PerformCommands.Abstractions.Models.CertificateDTO;

namespace TA.OS.PerformCommands.Processing;

public class SignPackageProcessor : ISignPackageProcessor
{
    private readonly IRequestClient _requestClient;
    private readonly IPerformCommandsConfig _config;
    private readonly IAgentCommandHandler _agentCommandHandler;
    private readonly ILogger<SignPackageProcessor> _logger;
    private readonly IBase64Converter _base64Converter;
    public SignPackageProcessor(
        IRequestClient requestClient,
        IPerformCommandsConfig config,
        IAgentCommandHandler commandHandler,
        ILogger<SignPackageProcessor> logger,
        IBase64Converter base64Converter)
    {
        _requestClient = requestClient;
        _config = config;
        _agentCommandHandler = commandHandler;
        _logger = logger;
        _base64Converter = base64Converter;
    }

    /// <summary>
    /// For N images and M certificates, SignedImages holds N×M entries in image-then-certificate
    /// order; for example, 2 images and 3 certificates give 6 entries. Any exception aborts the
    /// whole package.
    /// </summary>
    public async Task<SignPackageOut> ProcessPackage(SignPackage package, Guid packageChainId, string sessionId, IPerformCommandsArgs commandArgs)
    {
        var result = new SignPackageOut() { PackageId = package.PackageId };
        var images = new List<SignImageOut>();
        _logger.LogInformation($"Обрабатываем пакет {package.PackageId}");
        foreach (var image in package.ImagesForSign)
        {
            _logger.LogInformation($"Образ {image.Id} с типом обработки {nameof(image.SignType)}");
            // Checked only between images, not between certificates inside HandleSign.
            commandArgs.CancellationToken.ThrowIfCancellationRequested();
            Stream input = null;
            try
            {
                // Records where the content came from: it sets the last ExecuteCommand argument
                // for the stream handlers and forces the upload branch in
                // HandleStreamContentResponse.
                bool isInputAsDownload = false;
                if (string.IsNullOrEmpty(image.Image))
                {
                    //Контент образа не пришел в Image атрибуте. требуется скачать изнутри
                    _logger.LogInformation("Образ требует дополнительной загрузки файла " + image.ImageFileId + ". Приступаем.");
                    input = await _requestClient.DownloadFile(image.ImageFileId, sessionId, commandArgs);
                    isInputAsDownload = true;
                }
                else
                {
                    // Inline content becomes the UTF-8 bytes of the string exactly as received; no
                    // Base64 decoding is done here.
                    input = new MemoryStream(Encoding.UTF8.GetBytes(image.Image));
                }

                _logger.LogInformation($"Размер данных образа {input?.Length}. Тип потока данных {nameof(input)}");
                images.AddRange(
                    await HandleSign(packageChainId, package.PackageId, input, image.SignType, isInputAsDownload, image, sessionId, package.Certificates.ToList(), commandArgs));

            }
            finally
            {
                // input stays null when DownloadFile throws, so only a stream that was actually
                // obtained is disposed.
                if (input != null)
                {
                    await input.DisposeAsync();
                }
            }
        }
        result.SignedImages = images;
        return result;
    }

    /// <summary>
    /// Обработка образа
    /// </summary>
    /// <param name="packageChainId"></param>
    /// <param name="packageId"></param>
    /// <param name="input"></param>
    /// <param name="imageSignType"></param>
    /// <param name="isInputAsDownload"></param>
    /// <param name="baseDto"></param>
    /// <param name="sessionId"></param>
    /// <param name="certParams"></param>
    /// <param name="performCommandsArgs"></param>
    /// <returns></returns>
    private async Task<IEnumerable<SignImageOut>> HandleSign(
        Guid packageChainId,
        Guid packageId,
        Stream input,
        SignType imageSignType,
        bool isInputAsDownload,
        SignImage baseDto,
        string sessionId,
        List<CertificateDTO> certParams,
        IPerformCommandsArgs performCommandsArgs)
    {
        var result = new List<SignImageOut>();
        // The same input stream is reused for every certificate; it is rewound before each one, and
        // the handlers leave it open for the next.
        foreach (var certInfo in certParams)
        {
            // A null stream is passed on as is; GetHashToSign then throws ArgumentException only
            // if it needs to read the stream.
            input?.Seek(0, SeekOrigin.Begin);
            // Each certificate's result starts with the image's type and id; the handlers then
            // fill Signature, SignatureSign or SignatureFileId.
            var res = new SignImageOut()
            {
                SignType = baseDto.SignType,
                Id = baseDto.Id
            };
            string calculatedHashToSign = null;
            switch (imageSignType)
            {
                case SignType.SignImage:
                    await HandleMrSign(packageChainId, packageId, input, certInfo, res);
                    break;
                case SignType.SignAttached:
                    await HandleSignAttached(packageChainId, packageId, input, certInfo, res, sessionId, isInputAsDownload, performCommandsArgs);
                    break;
                case SignType.SignHash:
                    calculatedHashToSign = GetHashToSign(input, baseDto, certInfo);
                    await HandleSignHash(packageChainId, packageId, calculatedHashToSign, certInfo, res);
                    break;
                case SignType.SignSoap:
                    await HandleSignSoap(packageChainId, packageId, input, certInfo, res, sessionId, isInputAsDownload, performCommandsArgs);
                    break;
                case SignType.SignXml:
                    await HandleSignXml(packageChainId, packageId, input, certInfo, res, sessionId, isInputAsDownload, performCommandsArgs);
                    break;
                // Signs twice into one result. The first HandleMrSign finds Signature empty, signs
                // the input and sets Signature; the second finds it set, signs the UTF-8 bytes of
                // that signature and sets SignatureSign.
                case SignType.SignSignature:
                    await HandleMrSign(packageChainId, packageId, input, certInfo, res);
                    await HandleMrSign(packageChainId, packageId, input, certInfo, res);
                    break;
                // The hash signature fills Signature first, so the following HandleMrSign signs
                // that signature text, not the input, and fills SignatureSign.
                case SignType.SignHashSignature:
                    calculatedHashToSign = GetHashToSign(input, baseDto, certInfo);
                    await HandleSignHash(packageChainId, packageId, calculatedHashToSign, certInfo, res);
                    await HandleMrSign(packageChainId, packageId, input, certInfo, res);
                    break;
                case SignType.SignXades:
                    await HandleSignXades(packageChainId, packageId, input, certInfo, res, sessionId, isInputAsDownload, performCommandsArgs);
                    break;
                // Any other value throws and aborts the package, discarding results already made
                // for earlier certificates.
                default:
                    throw new Exception("Для образа получен некорректный способ подписи данных imageSignType.");
            }

            // One result per certificate, added only after its handlers have finished.
            result.Add(res);
        }

        return result;
    }


    /// <summary>
    /// Without a certificate type, the stream's text is the hash. With a type, the hash is taken
    /// from TypedHashes under the name ToString gives that type, and the stream is read only when
    /// that entry is null or empty. A null baseDto makes the lookup null and falls back to the
    /// stream. Either fallback throws ArgumentException when there is no stream.
    /// </summary>
    private static string GetHashToSign(Stream input, SignImage baseDto, CertificateDTO certInfo)
    {
        if (!certInfo.CertificateType.HasValue)
        {
            if (input == null)
            {
                throw new ArgumentException("Ожидалось наличие не пустого потока данных для подписи при условии, что нет описания того какой тип сертификата!");
            }

            return StreamHelper.GetStringFromStream(input);
        }
        string hashToSign = baseDto?.TypedHashes[certInfo.CertificateType.ToString()];
        if (string.IsNullOrEmpty(hashToSign))
        {
            if (input == null)
            {
                throw new ArgumentException("Ожидалось наличие не пустого потока данных для подписи при условии, что объект описывающий хеш пустой!");
            }
            hashToSign = StreamHelper.GetStringFromStream(input);
        }
        return hashToSign;
    }

    /// <summary>
    /// Whether res.Signature is empty decides the mode. If it is empty, the input stream is signed
    /// into Signature; otherwise the UTF-8 bytes of Signature are signed into SignatureSign.
    /// </summary>
    private async Task HandleMrSign(Guid packageChainId, Guid packageId, Stream input, CertificateDTO certInfo, SignImageOut res)
    {
        var dto = new MrSignInputDto()
        {
            CertThumb = certInfo.Thumbprint,
            Content = string.IsNullOrEmpty(res.Signature) ? input : new MemoryStream(Encoding.UTF8.GetBytes(res.Signature))
        };
        dto.MethodName = MethodNames.MrSign;
        // Passes true as the last argument regardless of where the content came from.
        var mrSignResult = await _agentCommandHandler.ExecuteCommand(MethodNames.MrSign, dto, packageChainId, packageId, true);
        if (string.IsNullOrEmpty(res.Signature))
        {
            // sign_content is read as a string here, whereas the attached, SOAP, XML and XAdES
            // handlers read it as a Stream.
            res.Signature = mrSignResult.GetPropertyValue("sign_content") as string;
        }
        else
        {
            res.SignatureSign = mrSignResult.GetPropertyValue("sign_content") as string;
        }
    }

    private async Task HandleSignAttached(Guid packageChainId, Guid packageId, Stream input, CertificateDTO certInfo, SignImageOut res, string sessionId, bool isInputAsDownload, IPerformCommandsArgs performCommandsArgs)
    {
        // The last ExecuteCommand argument below is !isInputAsDownload: true for inline content
        // and false for downloaded content. The SOAP, XML and XAdES handlers follow the same rule.
        var dto = new MrSignAttachInputDto()
        {
            CertThumb = certInfo.Thumbprint,
            Content = input
        };
        dto.MethodName = MethodNames.MrSignAttach;
        // dto is not disposed: its stream is the shared input, used again for later certificates
        // and disposed in ProcessPackage.
        // The result is disposed at the end of this method, so its sign_content stream has to be
        // fully consumed by HandleStreamContentResponse first.
        using var mrSignAttachResult = await _agentCommandHandler.ExecuteCommand(MethodNames.MrSignAttach, dto, packageChainId, packageId, !isInputAsDownload);
        await HandleStreamContentResponse(res, mrSignAttachResult.GetPropertyValue("sign_content") as Stream, sessionId, isInputAsDownload, performCommandsArgs);
    }

    private async Task HandleSignHash(Guid packageChainId, Guid packageId, string input, CertificateDTO certInfo, SignImageOut res)
    {
        var dto = new MrSignByHashDto()
        {
            CertThumb = certInfo.Thumbprint,
            Content = input
        };
        dto.MethodName = MethodNames.MrSignByHash;
        // Always passes false as the last argument, and the hash reaches the agent as a string
        // rather than a stream.
        using var mrSignByHashResult = await _agentCommandHandler.ExecuteCommand(MethodNames.MrSignByHash, dto, packageChainId, packageId, false);
        res.Signature = mrSignByHashResult.GetPropertyValue("sign_content") as string;
    }

    private async Task HandleSignSoap(Guid packageChainId, Guid packageId, Stream input, CertificateDTO certInfo, SignImageOut res, string sessionId, bool isInputAsDownload, IPerformCommandsArgs performCommandsArgs)
    {
        var dto = new SignSoapInputDto()
        {
            ContentB64 = input
        };
        dto.MethodName = MethodNames.SignSoap;
        // The SOAP command gets no thumbprint; its signers come from the certificate's XmlSigners,
        // serialized to JSON with default System.Text.Json options.
        dto.XmlSigners = JsonSerializer.Serialize(ConvertXmlSigners(certInfo.XmlSigners));
        using var soapSignResult = await _agentCommandHandler.ExecuteCommand(MethodNames.SignSoap, dto, packageChainId, packageId, !isInputAsDownload);
        await HandleStreamContentResponse(res, soapSignResult.GetPropertyValue("sign_content") as Stream, sessionId, isInputAsDownload, performCommandsArgs);
    }

    /// <summary>
    /// Copies each signer's Actor, AuthorityGuid, Id and Thumb into the processor's DTO type,
    /// keeping their order; an empty input gives an empty list.
    /// </summary>
    private static XmlSignerInfo ConvertXmlSigners(IEnumerable<XmlSigner> input)
    {
        var result = new XmlSignerInfo()
        {
            XmlSigners = new List<Processor.Interfaces.DTO.Sign.SignSoap.XmlSigner>()
        };
        foreach (var signerInitial in input)
        {
            result.XmlSigners.Add(new Processor.Interfaces.DTO.Sign.SignSoap.XmlSigner()
            {
                Actor = signerInitial.Actor,
                AuthorityGuid = signerInitial.AuthorityGuid,
                Id = signerInitial.Id,
                Thumb = signerInitial.Thumb
            });
        }

        return result;
    }

    private async Task HandleSignXml(Guid packageChainId, Guid packageId, Stream input, CertificateDTO certInfo, SignImageOut res, string sessionId, bool isInputAsDownload, IPerformCommandsArgs performCommandsArgs)
    {
        // Unlike the other stream handlers, the XML command also receives the certificate's
        // authority guid.
        var dto = new SignXmlInputDto()
        {
            AuthorityGuid = certInfo.AuthorityGuid,
            CertThumb = certInfo.Thumbprint,
            ContentB64 = input
        };
        dto.MethodName = MethodNames.SignXml;
        using var xmlSignResult = await _agentCommandHandler.ExecuteCommand(MethodNames.SignXml, dto, packageChainId, packageId, !isInputAsDownload);
        await HandleStreamContentResponse(res, xmlSignResult.GetPropertyValue("sign_content") as Stream, sessionId, isInputAsDownload, performCommandsArgs);
    }

    private async Task HandleSignXades(Guid packageChainId, Guid packageId, Stream input, CertificateDTO certInfo, SignImageOut res, string sessionId, bool isInputAsDownload, IPerformCommandsArgs performCommandsArgs)
    {
        // The XAdES command gets only the thumbprint and the content, with BlockId sent as null.
        var dto = new SignXadesInputDto()
        {
            BlockId = null,
            CertThumb = certInfo.Thumbprint,
            ContentToSign = input
        };
        dto.MethodName = MethodNames.SignXades;
        using var xadesSignResult = await _agentCommandHandler.ExecuteCommand(MethodNames.SignXades, dto, packageChainId, packageId, !isInputAsDownload);
        await HandleStreamContentResponse(res, xadesSignResult.GetPropertyValue("sign_content") as Stream, sessionId, isInputAsDownload, performCommandsArgs);
    }

    /// <summary>
    /// Downloaded input always leads to an upload, whatever the result's size; inline input is
    /// uploaded only when the result is longer than MaxInMemoryContentLength. For example, with a
    /// limit of 1000, an inline result of 1500 bytes is uploaded and one of 1000 bytes is read into
    /// Signature.
    /// </summary>
    private async Task HandleStreamContentResponse(SignImageOut res, Stream resultStream, string sessionId, bool isInputAsDownload, IPerformCommandsArgs performCommandsArgs)
    {
        if (isInputAsDownload || resultStream.Length > _config.MaxInMemoryContentLength)
        {
            _logger.LogInformation($"Размер данных слишком большой для хранения в памяти либо входящий образ требовал дополнительного скачивания файла. Загружаем ответ на сервер. Размер ответа {resultStream.Length}");
            string resultFileId;
            if (isInputAsDownload)
            {
                // A result for downloaded input is uploaded exactly as the agent returned it.
                resultFileId = await _requestClient.UploadFile(resultStream, sessionId, performCommandsArgs);
            }
            else
            {
                // A large result for inline input goes through _base64Converter.Decode before
                // upload, while the in-memory branch below keeps the returned text unchanged.
                var stream = await _base64Converter.Decode(resultStream);
                resultFileId = await _requestClient.UploadFile(stream, sessionId, performCommandsArgs);
            }

            _logger.LogInformation("Успешно загрузили файл. Получен ид " + resultFileId);
            // Only SignatureFileId is set on this branch; Signature keeps whatever value it
            // already had.
            res.SignatureFileId = resultFileId;
        }
        else
        {
            // Reads from the start, whatever position the command left; disposing the reader also
            // closes resultStream.
            resultStream.Seek(0, SeekOrigin.Begin);
            using var reader = new StreamReader(resultStream, Encoding.UTF8);
            res.Signature = await reader.ReadToEndAsync();
        }
    }
}
