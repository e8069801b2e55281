/*
 * A parameterless exception with a fixed Russian message saying that no crypto provider was found.
 */
using System;

namespace TA.SW.Abstractions.Exceptions.Crypto
{
    public class CryptoProviderNotFoundException : Exception
    {
        public CryptoProviderNotFoundException() : base($"Не удалось обработать запрос. КриптоПровайдер не найден!") { }
    }
}
