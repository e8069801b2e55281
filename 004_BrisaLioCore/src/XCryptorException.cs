using System;

namespace BrisaLio.Core
{
    /// <summary>Thrown by XCryptor when a value cannot be decrypted.</summary>
    public class XCryptorException : Exception
    {
        public XCryptorException(string message) : base(message) { }
    }
}
