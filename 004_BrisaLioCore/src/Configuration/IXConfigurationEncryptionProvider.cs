/*
 * Declares a pluggable encryptor and decryptor for configuration string values.
 */
namespace BrisaLio.Core.Configuration
{
    public interface IXConfigurationEncryptionProvider
    {
        string Encrypt(string valueToEncrypt);

        string Decrypt(string valueToDecrypt);
    }
}
