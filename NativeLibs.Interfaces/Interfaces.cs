using System;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.Handles;

namespace NativeLibs.Interfaces
{
    /// <summary>Release calls of the native library, used by the safe handles.</summary>
    public interface ITxNativeDestroyApi
    {
        void CertFreeCertificateContext(IntPtr handle);
        void CertCloseStore(IntPtr handle, uint dwFlags);
        bool CryptReleaseContext(IntPtr hCryptProv, uint dwFlags);
        bool CryptDestroyHash(IntPtr handle);
        bool CryptMsgClose(IntPtr handle);
        void CertFreeCertificateChainEngine(IntPtr handle);
        void CertFreeCertificateChain(IntPtr handle);
        bool CryptDestroyKey(IntPtr handle);
        SafeCertContextHandle CertDuplicateCertificateContext(IntPtr pCertContext);
    }

    /// <summary>Start of the native library for the process; Dispose ends it.</summary>
    public interface IVellaTecLibInit : IDisposable
    {
    }

    /// <summary>PIN entry handed to the native calls that may open a token.</summary>
    public interface IVellaTecTokenLogon
    {
        CryptoNativeDelegate.OnPinRequestCallback FuncPinRequest { get; }
    }
}
