using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace QuataVik.Infrastructure.Runtime;

/// <summary>
/// Decrypts values that the server encrypted for this device with its client certificate's public
/// key (the S3 keys of the external data profiles).
/// </summary>
public static class ClientCertificateManager
{
    private const string CertificateFileName = "client-certificate.pfx";
    private static readonly SemaphoreSlim Gate = new(1, 1);

    /// <summary>
    /// The device's client certificate: loaded from the app data folder when one for this device is
    /// there, else a new self-signed RSA certificate for the device, stored there with its key.
    /// </summary>
    public static async Task<X509Certificate2> GetOrCreateClientCertificate(Guid idDevice)
    {
        await Gate.WaitAsync().ConfigureAwait(false);
        try
        {
            var path = CertificatePath();
            var subject = "CN=" + idDevice.ToString("D");
            if (File.Exists(path))
            {
                var existing = X509CertificateLoader.LoadPkcs12FromFile(path, null, X509KeyStorageFlags.Exportable);
                if (existing.Subject == subject && existing.NotAfter > DateTime.Now && existing.HasPrivateKey)
                {
                    return existing;
                }

                existing.Dispose();
            }

            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest(subject, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.DataEncipherment, true));
            using var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
            var pfx = created.Export(X509ContentType.Pfx);
            await File.WriteAllBytesAsync(path, pfx).ConfigureAwait(false);
            return X509CertificateLoader.LoadPkcs12(pfx, null, X509KeyStorageFlags.Exportable);
        }
        finally
        {
            Gate.Release();
        }
    }

    /// <summary>The certificate without its key, as PEM.</summary>
    public static string ExportPublicCertificatePem(X509Certificate2 certificate) => certificate.ExportCertificatePem();

    /// <summary>Removes the stored certificate; true when there was one.</summary>
    public static async Task<bool> DeleteClientCertificate()
    {
        await Gate.WaitAsync().ConfigureAwait(false);
        try
        {
            var path = CertificatePath();
            if (!File.Exists(path))
            {
                return false;
            }

            File.Delete(path);
            return true;
        }
        finally
        {
            Gate.Release();
        }
    }

    private static string CertificatePath() => Path.Combine(AppPathResolver.GetAppDataRoot(), CertificateFileName);

    /// <summary>
    /// Base64 RSA cipher text to the UTF-8 text it holds; null when the certificate has no private
    /// key or the value does not decrypt. An empty value stays empty.
    /// </summary>
    public static string? DecryptString(X509Certificate2? certificate, string? cipherText)
    {
        if (string.IsNullOrEmpty(cipherText))
        {
            return string.Empty;
        }

        using var rsa = certificate?.GetRSAPrivateKey();
        if (rsa is null)
        {
            return null;
        }

        byte[] data;
        try
        {
            data = Convert.FromBase64String(cipherText.Trim());
        }
        catch (FormatException)
        {
            return null;
        }

        foreach (var padding in new[] { RSAEncryptionPadding.OaepSHA256, RSAEncryptionPadding.OaepSHA1, RSAEncryptionPadding.Pkcs1 })
        {
            try
            {
                return Encoding.UTF8.GetString(rsa.Decrypt(data, padding));
            }
            catch (CryptographicException)
            {
                // Try the next padding.
            }
        }

        return null;
    }
}
