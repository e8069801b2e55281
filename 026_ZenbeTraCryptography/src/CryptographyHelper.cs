using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZenbeTra.Cryptography;

/// <summary>
/// A set of cryptographic AES helper methods.
/// </summary>
public class CryptographyHelper
{
    private const string MASTER_KEY = "REPLACE_WITH_MASTER_KEY";
    private const int CRYPTO_ITERATIONS = 1524;
    private const int KEY_SIZE = 32;
    /// <summary>
    /// Written as the first four bytes of every output. Split rejects data whose version is higher.
    /// </summary>
    internal const int CryptoVersion = 1;

    /// <summary>
    /// Encrypts the string with the given salt and password.
    /// </summary>
    /// <param name="salt">An entropy value for the cryptography.</param>
    /// <param name="password">The pepper password value for the cryptography.</param>
    /// <param name="data">The data to encrypt.</param>
    /// <returns>Returns the encrypted data as a byte array.</returns>
    public static byte[] EncryptString(byte[] salt, byte[] password, string data)
    {
        // A null string throws here, unlike Encrypt, which returns null for null data.
        var array = Encoding.UTF8.GetBytes(data);
        return Encrypt(salt, password, array);
    }

    /// <summary>
    /// Decrypts the byte array with the given salt and password.
    /// </summary>
    /// <param name="salt">An entropy value for the cryptography.</param>
    /// <param name="password">The pepper password value for the cryptography.</param>
    /// <param name="data">The data to decrypt.</param>
    /// <returns>Returns the decrypted string.</returns>
    public static string DecryptString(byte[] salt, byte[] password, byte[] data)
    {
        byte[] array = Decrypt(salt, password, data);
        return Encoding.UTF8.GetString(array);
    }

    /// <summary>
    /// Encrypts the byte array with the given salt and password.
    /// </summary>
    /// <param name="salt">An entropy value for the cryptography.</param>
    /// <param name="password">The pepper password value for the cryptography.</param>
    /// <param name="data">The data to encrypt.</param>
    /// <returns>Returns the encrypted data as a byte array.</returns>
    public static byte[] Encrypt(byte[] salt, byte[] password, byte[] data)
    {
        // Null passes through as null so cleared values round-trip. An empty array still yields
        // one full 16-byte padded block.
        if (data == null)
            return null;

        using (var aesManaged = new AesCryptoServiceProvider())
        {
            aesManaged.Key = GenerateKey(salt, password);
            // A fresh IV for every call makes the same value encrypt differently each time. Merge
            // stores it so Decrypt can read it back.
            aesManaged.GenerateIV();

            using (var encryptor = aesManaged.CreateEncryptor(aesManaged.Key, aesManaged.IV))
            {
                var encrypted = Transform(encryptor, data);
                return Merge(aesManaged.IV, encrypted);
            }
        }
    }

    /// <summary>
    /// Decrypts the byte array with the given salt and password.
    /// </summary>
    /// <param name="salt">An entropy value for the cryptography.</param>
    /// <param name="password">The pepper password value for the cryptography.</param>
    /// <param name="data">The data to decrypt.</param>
    /// <returns>Returns the decrypted data as a byte array.</returns>
    public static byte[] Decrypt(byte[] salt, byte[] password, byte[] data)
    {
        if (data == null)
            return null;

        var (iv, cipher) = Split(data);

        using (var aesManaged = new AesCryptoServiceProvider())
        {
            aesManaged.Key = GenerateKey(salt, password);
            aesManaged.IV = iv;

            using (var decryptor = aesManaged.CreateDecryptor(aesManaged.Key, aesManaged.IV))
                return Transform(decryptor, cipher);
        }
    }

    private static byte[] Transform(ICryptoTransform transformer, byte[] data)
    {
        using (var decryptedStream = new MemoryStream())
        {
            // The CryptoStream must be disposed before ToArray so its final padded block is
            // flushed.
            using (var cryptoStream = new CryptoStream(decryptedStream, transformer, CryptoStreamMode.Write))
                cryptoStream.Write(data);
            return decryptedStream.ToArray();
        }
    }

    private static byte[] GenerateKey(byte[] salt, byte[] password)
    {
        // PBKDF2 over the master key and instance salt gives 32 bytes. These key an HMAC-SHA256 of
        // the password, and the 32-byte hash is the AES-256 key.
        using (var protocol = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(MASTER_KEY), salt, CRYPTO_ITERATIONS))
        using (var hmac = new HMACSHA256(protocol.GetBytes(KEY_SIZE)))
            return hmac.ComputeHash(password);
    }

    private static byte[] Merge(byte[] iv, byte[] cyphertext)
    {
        using (var stream = new MemoryStream())
        {
            using (var writer = new BinaryWriter(stream))
            {
                // Layout: int32 version, int32 IV length, IV, int32 cipher length, cipher.
                // Example: a 16-byte IV and 32-byte cipher give 4+4+16+4+32 = 60 bytes.
                writer.Write(CryptoVersion);
                writer.Write(iv.Length);
                writer.Write(iv);
                writer.Write(cyphertext.Length);
                writer.Write(cyphertext);
            }

            return stream.ToArray();
        }
    }

    private static (byte[] iv, byte[] cyphertext) Split(byte[] data)
    {
        using (var inputStream = new MemoryStream(data))
        using (var reader = new BinaryReader(inputStream))
        {
            var version = reader.ReadInt32();
            // Equal or older versions are read with the current layout. Only newer ones are
            // rejected.
            if (version > CryptoVersion)
                throw new CryptoUnsupportedVersionException(version);

            var nonceLength = reader.ReadInt32();
            var nonce = reader.ReadBytes(nonceLength);
            var cipherLength = reader.ReadInt32();
            var cipher = reader.ReadBytes(cipherLength);
            return (nonce, cipher);
        }
    }
}
