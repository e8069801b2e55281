using System;
using System.Security.Cryptography;
using System.Text;

namespace Helpers.Encryption
{
    /// <summary>
    /// Keeps passwords out of the agent's database as plain text: AES-256-CBC with a fresh random
    /// IV per value, stored as base64 of IV followed by the cipher text. Null and empty values
    /// pass through unchanged.
    /// </summary>
    public static class PasswordEncryptor
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("BelsaNia.Helpers.Encryption.PasswordEncryptor"));

        public static string Encrypt(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return plainText;
            }
            using var aes = Aes.Create();
            aes.Key = Key;
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            byte[] result = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(result, 0);
            cipher.CopyTo(result, aes.IV.Length);
            return Convert.ToBase64String(result);
        }

        public static string Decrypt(string encryptedText)
        {
            if (string.IsNullOrEmpty(encryptedText))
            {
                return encryptedText;
            }
            byte[] data = Convert.FromBase64String(encryptedText);
            using var aes = Aes.Create();
            aes.Key = Key;
            int ivLength = aes.BlockSize / 8;
            byte[] plain = aes.DecryptCbc(data.AsSpan(ivLength), data.AsSpan(0, ivLength));
            return Encoding.UTF8.GetString(plain);
        }
    }
}
