/*
 * Implements the certificate store interface on top of the IxdeTro certificate library. Open or
 * OpenForCert must be called first: both set _store, and OpenForCert also builds _cert from the
 * base64 text. The other methods read those fields and throw ArgumentException when they are
 * unset. Only the Root and CertificateAuthority store names are supported, and the open flags are
 * accepted but not passed on.
 */
using TA.SW.Abstractions.Services.CertificateManagement;
using Microsoft.Extensions.Logging;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using StoreName = System.Security.Cryptography.X509Certificates.StoreName;
using StoreLocation = System.Security.Cryptography.X509Certificates.StoreLocation;
using OpenFlags = System.Security.Cryptography.X509Certificates.OpenFlags;
namespace TA.SW.Services.Impls.CertificateManagement;


public class LinuxCertStore : ICertificateStore, IDisposable
{
    private readonly ILogger<LinuxCertStore> _logger;
    private readonly IIxdeTro _ixdeTro;
    /// <summary>
    /// Set by each open and replaced by the next one; null until the first open.
    /// </summary>
    private ITxCertStore _store = null!;
    /// <summary>
    /// Built only by OpenForCert; a plain Open leaves any earlier certificate in place.
    /// </summary>
    private X509Certificate2Tx _cert = null!;


    public LinuxCertStore(IIxdeTro ixdeTro, ILogger<LinuxCertStore> logger)
    {
        _ixdeTro = ixdeTro;
        _logger = logger;
    }

    /// <summary>
    /// Открывает хранилище сертификатов
    /// </summary>
    public void Open(StoreName storeName, OpenFlags openFlags,
        StoreLocation storeLocation = StoreLocation.CurrentUser)
    {
        OpenStore(storeName, storeLocation);
    }

    /// <summary>
    /// Открывает хранилище сертификатов для конкретного сертификата по base64 строке 
    /// </summary>
    public void OpenForCert(StoreName storeName, OpenFlags openFlags,
        string certificateBase64 = "", StoreLocation storeLocation = StoreLocation.CurrentUser)
    {
        OpenStore(storeName, storeLocation);
        _cert = _ixdeTro.IxdeTroCertificateOperations.CreateCertByPublicKeyBase64(certificateBase64);
    }

    /// <summary>
    /// Maps the .NET store name to the library's name string: StoreName.Root becomes "Root" and
    /// StoreName.CertificateAuthority becomes "CA". Any other name, such as StoreName.My, throws
    /// ArgumentException before the library is called.
    /// </summary>
    private void OpenStore(StoreName storeName, StoreLocation storeLocation)
    {
        string storeNameStr;
        switch (storeName)
        {
            case StoreName.CertificateAuthority:
                storeNameStr = "CA";
                break;

            case StoreName.Root:
                storeNameStr = "Root";
                break;

            default:
                throw new ArgumentException($"Неподдерживаемый тип  хранилиа {storeName}");
        }

        _store = _ixdeTro.IxdeTroCertificateOperations.OpenStore(storeLocation, storeNameStr);
    }

    /// <summary>
    /// Выводит список отпечатков сертификатов
    /// </summary>
    public List<string> GetCertThumbs()
    {
        if (_store == null)
            throw new ArgumentException("_store");

        var list = new List<string>();

        foreach (var cert in _store.GetAllCertificates())
        {
            // Each certificate from the enumeration is disposed right after its thumbprint is
            // read, so only the strings outlive the loop.
            using (cert)
                list.Add(cert.Thumbprint);
        }

        return list;
    }

    /// <summary>
    /// Проверяет наличие / отсутствие сертификата в хранилище
    /// </summary>
    public bool CertExists()
    {
        if (_store == null)
            throw new ArgumentException("_store");

        if (_cert == null)
            throw new ArgumentException("_cert");

        bool exists;
        try
        {
            using (var storeCert = _store.FindByThumb(_cert!.Thumbprint))
            {
                exists = storeCert != null;
            }
        }
        catch (IxdeTroException e)
        {
            _logger.LogInformation(e.ErrorCode.ToString());
            // The library reports some failed lookups as exceptions. An invalid chain or a
            // not-found code counts as absent, while every other error code propagates after being
            // logged.
            if (e.ErrorCode == ErrorCodes.CertChainInvalid ||
                e.ErrorCode == ErrorCodes.CAPI_CertNotFound)
            {
                exists = false;
            }
            else
                throw;
        }

        _logger.LogInformation(exists
            ? "Сертификат " + _cert.Thumbprint + " найден в хранилище."
            : "Сертификат " + _cert.Thumbprint + " не найден в хранилище.");
        return exists;
    }

    /// <summary>
    /// Добавляет сертификат в хранилище
    /// </summary>
    public void AddCert()
    {
        if (_store == null)
            throw new ArgumentException("_store");

        if (_cert == null)
            throw new ArgumentException("_cert");
        
        // Success is not checked here; CertificateManagementService confirms it with a later
        // CertExists call.
        _store.Add(_cert);
        _logger.LogInformation("Осуществлена попытка добавить сертификат " +
                               _cert.Thumbprint + " в хранилище.");
    }

    public string GetThumb()
    {
        if(_cert == null)
            throw new ArgumentException("_cert");
        return _cert.Thumbprint;
    }

    /// <summary>
    /// Only the certificate is disposed; the store object is left as is.
    /// </summary>
    public void Dispose()
    {
        _cert?.Dispose();
    }
}
