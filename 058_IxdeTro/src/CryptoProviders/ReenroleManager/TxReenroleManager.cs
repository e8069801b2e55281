/*
 * Acts as the reenrollment facade over the native crypto API. Each public method creates a
 * short-lived helper with the services it needs and delegates the work to it. Helper failures are
 * logged and rethrown as IxdeTroException, with the original exception inside and its message in
 * the text. Two cases pass through unwrapped: an empty container name in InstallCertificate and
 * DublicateNotNeedException. No state is kept between calls besides the injected services.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Helper.ReenroleManager;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Data.ReenroleManager;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Interface.ReenroleManager;
using IxdeTro.InternalInterfaces;
using IxdeTro.Model.ReenroleManager;
using StorageInfo = IxdeTro.Model.ReenroleManager.StorageInfo;

namespace IxdeTro.CryptoProviders.ReenroleManager;

internal class TxReenroleManager : ITxReenroleManager
{
    private readonly IElraVo _cryptoNativeApi;
    private readonly IX509CertificateFactory _certFactory;
    private readonly ICryptHelper _cryptHelper;
    private readonly ICrossCryptoContainerNameEnquirer _crossCryptoContainerNameEnquirer;
    private readonly ICryptoLoggerAdapter _logger;
    private readonly IVellaTecTokenLogon _tokenLogon;

    public TxReenroleManager(
        IElraVo cryptoNativeApi,
        IVellaTecTokenLogon tokenLogon,
        IX509CertificateFactory certFactory,
        ICryptHelper cryptHelper,
        ICrossCryptoContainerNameEnquirer nameEnquirer,
        ICryptoLoggerAdapter logger)
    {
        _cryptoNativeApi = cryptoNativeApi;
        _tokenLogon = tokenLogon;
        _certFactory = certFactory;
        _cryptHelper = cryptHelper;
        _crossCryptoContainerNameEnquirer = nameEnquirer;
        _logger = logger;
    }

    #region

    /// <summary>
    /// CSP reader storages come first, and only when a CSP type is given; token storages are
    /// appended after them. Cancellation is checked between the two steps and per reader inside the
    /// first.
    /// </summary>
    public IEnumerable<IStorageInfo> GetStoragesInfo(CspType localCspType,
        CancellationToken cancellationToken = default)
    {
        var listStorages = new List<StorageInfo>();
        var helper = new StoragesInfoHelper(_cryptoNativeApi, _tokenLogon, _logger);

        if (localCspType != CspType.Undefined)
            helper.AddStoragesForCspType(listStorages, localCspType, cancellationToken);

        cancellationToken.Check(_logger);

        helper.AddTokenStorages(listStorages);

        return listStorages;
    }

    /// <summary>
    /// Returns the first certificate held by the token in the given slot, or null when the native
    /// call gives an invalid handle.
    /// </summary>
    public X509Certificate2Tx? FindExistingCertificateInToken(
        ITokenInfo tokenInfo)
    {
        var gTokenInfo = new TokenInfo {SlotId = tokenInfo.SlotId, TokenType = tokenInfo.TokenType};
        var certContainer = _cryptoNativeApi.GetFirstTokenCertificate(ref gTokenInfo);

        if (certContainer.IsInvalid)
        {
            return null;
        }

        return _certFactory.Create(certContainer);
    }

    /// <summary>
    /// Tries to delete the container from the user keyset first, and only if that fails, from the
    /// machine keyset. It throws only when both attempts fail.
    /// </summary>
    public void DeleteContainerFromCsp(
        CspType cspType,
        string containerName)
    {
        var (providerType, providerName) = ReenrollManagerHelper.TranslateCryptoProviderCategory(cspType);

        // The native call takes the bare container name, so the caller's name is parsed first.
        var pureContainerName = ReenrollManagerHelper.ParseContainerName(containerName);

        var certContainer = new SafeCryptProvHandle();
        if (
            !(_cryptoNativeApi.CryptAcquireContext(ref certContainer, pureContainerName, providerName,
                  providerType, CryptAcquireContextFlags.CRYPT_DELETEKEYSET,
                  _tokenLogon) ||
              _cryptoNativeApi.CryptAcquireContext(ref certContainer, pureContainerName, providerName,
                  providerType,
                  CryptAcquireContextFlags.CRYPT_MACHINE_KEYSET | CryptAcquireContextFlags.CRYPT_DELETEKEYSET,
                  _tokenLogon)))
        {
            throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.DeleteCspObjectError,
                $"Не удалось удалить контейнер {containerName} криптопровайдера",
                _cryptoNativeApi.GetLastError), _logger);
        }

        certContainer.Dispose();
    }

    /// <summary>
    /// The general CSP request path goes through CertRequestCreator, and any exception from it is
    /// wrapped.
    /// </summary>
    public ICertRequestResult CreateCertificateRequest(
        CertRequestParams requestParams)
    {
        try
        {
            var crCreator = new CertRequestCreator(_cryptoNativeApi, _tokenLogon, _logger);
            return crCreator.CreateCertificateRequest(requestParams);
        }
        catch (Exception ex)
        {
            throw LoggerHelper.LogException(
                new IxdeTroException(ex, ErrorCodes.CryptokeyExist,
                    $"Ошибка при создании запроса сертификата [{ex.Message}]"),
                _logger);
        }
    }

    /// <summary>
    /// On the token path, TokenCertRequestCreator generates the key pair and the request on the
    /// hardware token.
    /// </summary>
    public IShortCertRequestResult CreateCertificateRequest(
        TokenCertRequestParams requestParams)
    {
        try
        {
            var crCreator = new TokenCertRequestCreator(_cryptoNativeApi, _tokenLogon, _logger);
            return crCreator.CreateCertificateRequest(requestParams);
        }
        catch (Exception ex)
        {
            throw LoggerHelper.LogException(
                new IxdeTroException(ex, ErrorCodes.CryptokeyExist,
                    $"Ошибка при создании запроса сертификата [{ex.Message}]"),
                _logger);
        }
    }

    public void InstallCertificate(InstallCertificateParams installParams)
    {
        // This check sits outside the try, so a missing container name surfaces as
        // TxArgumentException rather than being wrapped.
        if (string.IsNullOrEmpty(installParams.ContainerName))
        {
            throw LoggerHelper.LogException(
                new TxArgumentException(nameof(installParams.ContainerName)), _logger);
        }

        try
        {
            var helper = new InstallCertificateHelper(_cryptoNativeApi, _tokenLogon, _certFactory, _logger);
            
            // A null TokenInfo selects installation into a CryptoAPI container; otherwise the
            // certificate is installed on the token.
            if (installParams.TokenInfo == null)
                helper.InstallCertificateCryptoApi(installParams);
            else
                helper.InstallCertificateToken(installParams);
            
        }
        catch (Exception ex)
        {
            throw LoggerHelper.LogException(
                new IxdeTroException(ex, 
                    ErrorCodes.CryptosetKeyparamError,
                    $"Ошибка при установке сертификата [{ex.Message}]"),
                _logger);
        }
    }

    public string CreateContainerDublicate(
        CreateContainerDublicateParams createDublParams)
    {
        try
        {
            var helper = new ContainerDublicateCreator(_cryptoNativeApi, _tokenLogon, _cryptHelper, _logger);
            return helper.CreateContainerDublicate(createDublParams);
        }
        catch (DublicateNotNeedException)
        {
            // Rethrown unchanged so callers can tell "no duplicate needed" apart from a real
            // failure, which the next catch would otherwise wrap.
            throw;
        }
        catch (Exception ex)
        {
            throw LoggerHelper.LogException(
                new IxdeTroException(ex, ErrorCodes.CopyCspObjectError,
                    $"Ошибка при создании дубликата контейнера [{ex.Message}]"),
                _logger);
        }
    }

    /// <summary>
    /// This is the only method that uses the cross-provider container name lookup, which it passes
    /// to BackupKeyHelper.
    /// </summary>
    public void BackupKey(BackupKeyParams backupKeyParams)
    {
        try
        {
            var helper =
                new BackupKeyHelper(_cryptoNativeApi, _tokenLogon, _cryptHelper, _crossCryptoContainerNameEnquirer, _logger);
            helper.BackupKey(backupKeyParams);
        }
        catch (Exception ex)
        {
            throw LoggerHelper.LogException(
                new IxdeTroException(ex, ErrorCodes.CopyCspObjectError,
                    $"Ошибка при бэкапе контейнера [{ex.Message}]"),
                _logger);
        }
    }
    #endregion
    
}
