using System;
using System.Runtime.InteropServices;
using System.Text;

namespace NativeLibs.Interfaces.CommonObject
{
    /// <summary>Callbacks the native library calls, and the data it hands to them.</summary>
    public static class CryptoNativeDelegate
    {
        /// <summary>A log line of the native library: level 0 (trace) to 5 (critical), UTF-8 text.</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void WriteLogCallback(IntPtr context, int nLogLevel, IntPtr message);

        /// <summary>Asks for a token PIN; writes it into psPin and returns whether one was given.</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool OnPinRequestCallback(IntPtr context, IntPtr pParams,
            [MarshalAs(UnmanagedType.LPStr)] StringBuilder psPin);

        public enum TokenType : uint
        {
            Unknown = 0,
            RuToken = 1,
            JaCarta = 2,
            VipNet_ruTOKEN = 3
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PinRequestParams
        {
            public TokenType nTokenType;
            public IntPtr pCerts;
            public uint nCertsCount;
            public bool bWrongLastInput;
            public uint nMaxPinLen;
            public uint nInputTryLeft;
            public uint nMaxTryCount;
        }
    }
}
