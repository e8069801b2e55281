/*
 * Extension methods that map between the processor DTO enums and the crypto library enums, one
 * member at a time. Any value without an explicit case throws ArgumentOutOfRangeException instead
 * of being mapped silently.
 */
using System;
using Processor.Interfaces.DTO.Enums;
using IxdeTro.Interface.Enums;

namespace TA.IxdeTro.Integration.Support
{
    public static class DataConverter
    {
        /// <summary>
        /// Only Base64 and Base16 are mapped; every other encoding throws.
        /// </summary>
        public static CryptType Convert(this EncodingType input)
        {
            return input switch
            {
                EncodingType.Base64 => CryptType.Base64,
                EncodingType.Base16 => CryptType.Base16,
                _ => throw new ArgumentOutOfRangeException(nameof(input), input,
                    $"Не указан тип кодировки данных для конвертации [{input}]")
            };
        }
        
        /// <summary>
        /// Maps exactly three GOST members.
        /// </summary>
        public static CryptAlgorithm Convert(this CryptoAlgorithmType input)
        {
            return input switch
            {
                CryptoAlgorithmType.Gost2001 => CryptAlgorithm.Gost2001,
                CryptoAlgorithmType.Gost2012_256 => CryptAlgorithm.Gost2012_256,
                CryptoAlgorithmType.Gost2012_512 => CryptAlgorithm.Gost2012_512,
                _ => throw new ArgumentOutOfRangeException(nameof(input), input,
                    $"Не указан тип алгоритма данных для конвертации [{input}]") 
            };
        }

        /// <summary>
        /// The reverse mapping. A value not equal to one of the three listed members throws, which
        /// can happen if a raw library result such as GetCryptAlgorithm's is passed in without
        /// being narrowed first.
        /// </summary>
        public static CryptoAlgorithmType Convert(this CryptAlgorithm input)
        {
            return input switch
            {
                CryptAlgorithm.Gost2001 => CryptoAlgorithmType.Gost2001,
                CryptAlgorithm.Gost2012_256 => CryptoAlgorithmType.Gost2012_256,
                CryptAlgorithm.Gost2012_512 => CryptoAlgorithmType.Gost2012_512,
                _ => throw new ArgumentOutOfRangeException(nameof(input), input,
                    $"Не указан тип алгоритма данных для конвертации [{input}]") 
            };
        }
    }
}
