/*
 * Decrypts every image of a package through an agent command and gathers the outcomes into a
 * DecryptPackageOut, one image at a time. Each image's input is either its inline text or a file
 * downloaded by id through IRequestClient. The decryption type chooses both the input DTO and the
 * command name. The agent's "dec_content" stream is then either uploaded back, which yields a file
 * id, or read into a string. It is uploaded when the input was downloaded or the result exceeds
 * MaxInMemoryContentLength.
 */
using System.Text;
using Microsoft.Extensions.Logging;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.DTO.Decrypt.DecryptSoapMy;
using TA.OS.PerformCommands.Abstractions;
using TA.OS.PerformCommands.Abstractions.Config;
using TA.OS.PerformCommands.Abstractions.Interfaces.Processing;
using TA.OS.PerformCommands.Abstractions.Interfaces.Processing.CommandOperator.Handler;
using TA.OS.PerformCommands.Abstractions.Interfaces.Transport;
using TA.OS.PerformCommands.Abstractions.Models;
using Telbenix.Optimization.Base64Converter.Abstractions;

namespace TA.OS.PerformCommands.Processing;

public class DecryptPackageProcessor : IDecryptPackageProcessor
{
    private readonly IRequestClient _requestClient;
    private readonly IPerformCommandsConfig _config;
    private readonly IAgentCommandHandler _agentCommandHandler;
    private readonly ILogger<DecryptPackageProcessor> _logger;
    private readonly IBase64Converter _base64Converter;

    public DecryptPackageProcessor(IRequestClient requestClient, IPerformCommandsConfig config, IAgentCommandHandler agentCommandHandler, ILogger<DecryptPackageProcessor> logger, IBase64Converter base64Converter)
    {
        _requestClient = requestClient;
        _config = config;
        _agentCommandHandler = agentCommandHandler;
        _logger = logger;
        _base64Converter = base64Converter;
    }

    /// <summary>
    /// Results keep the order of ImagesForDecrypt. Nothing is caught here, so an exception for any
    /// one image (unknown type, transport failure, cancellation) propagates, and the results
    /// already gathered are discarded.
    /// </summary>
    public async Task<DecryptPackageOut> ProcessPackage(DecryptPackage package, Guid packageChainId, string sessionId, string certThumbprint, IPerformCommandsArgs commandArgs)
    {
        var result = new DecryptPackageOut
        {
            PackageId = package.PackageId
        };
        var images = new List<DecryptImageOut>();
        _logger.LogInformation($"Обрабатываем пакет {package.PackageId}");
        foreach (var image in package.ImagesForDecrypt)
        {
            _logger.LogInformation($"Образ {image.Id} с типом обработки {image.DecryptType}");
            var res = new DecryptImageOut
            {
                DecryptType = image.DecryptType,
                Id = image.Id
            };
            // The check runs before each image's work starts, so a cancellation between images
            // stops the loop before the next file is downloaded.
            commandArgs.CancellationToken.ThrowIfCancellationRequested();
            Stream input = null;
            try
            {
                // This flag later forces the result to be uploaded rather than inlined, and it
                // reaches the agent command negated, as "input came inline".
                var inputAsDownload = false;
                if (string.IsNullOrEmpty(image.Image))
                {
                    _logger.LogInformation("Образ требует дополнительной загрузки файла " + image.ImageFileId + ". Приступаем.");
                    input = await _requestClient.DownloadFile(image.ImageFileId, sessionId, commandArgs);
                    inputAsDownload = true;
                }
                else
                {
                    // Inline image text is turned into UTF-8 bytes as it stands; nothing is
                    // decoded at this point.
                    input = new MemoryStream(Encoding.UTF8.GetBytes(image.Image));
                }
                _logger.LogInformation($"Размер данных образа {input.Length}. Тип потока данных {input.GetType().Name}");
                await HandleDecrypt(packageChainId, package.PackageId, input, image.DecryptType, inputAsDownload, res, sessionId, certThumbprint, commandArgs);
                images.Add(res);
            }
            finally
            {
                // The input stream is disposed whether or not decryption succeeded, while res is
                // added to the list only on success.
                if (input != null) await input.DisposeAsync();
            }
            input = null;
        }
        result.DecryptedImages = images;
        return result;
    }

