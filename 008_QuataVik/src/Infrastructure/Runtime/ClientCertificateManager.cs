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
