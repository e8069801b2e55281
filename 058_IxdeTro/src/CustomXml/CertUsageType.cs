using System.IO;
using System.Security.Cryptography.Xml;
// ReSharper disable UnusedParameter.Compiler
#pragma warning disable CS0219 
#pragma warning disable CS8632
#pragma warning disable CS8600
#pragma warning disable CS8602
#pragma warning disable CS8603

namespace IxdeTro.CustomXml
{
  /// <summary>
  /// Specifies how the certificate will be used.
  /// </summary>
  internal enum CertUsageType
  {
    /// <summary>
    ///   Certificate is used to verify a signed XML document.
    /// </summary>
    Verification = 0,
    /// <summary>
    ///   Certificate is used to decrypt an encrypted XML document.
    /// </summary>
    Decryption = 1,
  }

  /// <summary>
  /// Decrypts a single encrypted payload, given its method and key information, and returns the
  /// plaintext as a stream.
  /// </summary>
  internal interface IRelDecryptor
  {
    /// <summary>
    ///   Decrypts the specified encrypted data.
    /// </summary>
    /// <param name="encryptionMethod">
    ///   EncryptionMethod to be used to decrypt encrypted data.
    /// </param>
    /// <param name="keyInfo">Key information for decryption.</param>
    /// <param name="toDecrypt">
    ///   Encrypted data to decrypt.
    /// </param>
    /// <returns>
    ///   Decrypted data.
    /// </returns>
    Stream Decrypt(EncryptionMethod encryptionMethod, KeyInfo keyInfo, Stream toDecrypt);
  }
}
