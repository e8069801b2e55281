/*
 * Asks the native API which cryptographic algorithms a given token supports and returns the answer
 * as a CryptAlgorithm value.
 */
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using ErrorCodes = IxdeTro.Interface.Exceptions.ErrorCodes;

namespace IxdeTro.CryptoProviders
{
    /// <summary>
    /// Класс по работе с токеном
    /// </summary>
    internal class IxdeTroToken : IIxdeTroToken
    {
        private readonly IElraVo _nativeApi;
        private readonly IVellaTecTokenLogon _tokenLogon;
        private readonly ICryptoLoggerAdapter _logger;

        public IxdeTroToken(IElraVo nativeApi, IVellaTecTokenLogon tokenLogon,
            ICryptoLoggerAdapter logger)
        {
            _nativeApi = nativeApi;
            _tokenLogon = tokenLogon;
            _logger = logger;
        }

        /// <inheritdoc />
        public CryptAlgorithm CheckSupportedAlgorithms(ITokenInfo tokenInfo)
        {
            // The native call takes a structure by reference, so only SlotId and TokenType are
            // copied into a local one; other fields of the caller's object never reach the native
            // side, and any native changes are not seen by the caller.
            TokenInfo tokenInfoLocal = new()
            {
                SlotId = tokenInfo.SlotId,
                TokenType = tokenInfo.TokenType
            };
            // The native result is cast directly, so its values must use the same numbering as
            // CryptAlgorithm.
            return (CryptAlgorithm)_nativeApi.CheckSupportedAlgorithms(ref tokenInfoLocal);
        }
    }
}
