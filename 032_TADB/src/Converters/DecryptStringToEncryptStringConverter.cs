/*
 * Entity Framework Core value converter that stores string properties encrypted and hands them
 * back decrypted when read.
 */
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

using Helpers.Encryption;

namespace TA.DB.Converters;

public class DecryptStringToEncryptStringConverter : ValueConverter<string, string>
{
    /// <summary>
    /// The first lambda runs on writes to the database and the second on reads.
    /// </summary>
    public DecryptStringToEncryptStringConverter()
        : base(q => PasswordEncryptor.Encrypt(q),
               q => PasswordEncryptor.Decrypt(q))
    {}
}
