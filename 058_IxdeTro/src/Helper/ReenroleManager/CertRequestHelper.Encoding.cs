using System;
using NativeLibs.Interfaces;
using IxdeTro.Interface.Base;

namespace IxdeTro.Helper.ReenroleManager
{
    internal static partial class CertRequestHelper
    {
        // The request builder names the encoding by the enum; these forward to the int forms.
        internal static byte[] CryptEncodeObject(this IElraVo cryptoNativeApi, CertEncodingType dwCertEncodingType, int lpszStructType, IntPtr pvStructInfo, string csErrorMessage, ICryptoLoggerAdapter logger) =>
            CryptEncodeObject(cryptoNativeApi, (int)dwCertEncodingType, lpszStructType, pvStructInfo, csErrorMessage, logger);

        internal static byte[] CryptEncodeObject(this IElraVo cryptoNativeApi, CertEncodingType dwCertEncodingType, string lpszStructType, IntPtr pvStructInfo, string csErrorMessage, ICryptoLoggerAdapter logger) =>
            CryptEncodeObject(cryptoNativeApi, (int)dwCertEncodingType, lpszStructType, pvStructInfo, csErrorMessage, logger);
    }
}
