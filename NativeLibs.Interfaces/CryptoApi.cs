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
        public static extern bool CertFreeCertificateContext(IntPtr handle);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertCloseStore(IntPtr handle, uint dwFlags);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptReleaseContext(IntPtr hCryptProv, uint dwFlags);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptDestroyHash(IntPtr handle);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgClose(IntPtr handle);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertFreeCertificateChainEngine(IntPtr handle);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertFreeCertificateChain(IntPtr handle);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptDestroyKey(IntPtr handle);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptCreateHash(SafeCryptProvHandle hCryptProv, int algId, SafeKeyHandle hKey, CryptCreateHashFlags dwFlags, out SafeHashHandle phHash);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptSignHash(SafeHashHandle hSafeHash, CryptKeySpec dwKeySpec, string szDescription, CryptSignAndVerifyHashFlags dwFlags, byte[] pbSignature, ref int pdwSigLen);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertGetIntendedKeyUsage(int dwCertEncodingType, IntPtr pCertInfo, ref byte pbKeyUsage, int cbKeyUsage);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertGetCertificateChain(IntPtr hChainEngine, SafeCertContextHandle pCertContext, IntPtr pTime, IntPtr hAdditionalStore, ref CommonStructure.CERT_CHAIN_PARA pChainPara, uint dwFlags, IntPtr pvReserved, ref ChainContextHandle ppChainContext, CryptoNativeDelegate.OnPinRequestCallback funcPinRequest, IntPtr pinRequestContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertGetCertificateChain(IntPtr hChainEngine, IntPtr pCertContext, ref IntPtr pTime, IntPtr hAdditionalStore, ref CommonStructure.CERT_CHAIN_PARA pChainPara, uint dwFlags, IntPtr pvReserved, out ChainContextHandle ppChainContext, CryptoNativeDelegate.OnPinRequestCallback funcPinRequest, IntPtr pinRequestContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertCreateCertificateChainEngine(ref CommonStructure.CERT_CHAIN_ENGINE_CONFIG pConfig, ref ChainEngineHandle hChainEngineHandle);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr CertOpenStore(int lpszStoreProvider, uint dwMsgAndCertEncodingType, IntPtr hCryptProv, uint dwFlags, byte[] pvPara);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern StoreHandle CertOpenStore(int lpszStoreProvider, uint dwMsgAndCertEncodingType, IntPtr hCryptProv, uint dwFlags, IntPtr pvPara);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr CertOpenSystemStore(IntPtr hprov, string szSubsystemProtocol);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr CertEnumCertificatesInStore(IntPtr hCertStore, IntPtr pPrevCertContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGetHashParam(SafeHashHandle hHash, CryptHashProperty dwParam, out int pbData, ref int pdwDataLen, int dwFlags);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern unsafe bool CryptGetHashParam(SafeHashHandle hHash, CryptHashProperty dwParam, byte* pbData, ref int pdwDataLen, int dwFlags);

        public static unsafe bool CryptGetHashParam(SafeHashHandle hHash, CryptHashProperty dwParam, Span<byte> pbData, ref int pdwDataLen, int dwFlags)
        {
            fixed (byte* ptr = pbData)
                return CryptGetHashParam(hHash, dwParam, pbData.IsEmpty ? null : ptr, ref pdwDataLen, dwFlags);
        }
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptImportPublicKeyInfo(SafeCryptProvHandle hCryptProv, int dwCertEncodingType, IntPtr pInfo, out SafeKeyHandle phKey);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptImportKey(SafeCryptProvHandle hProv, byte[] pbData, int dwDataLen, SafeKeyHandle hPubKey, int dwFlags, out SafeKeyHandle phKey);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptVerifySignature(SafeHashHandle hHash, byte[] pbSignature, int dwSigLen, SafeKeyHandle hPubKey, string szDescription, CryptSignAndVerifyHashFlags dwFlags);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptExportKey(SafeKeyHandle hKey, SafeKeyHandle hExpKey, CryptExportKeyBlobType dwBlobType, CryptExportKeyTypes dwFlags, byte[] pbData, ref int pdwDataLen);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern unsafe bool CertFindCertificateInStore(StoreHandle hCertStore, CertFindType dwFindType, void* pvFindPara, ref SafeCertContextHandle pCertContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCertContextHandle CertFindCertificateInStore(StoreHandle hCertStore, int dwCertEncodingType, int dwFindFlags, int dwFindType, IntPtr pvFindPara, IntPtr pPrevCertContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptEncodeObject(int dwCertEncodingType, string lpszStructType, IntPtr pvStructInfo, byte[] pbEncoded, ref int pcbEncoded);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptEncodeObject(int dwCertEncodingType, string lpszStructType, IntPtr pvStructInfo, byte[] pbEncoded, ref uint pcbEncoded);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptEncodeObject(int dwCertEncodingType, int lpszStructType, IntPtr pvStructInfo, byte[] pbEncoded, ref int pcbEncoded);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptEncodeObject(int dwCertEncodingType, int lpszStructType, IntPtr pvStructInfo, byte[] pbEncoded, ref uint pcbEncoded);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCertContextHandle CertCreateCertificateContext(CertEncodingType dwCertEncodingType, byte[] pbCertEncoded, int cbCertEncoded);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertAddCertificateContextToStore(IntPtr hCertStore, IntPtr pCertContext, int dwAddDisposition, ref IntPtr ppStoreContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertAddCertificateContextToStore(IntPtr hCertStore, IntPtr pCertContext, int dwAddDisposition, IntPtr ppStoreContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptAcquireCertificatePrivateKey(SafeCertContextHandle pCert, CryptAcquireCertificatePrivateKeyFlags dwFlags, IntPtr pvParameters, out IntPtr phCryptProv, out CryptKeySpec pdwKeySpec, out bool pfCallerFreeProv, CryptoNativeDelegate.OnPinRequestCallback funcPinRequest, IntPtr pinRequestContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptAcquireCertificatePrivateKey(IntPtr pCert, int dwFlags, IntPtr pvParameters, ref SafeCryptProvHandle phCryptProv, ref uint pdwKeySpec, ref bool pfCallerFreeProv, CryptoNativeDelegate.OnPinRequestCallback funcPinRequest, IntPtr pinRequestContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptHashData(SafeHashHandle hHash, byte[] pbData, int dwDataLen, int dwFlags);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern int CryptMsgCalculateEncodedLength(int dwMsgEncodingType, int dwFlags, int dwMsgType, ref CommonStructure.CMSG_SIGNED_ENCODE_INFO pvMsgEncodeInfo, string pszInnerContentObjId, int cbData);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCryptMsgHandle CryptMsgOpenToEncode(uint dwMsgEncodingType, uint dwFlags, uint dwMsgType, ref CommonStructure.CMSG_ENVELOPED_ENCODE_INFO pvMsgEncodeInfo, string pszInnerContentObjId, ref CommonStructure.CMSG_STREAM_INFO pStreamInfo);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCryptMsgHandle CryptMsgOpenToEncode(uint dwMsgEncodingType, uint dwFlags, CryptMsgParamType dwMsgType, ref CommonStructure.CMSG_SIGNED_ENCODE_INFO pvMsgEncodeInfo, string pszInnerContentObjId, ref CommonStructure.CMSG_STREAM_INFO pStreamInfo);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCryptMsgHandle CryptMsgOpenToEncode(uint dwMsgEncodingType, uint dwFlags, uint dwMsgType, ref CommonStructure.CMSG_SIGNED_ENCODE_INFO pvMsgEncodeInfo, string pszInnerContentObjId, ref CommonStructure.CMSG_STREAM_INFO pStreamInfo);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCryptMsgHandle CryptMsgOpenToEncode(uint dwMsgEncodingType, uint dwFlags, uint dwMsgType, ref CommonStructure.CMSG_SIGNED_ENCODE_INFO pvMsgEncodeInfo, string pszInnerContentObjId, IntPtr pStreamInfo);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgUpdate(SafeCryptMsgHandle hSafeCryptMsg, byte[] pbData, int cbData, bool fFinal);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgUpdate(SafeCryptMsgHandle hSafeCryptMsg, IntPtr pbData, int cbData, bool fFinal);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgGetParam(SafeCryptMsgHandle hCryptMsg, CryptMsgParamType dwParamType, int dwIndex, out CryptMsgType pvData, ref int pcbData);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgGetParam(SafeCryptMsgHandle hCryptMsg, CryptMsgParamType dwParamType, int dwIndex, IntPtr pvData, ref int pcbData);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgGetParam(SafeCryptMsgHandle hCryptMsg, CryptMsgParamType dwParamType, int dwIndex, IntPtr pvData, ref ulong pcbData);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgGetParam(SafeCryptMsgHandle hCryptMsg, CryptMsgParamType dwParamType, int dwIndex, byte[] pvData, ref int pcbData);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgGetParam(SafeCryptMsgHandle hCryptMsg, CryptMsgParamType dwParamType, int dwIndex, out int pvData, ref int pcbData);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptEncryptMessage(ref CommonStructure.CRYPT_ENCRYPT_MESSAGE_PARA pEncryptPara, int cRecipientCert, IntPtr[] rgpRecipientCert, byte[] pbToBeEncrypted, int cbToBeEncrypted, byte[] pbEncryptedBlob, ref int pcbEncryptedBlob);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptDecryptMessage(ref CommonStructure.CRYPT_DECRYPT_MESSAGE_PARA pDecryptPara, byte[] pbEncryptedBlob, int cbEncryptedBlob, byte[] pbDecrypted, ref int pcbDecrypted, IntPtr ppXchgCert);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCryptMsgHandle CryptMsgOpenToDecode(MsgEncodingType dwMsgEncodingType, uint dwFlags, uint dwMsgType, IntPtr hCryptProv, IntPtr pRecipientInfo, ref CommonStructure.CMSG_STREAM_INFO pStreamInfo, CryptoNativeDelegate.OnPinRequestCallback funcPinRequest, IntPtr pinRequestContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCryptMsgHandle CryptMsgOpenToDecode(MsgEncodingType dwMsgEncodingType, uint dwFlags, uint dwMsgType, IntPtr hCryptProv, IntPtr pRecipientInfo, IntPtr pStreamInfo, CryptoNativeDelegate.OnPinRequestCallback funcPinRequest, IntPtr pinRequestContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCryptMsgHandle CryptMsgOpenToDecode(MsgEncodingType dwMsgEncodingType, int dwFlags, int dwMsgType, IntPtr hCryptProv, IntPtr pRecipientInfo, ref CommonStructure.CMSG_STREAM_INFO pStreamInfo, CryptoNativeDelegate.OnPinRequestCallback funcPinRequest, IntPtr pinRequestContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgControl(SafeCryptMsgHandle hSafeCryptMsg, uint dwFlags, uint dwCtrlType, ref CommonStructure.CMSG_CTRL_DECRYPT_PARA pvCtrlPara);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgControl(SafeCryptMsgHandle hSafeCryptMsg, int dwFlags, MsgControlType dwCtrlType, ref CommonStructure.CERT_INFO pvCtrlPara);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptMsgControl(SafeCryptMsgHandle hSafeCryptMsg, int dwFlags, MsgControlType dwCtrlType, ref CommonStructure.CMSG_CTRL_ADD_SIGNER_UNAUTH_ATTR_PARA pvCtrlPara);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGetProvParam(SafeCryptProvHandle hProv, CryptProvParam dwParam, byte[] pbData, ref int pdwDataLen, int dwFlags);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGetProvParam(SafeCryptProvHandle hProv, int dwParam, StringBuilder pbData, ref int pdwDataLen, int dwFlags);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGetProvParam(SafeCryptProvHandle hProv, CryptProvParam dwParam, StringBuilder pbData, ref int pdwDataLen, int dwFlags);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGetProvParam(SafeCryptProvHandle hProv, uint dwParam, byte[] pbData, ref uint pdwDataLen, uint dwFlags);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGetProvParam(SafeCryptProvHandle hProv, CryptProvParam dwParam, IntPtr pbData, ref int pdwDataLen, int dwFlags);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertGetCertificateContextProperty(IntPtr pCertContext, int dwPropId, byte[] pvData, ref int pcbData);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptExportPublicKeyInfo(IntPtr hCryptProvOrNCryptKey, int dwKeySpec, int dwCertEncodingType, IntPtr pInfo, ref int pcbInfo);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGetKeyParam(SafeKeyHandle hSafeKey, CryptGetKeyParamFlags dwParam, byte[] pbData, ref int pdwDataLen, int dwFlags);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern int CryptExportKey(SafeKeyHandle hKey, IntPtr hExpKey, uint dwBlobType, uint dwFlags, byte[] pbData, ref uint pdwDataLen);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern int CryptHashData(IntPtr hHash, byte[] pbData, uint dwDataLen, uint dwFlags);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptImportPublicKeyInfo(SafeCryptProvHandle hCryptProv, MsgEncodingType dwCertEncodingType, IntPtr pInfo, ref SafeKeyHandle phKey);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptSetKeyParam(SafeKeyHandle hSafeKey, CryptGetKeyParamFlags dwParam, byte[] pbData, uint dwFlags);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptEncrypt(SafeKeyHandle hSafeKey, SafeKeyHandle hHash, bool final, uint dwFlags, byte[] pbData, ref int dwDataLen, int dwBufLen);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptEncrypt(SafeKeyHandle hSafeKey, SafeKeyHandle hHash, bool final, uint dwFlags, byte[] pbData, ref int dwDataLen, ref int dwBufLen);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptDecrypt(SafeKeyHandle hSafeKey, SafeKeyHandle hHash, bool final, uint dwFlags, byte[] pbData, ref int pdwDataLen);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertGetEnhancedKeyUsage(IntPtr pCertContext, uint dwFlags, IntPtr pUsage, out int pcbUsage);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptDecodeObject(int dwCertEncodingType, IntPtr lpszStructType, IntPtr pbEncoded, uint cbEncoded, int dwFlags, IntPtr pvStructInfo, ref int pcbStructInfo);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptDecodeObject(int dwCertEncodingType, string lpszStructType, byte[] pbEncoded, int cbEncoded, int dwFlags, byte[] pvStructInfo, ref int pcbStructInfo);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr CertGetSubjectCertificateFromStore(IntPtr hCertStore, uint dwCertEncodingType, IntPtr pCertId);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptContextAddRef(IntPtr hProv, byte[] pdwReserved, uint dwFlags);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptAcquireContext(out SafeCryptProvHandle phProv, string szContainer, string szProvider, int dwProvType, uint dwFlags, CryptoNativeDelegate.OnPinRequestCallback funcPinRequest, IntPtr pinRequestContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptAcquireContext(ref SafeCryptProvHandle phProv, string szContainer, string szProvider, int dwProvType, CryptAcquireContextFlags dwFlags, CryptoNativeDelegate.OnPinRequestCallback funcPinRequest, IntPtr pinRequestContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGetUserKey(SafeCryptProvHandle hCryptProv, CryptKeySpec dwKeySpec, out SafeKeyHandle phUserKey);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptSetHashParam(SafeHashHandle hHash, CryptHashProperty dwParam, byte[] buffer, int dwFlags);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptSetProvParam(SafeCryptProvHandle hProv, CryptProvParam dwParam, byte[] pbData, int dwFlags);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptSetProvParam(SafeHandle hProv, CryptProvParam dwParam, byte[] pbData, int dwFlags);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptGenKey(SafeCryptProvHandle hCryptProv, int algid, CryptGenKeyTypes dwFlags, out SafeKeyHandle phKey);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr CertAlgIdToOID(uint dwAlgId);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertFreeCRLContext(IntPtr handle);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptQueryObject(CertQueryObjectType dwObjectType, IntPtr pvObject, ExpectedContentTypeFlags dwExpectedContentTypeFlags, ExpectedFormatTypeFlags dwExpectedFormatTypeFlags, int dwFlags, IntPtr pdwMsgAndCertEncodingType, IntPtr pdwContentType, IntPtr pdwFormatType, ref IntPtr phCertStore, IntPtr phMsg, ref IntPtr ppvContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptQueryObject(CertQueryObjectType dwObjectType, IntPtr pvObject, ExpectedContentTypeFlags dwExpectedContentTypeFlags, ExpectedFormatTypeFlags dwExpectedFormatTypeFlags, int dwFlags, IntPtr pdwMsgAndCertEncodingType, IntPtr pdwContentType, IntPtr pdwFormatType, IntPtr phCertStore, IntPtr phMsg, ref IntPtr ppvContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr CryptFindOIDInfo(int dwKeyType, IntPtr pvKey, int dwGroupId);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr CertFindExtension([MarshalAs(UnmanagedType.LPStr)] string pszObjId, int cExtensions, IntPtr rgExtensions);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool GetTokenStorages(IntPtr pvStorages, ref int pcbData);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern SafeCertContextHandle GetFirstTokenCertificate(ref CommonStructure.TokenInfo pTokenInfo);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptSignAndEncodeCertificate(SafeCryptProvHandle hCryptProvOrNCryptKey, int dwKeySpec, int dwCertEncodingType, int lpszStructType, IntPtr pvStructInfo, IntPtr pSignatureAlgorithm, IntPtr pvHashAuxInfo, byte[] pbEncoded, ref int pcbEncoded);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenAcquireContext(out SafeCryptProvHandle phProv, ref CommonStructure.TokenInfo pTokenInfo, CryptoNativeDelegate.OnPinRequestCallback funcPinRequest, IntPtr pinRequestContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenFindKeyById(SafeCryptProvHandle hProv, string pszKeyId, out SafeKeyHandle phKey);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenFindKeyById(SafeCryptProvHandle hProv, string pszKeyId, IntPtr phKey);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenGenerateKeyPair(SafeCryptProvHandle hProv, int Algid, string pszKeyId, out SafeKeyHandle phKey);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenCreateCSR(SafeKeyHandle hKey, IntPtr pbDn, int dwDnLen, IntPtr pbAttr, int dwAttrLen, IntPtr pbExt, int dwExtLen, ref IntPtr pbRequest, ref int pcbRequest);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenPkcs7SignData(SafeCryptProvHandle hProv, string pszCertThumb, byte[] pbData, int dwDataLen, ref IntPtr pbSignedData, ref int pcbSignedData);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertComparePublicKeyInfo(int dwCertEncodingType, ref CommonStructure.CERT_PUBLIC_KEY_INFO pPublicKey1, ref CommonStructure.CERT_PUBLIC_KEY_INFO pPublicKey2);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CertSetCertificateContextProperty(IntPtr pCertContext, int dwPropId, int dwFlags, ref CommonStructure.CRYPT_KEY_PROV_INFO pvData);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern StoreHandle OpenSingleTokenStore(ref CommonStructure.TokenInfo pTokenInfo);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenInstallCertificate(SafeCryptProvHandle hProv, string pszKeyId, IntPtr pCertContext);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenDeleteObjectsExceptForOne(SafeCryptProvHandle hProv, string pszKeyId);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern int CertNameToStr(int dwCertEncodingType, ref CommonStructure.CRYPTOAPI_BLOB pName, CertNameStrTypeAndFlags dwStrType, IntPtr psz, int csz);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern int CertNameToStr(int dwCertEncodingType, ref CommonStructure.CRYPTOAPI_BLOB pName, CertNameStrTypeAndFlags dwStrType, StringBuilder psz, int csz);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern int CertGetNameString(IntPtr pCertContext, int dwType, int dwFlags, [MarshalAs(UnmanagedType.LPStr)] string pvTypePara, byte[] pszNameString, int cchNameString);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool CryptUIWizImport(int dwFlags, IntPtr hwndParent, IntPtr pwszWizardTitle, ref CommonStructure.CRYPTUI_WIZ_IMPORT_SRC_INFO pImportSrc, StoreHandle hCertStore);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern bool TokenGetFullInfo(ref CommonStructure.TokenInfo pTokenInfo, byte[] pbData, ref int pcbData);
        [DllImport(LibName, SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern CryptAlgorithmFlags CheckSupportedAlgorithms(ref CommonStructure.TokenInfo pTokenInfo);
    }
}
