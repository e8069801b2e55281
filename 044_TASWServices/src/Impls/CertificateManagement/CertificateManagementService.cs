/*
 * Installs root and intermediate (certificate authority) certificates into the current user's
 * store, and lists the thumbprints already held there. All store work goes to an injected
 * ICertificateStore. Each public method first opens the store, and that open leaves state inside
 * the ICertificateStore instance: the open store and, for installs, the parsed certificate. The
 * store methods called next act on that state, so the open must come first. An install passes the
 * base64 text to OpenForCert, checks the store for the thumbprint, adds the certificate, and then
 * repeats the check.
 */
using TA.SW.Abstractions.Services.CertificateManagement;
using Microsoft.Extensions.Logging;
using System.Security.Cryptography.X509Certificates;
using TA.SW.Abstractions.Exceptions.CertificateManagement;
using TA.Ui.Interfaces;
using TA.Ui.Interfaces.Enums.Components;

namespace TA.SW.Services.Impls.CertificateManagement;

public class CertificateManagementService : ICertificateManagementService
{
    private readonly ILogger<CertificateManagementService> _logger;
    private readonly ICertificateStore _store;
    private readonly IUiOperation _uiOperation;

    public CertificateManagementService(ILogger<CertificateManagementService> logger,
        ICertificateStore store, IUiOperation uiOperation)
    {
        _logger = logger;
        _store = store;
        _uiOperation = uiOperation;
    }

    /// <summary>
    /// Выводит список отпечатков корневых сертификатов
    /// </summary>
    public List<string> GetRootCertThumbs()
    {
        OpenStore(StoreName.Root, OpenFlags.ReadOnly);
        return _store.GetCertThumbs();
    }

    /// <summary>
    /// Установка корневого сертификата в хранилище сертификатов пользователя
    /// </summary>
    public async Task InstallRootCert(string certBase64)
    {
        await InstallCertInStore(StoreName.Root, OpenFlags.ReadWrite, certBase64);
    }

    /// <summary>
    /// Выводит список отпечатков промежуточных сертификатов
    /// </summary>
    public List<string> GetCACertThumbs()
    {
        OpenStore(StoreName.CertificateAuthority, OpenFlags.ReadOnly);
        return _store.GetCertThumbs();
    }

    /// <summary>
    /// Установка промежуточного сертификата в хранилище сертификатов пользователя
    /// </summary>
    public async Task InstallCACert(string certBase64)
    {
        await InstallCertInStore(StoreName.CertificateAuthority, OpenFlags.ReadWrite, certBase64);
    }

    /// <summary>
    /// Chooses between a plain open and an open that also loads a certificate: a null, empty or
    /// whitespace-only certBase64 opens the store alone. Failures are logged as a warning and
    /// rethrown unchanged, so callers still see the original exception.
    /// </summary>
    private void OpenStore(StoreName storeName, OpenFlags openFlags, string certBase64 = "",
        StoreLocation storeLocation = StoreLocation.CurrentUser)
    {
        try
        {
            if (String.IsNullOrWhiteSpace(certBase64))
                _store.Open(storeName, openFlags, storeLocation);
            else
                _store.OpenForCert(storeName, openFlags, certBase64, storeLocation);
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Не удалось открыть хранилище сертификатов.");
            throw;
        }
    }

    private async Task InstallCertInStore(StoreName storeName, OpenFlags openFlags, string certBase64 = "",
        StoreLocation storeLocation = StoreLocation.CurrentUser)
    {
        // The install steps run inside the delegate handed to ShowWindowWrapper, and that delegate
        // returns an already completed task.
        await _uiOperation.ShowWindowWrapper(() =>
        {
            try
            {
                if (string.IsNullOrEmpty(certBase64))
                    throw new Exception("Ошибка: Пустые входные данные");

                OpenStore(storeName, openFlags, certBase64, storeLocation);

                // A certificate that is already present is not an error: it is logged and the
                // install ends without adding anything.
                if (_store.CertExists())
                {
                    _logger.LogWarning("Попытка добавить сертификат который уже есть!");
                    return Task.CompletedTask;
                }

                _store.AddCert();

                // Re-checking after the add confirms that the store really holds the thumbprint;
                // if it does not, the thumbprint is carried in CertificateNotInstalledException.
                if (!_store.CertExists())
                {
                    _logger.LogWarning(
                        "Сертификат не обнаружен в хранилище после добавления. " +
                        "Отпечаток сертификата [" + _store.GetThumb() + "]");
                    throw new CertificateNotInstalledException("Не удалось установить сертификат.",_store.GetThumb());
                }
            }
            catch (Exception e)
            {
                // Every failure above is logged again here with the store name and then rethrown,
                // including open failures already logged as warnings.
                _logger.LogError(e, $"Не удалось установить сертификат в хранилище {storeName}");
                throw;
            }


            return Task.CompletedTask;
        });
    }
}
