/*
 * Signals that encrypted data carries a format version above CryptoVersion; CryptographyHelper
 * raises it when reading the leading version number before decryption.
 */
using System;

namespace ZenbeTra.Cryptography;

public class CryptoUnsupportedVersionException : Exception
{
    /// <summary>
    /// The message reports both numbers, for example supported version 1 against data version 2.
    /// </summary>
    public CryptoUnsupportedVersionException(int version) : base(
        $"The encryption version used on the data is higher than the version supported by the application. " +
        $"Maximum supported version: {CryptographyHelper.CryptoVersion}. " +
        $"Encrypted data version: {version}")
    { }
}
