using AdditionalCertParams = TA.IxdeTro.Integration.Model.AdditionalCertParams;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Processor.Interfaces.DTO.CertOperation.GetUninstalledTokenCertificates;
using Processor.Interfaces.DTO.Const;
using TA.IxdeTro.Abstractions.CryptoOperationAdapter.CertOperations;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.InternalAbstract;


namespace Processor.Processors.WorkWithCert;

/// <summary>
/// Метод описывает запрос списка сертификатов с токена
/// </summary>
internal class GetUninstalledTokenCertificatesHandler : ProcessHandlerBase<InputDto, OutputDto>
{
    #region Переменные

    private readonly ILogger<GetUninstalledTokenCertificatesHandler> _logger;
    private readonly IIxdeTro _ixdeTro;
    private readonly ICertConverter _certConverter;

    #endregion
    
    /// <summary>
    /// Список обрабатываемых команд
    /// </summary>
    public override string[] Methods { get; } = { MethodNames.GetUninstalledTokenCertificates };

    /// <inheritdoc />
    public GetUninstalledTokenCertificatesHandler(ILogger<GetUninstalledTokenCertificatesHandler> logger, 
        IIxdeTro ixdeTro, ICertConverter certConverter)
    {
        _logger = logger;
        _ixdeTro = ixdeTro;
        _certConverter = certConverter;
    }

    /// <summary>
    /// Обработчик запроса
    /// </summary>
    public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        //Рабочий метод для получения сертификатов с токена
        return Task.FromResult(new OutputDto{ Certificates = GetCerts(input, additionalParams.CancellationToken)});
    }

    #region Методы
    
    /// <summary>
    /// Получить список сертификатов с токена на компьютере, если они не установлены в хранилище
    /// </summary>
    private List<TokenCertDesc> GetCerts(InputDto inputDto, CancellationToken cancellationToken)
    {
        //базовый результат обработки
        var result = new List<TokenCertDesc>();
        
        // Both lists start as null so the finally block can tell which fetch got as far as
        // returning; a failure in the store read leaves tokenCerts null.
        List<X509Certificate2Tx>? storedCerts = null;
        List<CertificateContainerInfo>? tokenCerts = null;
        try
        {
            //сначала получим сертификаты с хранилища
            storedCerts = GetStoreCertInfo(inputDto, cancellationToken);
            // Store certificates are read first because each token certificate is checked against
            // them by thumbprint.
            _logger.LogInformation($"Получили сертификаты из хранилища. Всего сертификатов [{storedCerts.Count}]");

            //теперь получим сертификаты с компьютера
            tokenCerts = GetTokenCert(cancellationToken);
            _logger.LogInformation($"Получили сертификаты с токенов. Всего сертификатов [{tokenCerts.Count}]");
            
            //если есть контейнер, который не установлен в хранилище - делаем запись
            foreach (var certInfo in tokenCerts)
            {
                // Matching is by exact string equality of the thumbprint, so the case and format
                // coming from both sources must agree.
                if (storedCerts.Any(q=> q.Thumbprint == certInfo.Certificate.Thumbprint))
                {
                    //сертификат есть и в хранилище - пропускаем
                    _logger.LogTrace($"Сертификат с отпечатком [{certInfo.Certificate.Thumbprint}] есть на токене и в хранилище!");
                    continue;
                }
                
                // Only certificates found on a token and not in the store get this far; an empty
                // token list yields an empty result.
                _logger.LogTrace($"Сертификат с отпечатком [{certInfo.Certificate.Thumbprint}] есть только на токене. Проверим его на валидность дат!");

                //проверим дату сертификата
                if (inputDto.CheckTimeValidity &&(certInfo.Certificate.NotBefore >= DateTime.Now || certInfo.Certificate.NotAfter <= DateTime.Now))
                {
                    // Both bounds are exclusive: a certificate whose NotBefore or NotAfter equals
                    // the current local time is dropped. When CheckTimeValidity is false, expired
                    // or not yet valid certificates are returned as well.
                    _logger.LogInformation($"Сертификат на токене не валиден по дате. Возвращать его не будем [{certInfo.Certificate.Thumbprint}]");
                    continue;
                }
                
                _logger.LogInformation($"Сертификат с отпечатком [{certInfo.Certificate.Thumbprint}] " +
                $"с флагом проверки времени [{inputDto.CheckTimeValidity}] " +
                $"валиден по дате начала [{certInfo.Certificate.NotBefore}] и окончания [{certInfo.Certificate.NotAfter}]");

                //сертификат валиден, добавим в результат
                var certDesc = _certConverter.ConvertX509CertTxToTokenCertDesc(certInfo.Certificate, certInfo.ContainerName);
                // The container name comes with each token entry, so the caller can later bind the
                // certificate to that container.
                result.Add(certDesc);
            }
        }
        catch (Exception e)
        {
            // Any failure, cancellation included, is logged and passed on to the caller.
            _logger.LogError(e, $"Ошибка при попытке обработки сертификатов!");
            throw;
        }
        finally
        {
            //очистим ресурсы
            storedCerts?.DisposeListOf();
            // Only the certificate objects of the token entries are disposed; the list itself is
            // built just for the disposal call.
            if (tokenCerts != null)
                tokenCerts.Select(q=> q.Certificate).ToList().DisposeListOf();
        }
        
        // The returned descriptions are produced by the converter before the certificates are
        // disposed, so they must not depend on the disposed objects.
        return result;
    }
    
    /// <summary>
    /// Получить список сертификатов из хранилища
    /// </summary>
    private List<X509Certificate2Tx> GetStoreCertInfo(InputDto inputDto, CancellationToken cancellationToken)
    {
        // The store is always the CurrentUser location here, whatever the actual store elsewhere
        // in the service.
        var store = _ixdeTro.IxdeTroCertificateOperations.OpenStore(System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser, inputDto.StoreName);
        cancellationToken.ThrowIfCancellationRequested();
        var getAllCertificates = store.GetAllCertificates(_ixdeTro.CreateValidator(
            AdditionalCertParams.CreateDefaultInfoFromInputDto(inputDto, true), true), cancellationToken);

        return getAllCertificates.ToList();
    }

    /// <summary>
    /// Получить список сертификатов с токенов
    /// </summary>
    private List<CertificateContainerInfo> GetTokenCert(CancellationToken token)
    {
        //получим сертификаты с локального компьютера
        var getCertsFromTokenContainers = 
            _ixdeTro.IxdeTroCertificateOperations.GetCertsFromTokenContainers(token);

        return getCertsFromTokenContainers.ToList();
    }
    #endregion
}
