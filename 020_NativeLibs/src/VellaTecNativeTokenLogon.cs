/*
 * Adapts the native PIN-request callback to a managed logon handler. When the native side asks for
 * a PIN, the callback reads the request structure from its pointer. It turns each certificate
 * pointer into an ICertInfo, passes the request to the handler and writes the returned PIN into
 * the native buffer. If no handler is given, FuncPinRequest stays null.
 */
using System;

using NativeLibs;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using static NativeLibs.Interfaces.CommonObject.CryptoNativeDelegate;

using IxdeTro.Interface.Support.CertInfo;
using IxdeTro.Interface.Base;
using System.Runtime.InteropServices;

namespace NativeLibs
{
    internal class VellaTecNativeTokenLogon : IVellaTecTokenLogon
    {
        public OnPinRequestCallback FuncPinRequest { get; }

        public VellaTecNativeTokenLogon(
            ICrossCryptoTokenLogon crossCryptoLogon,
            Func<IntPtr, ICertInfo> createInfo)
        {
            if (crossCryptoLogon is null)
                return;

            FuncPinRequest = new OnPinRequestCallback((_, pParamsPtr, psPin) =>
            {
                var params_ = Marshal.PtrToStructure<PinRequestParams>(pParamsPtr);
                var infos = new System.Collections.Generic.List<ICertInfo>();

                // Without a createInfo factory, the handler receives an empty certificate list.
                if (createInfo != null)
                {
                    for (var i = 0; i < params_.nCertsCount; i++)
                    {
                        // Pointers are laid out back to back, so with 8-byte pointers the
                        // certificate at index 2 is read at offset 16.
                        var ptrCert = Marshal.ReadIntPtr(params_.pCerts, (i * Marshal.SizeOf(params_.pCerts)));
                        infos.Add(createInfo(ptrCert));
                    }
                }

                var requestParams = new RequestParams
                {
                    Type = CastTokenType(params_.nTokenType),
                    Certificates = infos,
                    WrongLastInput = params_.bWrongLastInput,
                    MaxPinLen = params_.nMaxPinLen,
                    InputTryLeft = params_.nInputTryLeft,
                    MaxTryCount = params_.nMaxTryCount,
                };

                var requestResult = crossCryptoLogon.OnPinCodeRequest(requestParams);

                if (requestResult.InputSuccess)
                {
                    // A PIN longer than the native maximum throws; for example, a 9-character PIN
                    // with MaxPinLen 8.
                    if (requestResult.PinCode.Length > requestParams.MaxPinLen)
                        throw new ArgumentOutOfRangeException();

                    psPin.Insert(0, requestResult.PinCode);
                }

                // On a failed or cancelled input, psPin is left untouched and false goes back to
                // the native caller.
                return requestResult.InputSuccess;
            });
        }

        /// <summary>
        /// The enum is converted by numeric value, so both token type enums must keep matching
        /// numbers.
        /// </summary>
        private static IxdeTro.Interface.Base.TokenType CastTokenType(CryptoNativeDelegate.TokenType tokenType)
            => (IxdeTro.Interface.Base.TokenType)tokenType;
    }
}
