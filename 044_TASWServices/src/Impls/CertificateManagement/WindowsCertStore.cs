/*
 * Implements the certificate store interface with the .NET X509Store and X509Certificate2 types.
 * Open or OpenForCert must run first to set _store, and OpenForCert also decodes the base64 text
 * into _cert. The other methods use these fields and throw a plain Exception when they are unset.
 * Dispose releases both the certificate and the store.
 */
using TA.SW.Abstractions.Services.CertificateManagement;
using Microsoft.Extensions.Logging;
using System.Security.Cryptography.X509Certificates;

namespace TA.SW.Services.Impls.CertificateManagement;

public class WindowsCertStore : ICertificateStore, IDisposable
{
    private readonly ILogger<WindowsCertStore> _logger;
    private X509Store _store = null!;
    private X509Certificate2 _cert = null!;

    public WindowsCertStore(ILogger<WindowsCertStore> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Открывает хранилище сертификатов
    /// </summary>
    public void Open(StoreName storeName, OpenFlags openFlags,
        StoreLocation storeLocation = StoreLocation.CurrentUser)
    {
        OpenStore(storeName, openFlags, storeLocation);
    }

    /// <summary>
    /// Открывает хранилище сертификатов для конкретного сертификата по base64 строке 
    /// </summary>
    public void OpenForCert(StoreName storeName, OpenFlags openFlags,
        string certificateBase64 = "", StoreLocation storeLocation = StoreLocation.CurrentUser)
    {
        OpenStore(storeName, openFlags, storeLocation);

        // The base64 text is decoded into raw certificate bytes; text that is not valid base64
        // makes Convert.FromBase64String throw FormatException.
        _cert = new X509Certificate2(Convert.FromBase64String(certificateBase64));
    }

    private void OpenStore(StoreName storeName, OpenFlags openFlags, StoreLocation storeLocation)
    {
        _store = new X509Store(storeName, storeLocation);
        // The store is opened with the caller's flags, so adding a certificate needs ReadWrite.
        // The service's install path passes ReadWrite, while listing opens ReadOnly.
        _store.Open(openFlags);
    }

    /// <summary>
    /// Выводит список отпечатков сертификатов
    /// </summary>
    public List<string> GetCertThumbs()
    {
        var list = new List<string>();
        if (_store == null)
            throw new Exception("_store");

        foreach (var cert in _store.Certificates)
        {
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
            throw new Exception("_store");

        if (_cert == null)
            throw new Exception("_cert");

        // validOnly is false, so expired or untrusted certificates still match; any match on the
        // thumbprint counts as present.
        var isFound = _store.Certificates.Find(X509FindType.FindByThumbprint, _cert.Thumbprint, false)
            .Count > 0;

        _logger.LogInformation(isFound
            ? "Сертификат " + _cert.Thumbprint + " найден в хранилище."
            : "Сертификат " + _cert.Thumbprint + " не найден в хранилище.");
        return isFound;
    }

    /// <summary>
    /// Добавляет сертификат в хранилище
    /// </summary>
    public void AddCert()
    {
        if (_store == null)
            throw new Exception("_store");

        if (_cert == null)
            throw new Exception("_cert");

        // Success is confirmed separately by the service's follow-up CertExists call.
        _store.Add(_cert);
        _logger.LogInformation("Осуществлена попытка добавить сертификат " +
                               _cert.Thumbprint + " в хранилище.");
    }

    public string GetThumb()
    {
        if(_cert == null)
            throw new Exception("_cert");
        return _cert.Thumbprint;
    }

    public void Dispose()
    {
        _cert?.Dispose();
        _store?.Dispose();
    }
}
