/*
 * Implements the encryption provider contract as a pass-through: Encrypt and Decrypt both return
 * their input unchanged.
 */
namespace BrisaLio.Core.Configuration {

    public class XDefaultConfigurationEncryptionProvider : IXConfigurationEncryptionProvider {

        public string Encrypt(string valueToEncrypt) {
            return valueToEncrypt;
        }

        public string Decrypt(string valueToDecrypt) {
            return valueToDecrypt;
        }
    }
}
