/*
 * The parameterless constructor uses a fixed Russian message saying the license key is invalid;
 * the other constructor takes any message.
 */
using System;

namespace TA.SW.Abstractions.Exceptions.Crypto
{
    public class LicenseKeyNotValidException : Exception
    {
        public LicenseKeyNotValidException()
            : base("Лицензионный ключ для КриптоПро не валиден!") { }

        public LicenseKeyNotValidException(string message)
            : base(message) { }
    }
}
