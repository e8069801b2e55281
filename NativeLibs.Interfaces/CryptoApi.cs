using System;
using System.Runtime.InteropServices;
using System.Text;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.Enums;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using CommonStructure = NativeLibs.Interfaces.CommonObject.CommonStructure;

namespace NativeLibs.General
{
    /// <summary>
    /// Exports of the native crypto provider library (CryptoAPI-style calls plus the library's own
    /// token and start-up calls). Strings are passed as UTF-8 (ANSI) unless marked otherwise.
    /// </summary>
    public static class CryptoApi
    {
        /// <summary>File name of the native library (lib&lt;name&gt;.so on Linux).</summary>
        public const string LibName = "txcryptoapi";

        [DllImport(LibName, EntryPoint = "Tx_GetLastError")]
        public static extern int GetLastError();

        [DllImport(LibName)]
        public static extern bool Tx_CryptoInitialized();

        [DllImport(LibName, CharSet = CharSet.Ansi)]
        public static extern bool Tx_InitializeCrypto(string configPath, IntPtr reserved,
            CryptoNativeDelegate.WriteLogCallback writeLog, IntPtr logContext, bool forceInitializeCryptoApi);

        [DllImport(LibName)]
        public static extern void Tx_DeinitializeCrypto();

        [DllImport(LibName, SetLastError = true)]
        public static extern SafeCertContextHandle CertDuplicateCertificateContext(IntPtr pCertContext);

        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertFreeCertificateContext(IntPtr p0);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertCloseStore(IntPtr p0, uint p1);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptReleaseContext(IntPtr p0, uint p1);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptDestroyHash(IntPtr p0);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgClose(IntPtr p0);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertFreeCertificateChainEngine(IntPtr p0);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertFreeCertificateChain(IntPtr p0);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptDestroyKey(IntPtr p0);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptCreateHash(SafeCryptProvHandle p0, int p1, SafeKeyHandle p2, CryptCreateHashFlags p3, out SafeHashHandle p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptSignHash(SafeHashHandle p0, CryptKeySpec p1, string p2, CryptSignAndVerifyHashFlags p3, byte[] p4, ref int p5);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertGetIntendedKeyUsage(int p0, IntPtr p1, ref byte p2, int p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertGetCertificateChain(IntPtr p0, SafeCertContextHandle p1, IntPtr p2, IntPtr p3, ref CommonStructure.CERT_CHAIN_PARA p4, uint p5, IntPtr p6, ref ChainContextHandle p7, CryptoNativeDelegate.OnPinRequestCallback p8, IntPtr p9);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertGetCertificateChain(IntPtr p0, IntPtr p1, ref IntPtr p2, IntPtr p3, ref CommonStructure.CERT_CHAIN_PARA p4, uint p5, IntPtr p6, out ChainContextHandle p7, CryptoNativeDelegate.OnPinRequestCallback p8, IntPtr p9);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertCreateCertificateChainEngine(ref CommonStructure.CERT_CHAIN_ENGINE_CONFIG p0, ref ChainEngineHandle p1);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr CertOpenStore(int p0, uint p1, IntPtr p2, uint p3, byte[] p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern StoreHandle CertOpenStore(int p0, uint p1, IntPtr p2, uint p3, IntPtr p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr CertOpenSystemStore(IntPtr p0, string p1);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr CertEnumCertificatesInStore(IntPtr p0, IntPtr p1);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGetHashParam(SafeHashHandle p0, CryptHashProperty p1, out int p2, ref int p3, int p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern unsafe bool CryptGetHashParam(SafeHashHandle p0, CryptHashProperty p1, byte* p2, ref int p3, int p4);

        public static unsafe bool CryptGetHashParam(SafeHashHandle hHash, CryptHashProperty dwParam, Span<byte> pbData, ref int pdwDataLen, int dwFlags)
        {
            fixed (byte* ptr = pbData)
                return CryptGetHashParam(hHash, dwParam, pbData.IsEmpty ? null : ptr, ref pdwDataLen, dwFlags);
        }
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptImportPublicKeyInfo(SafeCryptProvHandle p0, int p1, IntPtr p2, out SafeKeyHandle p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptImportKey(SafeCryptProvHandle p0, byte[] p1, int p2, SafeKeyHandle p3, int p4, out SafeKeyHandle p5);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptVerifySignature(SafeHashHandle p0, byte[] p1, int p2, SafeKeyHandle p3, string p4, CryptSignAndVerifyHashFlags p5);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptExportKey(SafeKeyHandle p0, SafeKeyHandle p1, CryptExportKeyBlobType p2, CryptExportKeyTypes p3, byte[] p4, ref int p5);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern unsafe bool CertFindCertificateInStore(StoreHandle p0, CertFindType p1, void* p2, ref SafeCertContextHandle p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCertContextHandle CertFindCertificateInStore(StoreHandle p0, int p1, int p2, int p3, IntPtr p4, IntPtr p5);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptEncodeObject(int p0, string p1, IntPtr p2, byte[] p3, ref int p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptEncodeObject(int p0, string p1, IntPtr p2, byte[] p3, ref uint p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptEncodeObject(int p0, int p1, IntPtr p2, byte[] p3, ref int p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptEncodeObject(int p0, int p1, IntPtr p2, byte[] p3, ref uint p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCertContextHandle CertCreateCertificateContext(CertEncodingType p0, byte[] p1, int p2);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertAddCertificateContextToStore(IntPtr p0, IntPtr p1, int p2, ref IntPtr p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertAddCertificateContextToStore(IntPtr p0, IntPtr p1, int p2, IntPtr p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptAcquireCertificatePrivateKey(SafeCertContextHandle p0, CryptAcquireCertificatePrivateKeyFlags p1, IntPtr p2, out IntPtr p3, out CryptKeySpec p4, out bool p5, CryptoNativeDelegate.OnPinRequestCallback p6, IntPtr p7);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptAcquireCertificatePrivateKey(IntPtr p0, int p1, IntPtr p2, ref SafeCryptProvHandle p3, ref uint p4, ref bool p5, CryptoNativeDelegate.OnPinRequestCallback p6, IntPtr p7);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptHashData(SafeHashHandle p0, byte[] p1, int p2, int p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern int CryptMsgCalculateEncodedLength(int p0, int p1, int p2, ref CommonStructure.CMSG_SIGNED_ENCODE_INFO p3, string p4, int p5);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCryptMsgHandle CryptMsgOpenToEncode(uint p0, uint p1, uint p2, ref CommonStructure.CMSG_ENVELOPED_ENCODE_INFO p3, string p4, ref CommonStructure.CMSG_STREAM_INFO p5);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCryptMsgHandle CryptMsgOpenToEncode(uint p0, uint p1, CryptMsgParamType p2, ref CommonStructure.CMSG_SIGNED_ENCODE_INFO p3, string p4, ref CommonStructure.CMSG_STREAM_INFO p5);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCryptMsgHandle CryptMsgOpenToEncode(uint p0, uint p1, uint p2, ref CommonStructure.CMSG_SIGNED_ENCODE_INFO p3, string p4, ref CommonStructure.CMSG_STREAM_INFO p5);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCryptMsgHandle CryptMsgOpenToEncode(uint p0, uint p1, uint p2, ref CommonStructure.CMSG_SIGNED_ENCODE_INFO p3, string p4, IntPtr p5);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgUpdate(SafeCryptMsgHandle p0, byte[] p1, int p2, bool p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgUpdate(SafeCryptMsgHandle p0, IntPtr p1, int p2, bool p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgGetParam(SafeCryptMsgHandle p0, CryptMsgParamType p1, int p2, out CryptMsgType p3, ref int p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgGetParam(SafeCryptMsgHandle p0, CryptMsgParamType p1, int p2, IntPtr p3, ref int p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgGetParam(SafeCryptMsgHandle p0, CryptMsgParamType p1, int p2, IntPtr p3, ref ulong p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgGetParam(SafeCryptMsgHandle p0, CryptMsgParamType p1, int p2, byte[] p3, ref int p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgGetParam(SafeCryptMsgHandle p0, CryptMsgParamType p1, int p2, out int p3, ref int p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptEncryptMessage(ref CommonStructure.CRYPT_ENCRYPT_MESSAGE_PARA p0, int p1, IntPtr[] p2, byte[] p3, int p4, byte[] p5, ref int p6);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptDecryptMessage(ref CommonStructure.CRYPT_DECRYPT_MESSAGE_PARA p0, byte[] p1, int p2, byte[] p3, ref int p4, IntPtr p5);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCryptMsgHandle CryptMsgOpenToDecode(MsgEncodingType p0, uint p1, uint p2, IntPtr p3, IntPtr p4, ref CommonStructure.CMSG_STREAM_INFO p5, CryptoNativeDelegate.OnPinRequestCallback p6, IntPtr p7);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCryptMsgHandle CryptMsgOpenToDecode(MsgEncodingType p0, uint p1, uint p2, IntPtr p3, IntPtr p4, IntPtr p5, CryptoNativeDelegate.OnPinRequestCallback p6, IntPtr p7);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCryptMsgHandle CryptMsgOpenToDecode(MsgEncodingType p0, int p1, int p2, IntPtr p3, IntPtr p4, ref CommonStructure.CMSG_STREAM_INFO p5, CryptoNativeDelegate.OnPinRequestCallback p6, IntPtr p7);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgControl(SafeCryptMsgHandle p0, uint p1, uint p2, ref CommonStructure.CMSG_CTRL_DECRYPT_PARA p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgControl(SafeCryptMsgHandle p0, int p1, MsgControlType p2, ref CommonStructure.CERT_INFO p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgControl(SafeCryptMsgHandle p0, int p1, MsgControlType p2, ref CommonStructure.CMSG_CTRL_ADD_SIGNER_UNAUTH_ATTR_PARA p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGetProvParam(SafeCryptProvHandle p0, CryptProvParam p1, byte[] p2, ref int p3, int p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGetProvParam(SafeCryptProvHandle p0, int p1, StringBuilder p2, ref int p3, int p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGetProvParam(SafeCryptProvHandle p0, CryptProvParam p1, StringBuilder p2, ref int p3, int p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGetProvParam(SafeCryptProvHandle p0, uint p1, byte[] p2, ref uint p3, uint p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGetProvParam(SafeCryptProvHandle p0, CryptProvParam p1, IntPtr p2, ref int p3, int p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertGetCertificateContextProperty(IntPtr p0, int p1, byte[] p2, ref int p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptExportPublicKeyInfo(IntPtr p0, int p1, int p2, IntPtr p3, ref int p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGetKeyParam(SafeKeyHandle p0, CryptGetKeyParamFlags p1, byte[] p2, ref int p3, int p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern int CryptExportKey(SafeKeyHandle p0, IntPtr p1, uint p2, uint p3, byte[] p4, ref uint p5);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern int CryptHashData(IntPtr p0, byte[] p1, uint p2, uint p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptImportPublicKeyInfo(SafeCryptProvHandle p0, MsgEncodingType p1, IntPtr p2, ref SafeKeyHandle p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptSetKeyParam(SafeKeyHandle p0, CryptGetKeyParamFlags p1, byte[] p2, uint p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptEncrypt(SafeKeyHandle p0, SafeKeyHandle p1, bool p2, uint p3, byte[] p4, ref int p5, int p6);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptEncrypt(SafeKeyHandle p0, SafeKeyHandle p1, bool p2, uint p3, byte[] p4, ref int p5, ref int p6);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptDecrypt(SafeKeyHandle p0, SafeKeyHandle p1, bool p2, uint p3, byte[] p4, ref int p5);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertGetEnhancedKeyUsage(IntPtr p0, uint p1, IntPtr p2, out int p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptDecodeObject(int p0, IntPtr p1, IntPtr p2, uint p3, int p4, IntPtr p5, ref int p6);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptDecodeObject(int p0, string p1, byte[] p2, int p3, int p4, byte[] p5, ref int p6);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr CertGetSubjectCertificateFromStore(IntPtr p0, uint p1, IntPtr p2);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptContextAddRef(IntPtr p0, byte[] p1, uint p2);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptAcquireContext(out SafeCryptProvHandle p0, string p1, string p2, int p3, uint p4, CryptoNativeDelegate.OnPinRequestCallback p5, IntPtr p6);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptAcquireContext(ref SafeCryptProvHandle p0, string p1, string p2, int p3, CryptAcquireContextFlags p4, CryptoNativeDelegate.OnPinRequestCallback p5, IntPtr p6);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGetUserKey(SafeCryptProvHandle p0, CryptKeySpec p1, out SafeKeyHandle p2);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptSetHashParam(SafeHashHandle p0, CryptHashProperty p1, byte[] p2, int p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptSetProvParam(SafeCryptProvHandle p0, CryptProvParam p1, byte[] p2, int p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptSetProvParam(SafeHandle p0, CryptProvParam p1, byte[] p2, int p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGenKey(SafeCryptProvHandle p0, int p1, CryptGenKeyTypes p2, out SafeKeyHandle p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr CertAlgIdToOID(uint p0);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertFreeCRLContext(IntPtr p0);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptQueryObject(CertQueryObjectType p0, IntPtr p1, ExpectedContentTypeFlags p2, ExpectedFormatTypeFlags p3, int p4, IntPtr p5, IntPtr p6, IntPtr p7, ref IntPtr p8, IntPtr p9, ref IntPtr p10);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptQueryObject(CertQueryObjectType p0, IntPtr p1, ExpectedContentTypeFlags p2, ExpectedFormatTypeFlags p3, int p4, IntPtr p5, IntPtr p6, IntPtr p7, IntPtr p8, IntPtr p9, ref IntPtr p10);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr CryptFindOIDInfo(int p0, IntPtr p1, int p2);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr CertFindExtension([MarshalAs(UnmanagedType.LPStr)] string p0, int p1, IntPtr p2);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool GetTokenStorages(IntPtr p0, ref int p1);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCertContextHandle GetFirstTokenCertificate(ref CommonStructure.TokenInfo p0);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptSignAndEncodeCertificate(SafeCryptProvHandle p0, int p1, int p2, int p3, IntPtr p4, IntPtr p5, IntPtr p6, byte[] p7, ref int p8);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenAcquireContext(out SafeCryptProvHandle p0, ref CommonStructure.TokenInfo p1, CryptoNativeDelegate.OnPinRequestCallback p2, IntPtr p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenFindKeyById(SafeCryptProvHandle p0, string p1, out SafeKeyHandle p2);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenFindKeyById(SafeCryptProvHandle p0, string p1, IntPtr p2);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenGenerateKeyPair(SafeCryptProvHandle p0, int p1, string p2, out SafeKeyHandle p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenCreateCSR(SafeKeyHandle p0, IntPtr p1, int p2, IntPtr p3, int p4, IntPtr p5, int p6, ref IntPtr p7, ref int p8);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenPkcs7SignData(SafeCryptProvHandle p0, string p1, byte[] p2, int p3, ref IntPtr p4, ref int p5);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertComparePublicKeyInfo(int p0, ref CommonStructure.CERT_PUBLIC_KEY_INFO p1, ref CommonStructure.CERT_PUBLIC_KEY_INFO p2);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertSetCertificateContextProperty(IntPtr p0, int p1, int p2, ref CommonStructure.CRYPT_KEY_PROV_INFO p3);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern StoreHandle OpenSingleTokenStore(ref CommonStructure.TokenInfo p0);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenInstallCertificate(SafeCryptProvHandle p0, string p1, IntPtr p2);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenDeleteObjectsExceptForOne(SafeCryptProvHandle p0, string p1);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern int CertNameToStr(int p0, ref CommonStructure.CRYPTOAPI_BLOB p1, CertNameStrTypeAndFlags p2, IntPtr p3, int p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern int CertNameToStr(int p0, ref CommonStructure.CRYPTOAPI_BLOB p1, CertNameStrTypeAndFlags p2, StringBuilder p3, int p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern int CertGetNameString(IntPtr p0, int p1, int p2, [MarshalAs(UnmanagedType.LPStr)] string p3, byte[] p4, int p5);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptUIWizImport(int p0, IntPtr p1, IntPtr p2, ref CommonStructure.CRYPTUI_WIZ_IMPORT_SRC_INFO p3, StoreHandle p4);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenGetFullInfo(ref CommonStructure.TokenInfo p0, byte[] p1, ref int p2);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern CryptAlgorithmFlags CheckSupportedAlgorithms(ref CommonStructure.TokenInfo p0);
    }
}