    /// <summary>
    /// For example, with MaxInMemoryContentLength 5,000, an inline image whose result is 10,000
    /// long is uploaded and only res.ImageFileId is set. A result 1,000 long is read into res.Image
    /// instead.
    /// </summary>
    private async Task HandleDecrypt(Guid packageChainId, Guid packageId, Stream input, DecryptType decryptType, 
        bool isInputAsDownload, DecryptImageOut res, string sessionId, string certThumbprint, IPerformCommandsArgs performCommandsArgs)
    {
        var dto = ConstructDTO(packageChainId, packageId, input, decryptType, certThumbprint);
        var commandName = GetMethodName(packageChainId, packageId, decryptType);
        // ConstructDTO and GetMethodName both switch on decryptType, so an unknown type throws
        // before any command runs.
        using var commandResult = await _agentCommandHandler.ExecuteCommand(commandName, dto, packageChainId, packageId, !isInputAsDownload);
        var content = commandResult.GetPropertyValue("dec_content") as Stream;
        try
        {
            // A downloaded input always produces an uploaded result, whatever its size.
            if (isInputAsDownload || content.Length > _config.MaxInMemoryContentLength)
            {
                _logger.LogInformation($"Размер данных слишком большой для хранения в памяти либо входящий образ требовал дополнительного скачивания файла. Загружаем ответ на сервер. Размер ответа {content.Length}");
                // A large result from inline input goes through the converter's Decode before
                // upload, while a result from downloaded input is uploaded unchanged.
                var fileId = await _requestClient.UploadFile(isInputAsDownload ? content : await _base64Converter.Decode(content), sessionId, performCommandsArgs);
                _logger.LogInformation("Успешно загрузили файл. Получен ид " + fileId);
                res.ImageFileId = fileId;
                return;
            }
            // The stream is rewound so the reader starts at the first byte, wherever the command
            // left the position.
            content.Seek(0, SeekOrigin.Begin);
            using StreamReader reader = new StreamReader(content, Encoding.UTF8);
            res.Image = await reader.ReadToEndAsync();
        }
        finally
        {
            // The content stream is disposed in both branches, after the upload or the read has
            // finished.
            if (content != null) await content.DisposeAsync();
        }
    }

    /// <summary>
    /// Returns one of two unrelated DTO types as object. Both turn off chain and CRL checking; only
    /// the Default type carries the certificate thumbprint.
    /// </summary>
    private object ConstructDTO(Guid packageChainId, Guid packageId, Stream input, DecryptType decryptType, string certThumbprint)
    {
        return decryptType switch
        {
            DecryptType.Default => ConstructMrDecrypt(input, certThumbprint),
            DecryptType.SOAP => ConstructDecryptSOAPMy(input),
            _ => throw new Exception($"Для пакета [{packageId}] из цепочки [{packageChainId}] получен не известный способ дешифровки {decryptType}.")
        };
    }

    private static string GetMethodName(Guid packageChainId, Guid packageId, DecryptType decryptType)
    {
        return decryptType switch
        {
            DecryptType.Default => MethodNames.MrDecrypt,
            DecryptType.SOAP => MethodNames.DecryptSoapMy,
            _ => throw new Exception($"Для пакета [{packageId}] из цепочки [{packageChainId}] получен не известный способ дешифровки {decryptType}.")
        };
    }

    /// <summary>
    /// The SOAP variant passes the input as Content and carries no certificate thumbprint.
    /// </summary>
    private object ConstructDecryptSOAPMy(Stream input)
    {
        return new InputDto
        {
            CheckChain = false,
            CheckCrl = false,
            Content = input,
            MethodName = MethodNames.DecryptSoapMy
        };
    }

    /// <summary>
    /// The Default variant passes the input as EncContent together with the caller's certificate
    /// thumbprint.
    /// </summary>
    private object ConstructMrDecrypt(Stream input, string cert)
    {
        return new Processor.Interfaces.DTO.Decrypt.MrDecrypt.InputDto
        {
            CertThumb = cert,
            CheckChain = false,
            CheckCrl = false,
            EncContent = input,
            MethodName = MethodNames.MrDecrypt,
        };
    }
}
