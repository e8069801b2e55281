/*
 * Installs a certificate, given as a base64 public key, through the reenroll manager. Handler
 * loads the certificate, builds install parameters with the store location reported by the status
 * service, and installs. For a request without token data, while that service reports Exist, it
 * then switches the parameters to the current-user store, creates a duplicate of the key container
 * and installs the certificate again, bound to the duplicate. Every exception is caught,
 * cancellation included, and returned as text in CallBackResult, so an OutputDto with no
 * CallBackResult set is what success looks like to the caller.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Helpers.Strings;
using Microsoft.Extensions.Logging;
using Processor.Interfaces;
using Processor.Interfaces.DTO.CertOperation.InstallCertificate;
using Processor.Interfaces.DTO.Const;
using Processor.Interfaces.Support;
using TA.IxdeTro.Integration.Extensions;
using TA.IxdeTro.Integration.Model;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.ReenroleManager;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;

namespace Processor.Processors.WorkWithCert;

/// <summary>
/// Обработчик запроса установки сертификата
/// </summary>
internal class InstallCertificateHandler : ProcessHandlerBase<InputDto, OutputDto>
{
    #region Переменные

    /// <summary>
    /// Supplies both the store location for the first install and the Exist flag that decides
    /// whether the duplicate step runs.
    /// </summary>
    private readonly IDoclinerStatus _doclinerStatus;
    private readonly IIxdeTro _ixdeTro;
    private readonly ILogger<InstallCertificateHandler> _logger;

    #endregion

    /// <inheritdoc />
    public InstallCertificateHandler(IDoclinerStatus doclinerStatus, IIxdeTro ixdeTro, ILogger<InstallCertificateHandler> logger)
    {
        _doclinerStatus = doclinerStatus;
        _ixdeTro = ixdeTro;
        _logger = logger;
    }

    /// <summary>
    /// Список обрабатываемых команд
    /// </summary>
    public override string[] Methods
    {
        get
        {
            // A new one-element array is built on each read of the property.
            return new[] { MethodNames.InstallCertificate };
        }
    }

    /// <summary>
    /// Обработчик запроса установки сертификата
    /// </summary>
    public override Task<OutputDto> Handler(InputDto input, AdditionalRequestParams additionalParams)
    {
        OutputDto result;
        try
        {
            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            // The certificate lives until the try block ends, and the parameters object keeps a
            // reference to it, so both installs, including the one inside
            // InstallCertWithContainerDuplicate, must run before this point is left.
            using var loadCert = _ixdeTro.IxdeTroCertificateOperations.CreateCertByPublicKeyBase64(input.Base64Cert);
            loadCert.LogCert(_logger);
            
            // GetActualStore is read once here, and only the first install uses it; the duplicate
            // path later overwrites StoreLocation.
            var installCertParams = InstallCertificateParamsGenerator(input, _doclinerStatus.GetActualStore, loadCert);
            additionalParams.CancellationToken.ThrowIfCancellationRequested();
            _ixdeTro.ReenroleManager.InstallCertificate(installCertParams);

            //Если у нас сертификат не токенный и имеет признак дубликат ключа - переустановим локальный с дубликатом - для корректной работы
            if (input.TokenInfo == null && _doclinerStatus.Exist)
            {
                // This changes the same parameters object used by the first install. The duplicate
                // lookup and the second install both target CurrentUser, and ContainerName is
                // replaced inside InstallCertWithContainerDuplicate.
                installCertParams.StoreLocation = StoreLocation.CurrentUser;
                InstallCertWithContainerDuplicate(input, installCertParams, additionalParams.CancellationToken);
            }

            result = new OutputDto();
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"Ошибка при попытке установки сертификата!");
            // The exception message is the only error detail the caller gets; a cancellation lands
            // here as well.
            result = new OutputDto {CallBackResult = e.Message};
        }

        return Task.FromResult(result);
    }

    #region Методы

    /// <summary>
    /// Установка сертификата с проверкой дубликата контейнера
    /// </summary>
    private void InstallCertWithContainerDuplicate(InputDto input, InstallCertificateParams installCertParams, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();
        try
        {
            // The returned name replaces ContainerName, so the second install binds the
            // certificate to the duplicate rather than the original container. Password and
            // provider type are taken from the request again, not from the parameters object.
            installCertParams.ContainerName = _ixdeTro.ReenroleManager.CreateContainerDublicate(new CreateContainerDublicateParams
            {
                ContainerName = input.ContainerNameBase64.ConvertFromBase64(), //Имя контейнера
                LocalProvider = (CspType)input.LocalCspType, //тип контейнера ГОСТР или RSA
                Password = input.Password, //пароль
                StoreLocation = installCertParams.StoreLocation //где искать
            });
            cancellationToken.ThrowIfCancellationRequested();
        }
        catch (DublicateNotNeedException e)
        {
            // DublicateNotNeedException is treated as a normal stop: the second install is skipped
            // and Handler still reports success, even though the log entry is written at error
            // level.
            _logger.LogError(e, $"Дубликат не нужен. Останавливаем выполнение!");
            return;
        }

        // Token info, password, provider and RemoveOtherFromToken are the same as in the first
        // install; only ContainerName and StoreLocation differ.
        _ixdeTro.ReenroleManager.InstallCertificate(installCertParams);
    }

    /// <summary>
    /// Генератор параметров установки сертификата на основании входного запроса
    /// </summary>
    private static InstallCertificateParams InstallCertificateParamsGenerator(
        InputDto input, StoreLocation storeType, IxdeTro.Interface.Data.InternalAbstract.X509Certificate2Tx loadCert)
    {
        //конвертация параметров
        var installCertParams = new InstallCertificateParams
            {
                TokenInfo = TxCrossTokenInfo.ConvertTokenInfo(input.TokenInfo), //данные о токене
                ContainerName = input.ContainerNameBase64.ConvertFromBase64(), //Имя контейнера
                Password = input.Password, //пароль
                StoreLocation = storeType,
                LocalProvider = (CspType)input.LocalCspType, //тип контейнера ГОСТР или RSA
                RemoveOtherFromToken = input.RemoveOtherFromToken, //удалить сертификат
                Certificate = loadCert
            };

        return installCertParams;
    }
    
    #endregion
}
