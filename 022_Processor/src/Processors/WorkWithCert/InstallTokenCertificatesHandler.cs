/*
 * Installs a certificate described by the request into a current-user store, binding it to a named
 * key container. The request must carry the description with non-empty thumbprint, public key and
 * container name, or an ArgumentException is raised. Any exception becomes an OutputDto with
 * InstallStatus false and error text, so callers read the outcome from the result and not from an
 * exception.
 */
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using System;
using System.Threading.Tasks;
using Processor.Interfaces.DTO.CertOperation.InstallTokenCertificates;
using Processor.Interfaces.DTO.Const;
using TA.IxdeTro.Integration.Extensions;
using IxdeTro.Interface.Base;


namespace Processor.Processors.WorkWithCert;

/// <summary>
/// Метод описывает установку сертификата с токена в хранилище
/// </summary>
internal class InstallTokenCertificatesHandler : ProcessHandlerBase<InputDto, OutputDto>
{
    private readonly ILogger<InstallTokenCertificatesHandler> _logger;
    private readonly IIxdeTro _ixdeTro;

    /// <summary>
    /// Список обрабатываемых команд
    /// </summary>
    public override string[] Methods { get; } = { MethodNames.InstallTokenCertificates };

    /// <inheritdoc />
    public InstallTokenCertificatesHandler(ILogger<InstallTokenCertificatesHandler> logger, IIxdeTro ixdeTro)
    {
        _logger = logger;
        _ixdeTro = ixdeTro;
    }

    /// <summary>
    /// Обработчик запроса
    /// </summary>
    public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        //структура запроса установки сертификата с токена
        //структура записи АРМ в хранилище с привязкой к конейнеру метод AddWithBindingToContainer
        
        try
        {
            //конвертим сертификат что бы установить
            if (input.CertInfo == null)
                throw new ArgumentException("Не указан объект описания сертификата!");
            
            //проверка входных параметров
            if(string.IsNullOrEmpty(input.CertInfo.Thumb) || string.IsNullOrEmpty(input.CertInfo.PublicKey) || string.IsNullOrEmpty(input.CertInfo.ContainerName))
                throw new ArgumentException("Не указаны параметры описания сертификата!");
            
            // Only PublicKey is used to build the certificate; Thumb is not compared with it.
            using var cert = _ixdeTro.IxdeTroCertificateOperations.CreateCertByPublicKeyBase64(input.CertInfo.PublicKey);
            
            cert.LogCert(_logger);
            
            var store = _ixdeTro.IxdeTroCertificateOperations.OpenStore(System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser, input.StoreName);
            // The provider type is always GOSTR3410_2012_256, whatever the certificate or request
            // contains.
            store.AddWithBindingToContainer(cert, input.CertInfo.ContainerName, IxdeTro.Interface.Enums.CspType.GOSTR3410_2012_256);

            // The thumbprint in the result is echoed from the request, not read from the installed
            // certificate.
            var result = new OutputDto { CertThumb = input.CertInfo.Thumb, InstallStatus = true};
            return Task.FromResult(result);
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"Ошибка при установке сертификата: {input.CertInfo?.Thumb}");
            // The null-conditional is needed because the exception may come from the null-CertInfo
            // check itself, in which case CertThumb is null.
            var result = new OutputDto { CertThumb = input.CertInfo?.Thumb, ErrorText = "Не удалось установить сертификат в хранилище по причине: " + e.Message, InstallStatus = false };
            
            //результат выполнения - объект результата
            return Task.FromResult(result);
        }
    }
}
