using System;
using System.Runtime.InteropServices;
using System.Text;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.Enums;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using CommonStructure = NativeLibs.Interfaces.CommonObject.CommonStructure;

namespace NativeLibs.Interfaces
{
    /// <summary>
    /// The native crypto provider's calls as the library uses them (implemented over the native
    /// library's exports).
    /// </summary>
    public interface IElraVo
    {
        int GetLastError { get; }
        void CertFreeCertificateContext(IntPtr handle);
        void CertCloseStore(IntPtr handle, uint dwFlags);
        bool CryptReleaseContext(IntPtr hCryptProv, uint dwFlags);
        bool CryptDestroyHash(IntPtr handle);
        bool CryptMsgClose(IntPtr handle);
        void CertFreeCertificateChainEngine(IntPtr handle);
        void CertFreeCertificateChain(IntPtr handle);
        bool CryptDestroyKey(IntPtr handle);
        bool CryptCreateHash(SafeCryptProvHandle hCryptProv, int algId, SafeKeyHandle hKey, CryptCreateHashFlags dwFlags, out SafeHashHandle phHash);
        bool CryptSignHash(SafeHashHandle hSafeHash, CryptKeySpec dwKeySpec, string szDescription, CryptSignAndVerifyHashFlags dwFlags, byte[] pbSignature, ref int pdwSigLen);
        bool CertGetIntendedKeyUsage(int dwCertEncodingType, IntPtr pCertInfo, ref byte pbKeyUsage, int cbKeyUsage);
        bool CertGetCertificateChain(IntPtr hChainEngine, SafeCertContextHandle pCertContext, IntPtr pTime, IntPtr hAdditionalStore, ref CommonStructure.CERT_CHAIN_PARA pChainPara, uint dwFlags, IntPtr pvReserved, ref ChainContextHandle ppChainContext, IVellaTecTokenLogon tokenLogon);
        bool CertGetCertificateChain(IntPtr hChainEngine, IntPtr pCertContext, IntPtr pTime, IntPtr hAdditionalStore, ref CommonStructure.CERT_CHAIN_PARA pChainPara, uint dwFlags, IntPtr pvReserved, out ChainContextHandle ppChainContext, IVellaTecTokenLogon tokenLogon);
        bool CertCreateCertificateChainEngine(ref CommonStructure.CERT_CHAIN_ENGINE_CONFIG pConfig, ref ChainEngineHandle hChainEngineHandle);
        IntPtr CertOpenStore(int lpszStoreProvider, uint dwMsgAndCertEncodingType, IntPtr hCryptProv, uint dwFlags, string pvPara);
        StoreHandle CertOpenStore(int lpszStoreProvider, uint dwMsgAndCertEncodingType, IntPtr hCryptProv, uint dwFlags, IntPtr pvPara);
        IntPtr CertOpenSystemStore(IntPtr hprov, string szSubsystemProtocol);
        IntPtr CertEnumCertificatesInStore(IntPtr storeProvider, IntPtr prevCertContext);
        bool CryptGetHashParam(SafeHashHandle hHash, CryptHashProperty dwParam, out int pbData, ref int pdwDataLen, int dwFlags);
        bool CryptGetHashParam(SafeHashHandle hHash, CryptHashProperty dwParam, Span<byte> pbData, ref int pdwDataLen, int dwFlags);
        bool CryptImportPublicKeyInfo(SafeCryptProvHandle hCryptProv, int dwCertEncodingType, IntPtr pInfo, out SafeKeyHandle phSafeKey);
        bool CryptImportKey(SafeCryptProvHandle hProv, byte[] pbData, int dwDataLen, SafeKeyHandle hPubKey, int dwFlags, out SafeKeyHandle phKe);
        bool CryptVerifySignature(SafeHashHandle hHash, byte[] pbSignature, int dwSigLen, SafeKeyHandle hPubKey, string szDescription, CryptSignAndVerifyHashFlags dwFlags);
        bool CryptExportKey(SafeKeyHandle hSafeKey, SafeKeyHandle hExpSafeKey, CryptExportKeyBlobType dwBlobType, CryptExportKeyTypes dwFlags, byte[] pbData, ref int pdwDataLen);
        unsafe bool CertFindCertificateInStore(StoreHandle hCertStore, CertFindType dwFindType, void* pvFindPara, ref SafeCertContextHandle pCertContext);
        SafeCertContextHandle CertFindCertificateInStore(StoreHandle hCertStore, int dwCertEncodingType, int dwFindFlags, int dwFindType, IntPtr pvFindPara, IntPtr pPrevCertContext);
        bool CryptEncodeObject(int dwCertEncodingType, string lpszStructType, IntPtr pvStructInfo, byte[] pbEncoded, ref int pcbEncoded);
        bool CryptEncodeObject(int dwCertEncodingType, string lpszStructType, IntPtr pvStructInfo, byte[] pbEncoded, ref uint pcbEncoded);
        bool CryptEncodeObject(int dwCertEncodingType, int lpszStructType, IntPtr pvStructInfo, byte[] pbEncoded, ref int pcbEncoded);
        bool CryptEncodeObject(int dwCertEncodingType, int lpszStructType, IntPtr pvStructInfo, byte[] pbEncoded, ref uint pcbEncoded);
        SafeCertContextHandle CertCreateCertificateContext(CertEncodingType dwCertEncodingType, byte[] pbCertEncoded, int cbCertEncoded);
        bool CertAddCertificateContextToStore(IntPtr hCertStore, IntPtr pCertContext, int dwAddDisposition, ref IntPtr ppStoreContext);
        bool CertAddCertificateContextToStore(IntPtr hCertStore, IntPtr pCertContext, int dwAddDisposition, IntPtr ppStoreContext);
        bool CryptAcquireCertificatePrivateKey(SafeCertContextHandle pCert, CryptAcquireCertificatePrivateKeyFlags dwFlags, IntPtr pvParameters, out IntPtr phCryptProvOrNCryptKey, out CryptKeySpec pdwKeySpec, out bool pfCallerFreeProvOrNCryptKey, IVellaTecTokenLogon tokenLogon);
        bool CryptAcquireCertificatePrivateKey(IntPtr pCert, int dwFlags, IntPtr pvReserved, ref SafeCryptProvHandle phCryptProv, ref uint pdwKeySpec, ref bool pfCallerFreeProv, IVellaTecTokenLogon tokenLogon);
        bool CryptHashData(SafeHashHandle hSafeHash, byte[] pbData, int dwDataLen, int dwFlags);
        int CryptMsgCalculateEncodedLength(int dwMsgEncodingType, int dwFlags, int dwMsgType, ref CommonStructure.CMSG_SIGNED_ENCODE_INFO pvMsgEncodeInfo, string pszInnerContentObjId, int cbData);
        SafeCryptMsgHandle CryptMsgOpenToEncode(uint dwMsgEncodingType, uint dwFlags, uint dwMsgType, ref CommonStructure.CMSG_ENVELOPED_ENCODE_INFO pvMsgEncodeInfo, string pszInnerContentObjId, ref CommonStructure.CMSG_STREAM_INFO pStreamInfo);
        SafeCryptMsgHandle CryptMsgOpenToEncode(uint dwMsgEncodingType, uint dwFlags, CryptMsgParamType dwMsgType, ref CommonStructure.CMSG_SIGNED_ENCODE_INFO pvMsgEncodeInfo, string pszInnerContentObjId, ref CommonStructure.CMSG_STREAM_INFO pStreamInfo);
        SafeCryptMsgHandle CryptMsgOpenToEncode(uint dwMsgEncodingType, uint dwFlags, uint dwMsgType, ref CommonStructure.CMSG_SIGNED_ENCODE_INFO pvMsgEncodeInfo, string pszInnerContentObjId, ref CommonStructure.CMSG_STREAM_INFO pStreamInfo);
        SafeCryptMsgHandle CryptMsgOpenToEncode(uint dwMsgEncodingType, uint dwFlags, uint dwMsgType, ref CommonStructure.CMSG_SIGNED_ENCODE_INFO pvMsgEncodeInfo, string pszInnerContentObjId, IntPtr pStreamInfo);
        bool CryptMsgUpdate(SafeCryptMsgHandle hSafeCryptMsg, byte[] pbData, int cbData, bool fFinal);
        bool CryptMsgUpdate(SafeCryptMsgHandle hSafeCryptMsg, IntPtr pbData, int cbData, bool fFinal);
        bool CryptMsgGetParam(SafeCryptMsgHandle hCryptMsg, CryptMsgParamType dwParamType, int dwIndex, out CryptMsgType pvData, [In][Out] ref int pcbData);
        bool CryptMsgGetParam(SafeCryptMsgHandle hCryptMsg, CryptMsgParamType dwParamType, int dwIndex, IntPtr pvData, [In][Out] ref int pcbData);
        bool CryptMsgGetParam(SafeCryptMsgHandle hCryptMsg, CryptMsgParamType dwParamType, int dwIndex, IntPtr pvData, [In][Out] ref ulong pcbData);
        bool CryptMsgGetParam(SafeCryptMsgHandle hCryptMsg, CryptMsgParamType dwParamType, int dwIndex, [Out] byte[] pvData, [In][Out] ref int pcbData);
        bool CryptMsgGetParam(SafeCryptMsgHandle hCryptMsg, CryptMsgParamType dwParamType, int dwIndex, out int pvData, [In][Out] ref int pcbData);
        bool CryptEncryptMessage(ref CommonStructure.CRYPT_ENCRYPT_MESSAGE_PARA pEncryptPara, int cRecipientCert, IntPtr[] rgpRecipientCert, byte[] pbToBeEncrypted, int cbToBeEncrypted, byte[] pbEncryptedBlob, ref int pcbEncryptedBlob);
        bool CryptDecryptMessage(ref CommonStructure.CRYPT_DECRYPT_MESSAGE_PARA pDecryptPara, byte[] pbEncryptedBlob, int cbEncryptedBlob, byte[] pbDecrypted, ref int pcbDecrypted, IntPtr ppXchgCert);
        SafeCryptMsgHandle CryptMsgOpenToDecode(MsgEncodingType dwMsgEncodingType, uint dwFlags, uint dwMsgType, IntPtr hCryptProv, IntPtr pRecipientInfo, ref CommonStructure.CMSG_STREAM_INFO pStreamInfo, IVellaTecTokenLogon tokenLogon);
        SafeCryptMsgHandle CryptMsgOpenToDecode(MsgEncodingType dwMsgEncodingType, uint dwFlags, uint dwMsgType, IntPtr hCryptProv, IntPtr pRecipientInfo, IntPtr pStreamInfo, IVellaTecTokenLogon tokenLogon);
        SafeCryptMsgHandle CryptMsgOpenToDecode(MsgEncodingType dwMsgEncodingType, int dwFlags, int dwMsgType, IntPtr hCryptProv, IntPtr pRecipientInfo, ref CommonStructure.CMSG_STREAM_INFO pStreamInfo, IVellaTecTokenLogon tokenLogon);
        bool CryptMsgControl(SafeCryptMsgHandle hSafeCryptMsg, uint dwFlags, uint dwCtrlType, ref CommonStructure.CMSG_CTRL_DECRYPT_PARA pvCtrlPara);
        bool CryptMsgControl(SafeCryptMsgHandle hSafeCryptMsg, int dwFlags, MsgControlType dwCtrlType, ref CommonStructure.CERT_INFO pvCtrlPara);
        bool CryptMsgControl(SafeCryptMsgHandle hSafeCryptMsg, int dwFlags, MsgControlType dwCtrlType, ref CommonStructure.CMSG_CTRL_ADD_SIGNER_UNAUTH_ATTR_PARA pvCtrlPara);
        bool CryptGetProvParam(SafeCryptProvHandle safeProvHandle, CryptProvParam dwParam, byte[] pbData, ref int dwDataLen, int dwFlags);
        bool CryptGetProvParam(SafeCryptProvHandle hProv, int dwParam, StringBuilder pbData, ref int dwDataLen, int dwFlags);
        bool CryptGetProvParam(SafeCryptProvHandle hProv, CryptProvParam dwParam, StringBuilder pbData, ref int dwDataLen, int dwFlags);
        bool CryptGetProvParam(SafeCryptProvHandle hProv, uint dwParam, byte[] pbData, ref uint pdwDataLen, uint dwFlags);
        bool CryptGetProvParam(SafeCryptProvHandle safeProvHandle, CryptProvParam dwParam, IntPtr pbData, ref int dwDataLen, int dwFlags);
        bool CertGetCertificateContextProperty(IntPtr pCertContext, int dwPropId, byte[] pvData, ref int pcbData);
        bool CertGetTokenInfo(IntPtr pCertContext, ref CommonStructure.StorageInfo pvData);
        bool CryptExportPublicKeyInfo(IntPtr hCryptProvOrNCryptKey, int dwKeySpec, int dwCertEncodingType, IntPtr pInfo, ref int pcbInfo);
        bool CryptGetKeyParam(SafeKeyHandle hSafeKey, CryptGetKeyParamFlags dwParam, byte[] pbData, ref int pdwDataLen, int dwFlags);
        int CryptExportKey(SafeKeyHandle hSafeKey, IntPtr hExpKey, uint dwBlobType, uint dwFlags, byte[] bData, ref uint dwDataLen);
        int CryptHashData(IntPtr hHash, byte[] bData, uint dwDataLen, uint dwFlags);
        bool CryptImportPublicKeyInfo(SafeCryptProvHandle hCryptProv, MsgEncodingType dwCertEncodingType, IntPtr pInfo, ref SafeKeyHandle hKey);
        bool CryptSetKeyParam(SafeKeyHandle hSafeKey, CryptGetKeyParamFlags dwParam, byte[] pbData, uint dwFlags);
        bool CryptEncrypt(SafeKeyHandle hSafeKey, SafeKeyHandle hHash, bool final, uint dwFlags, byte[] pbData, ref int dwDataLen, int dwBufLen);
        bool CryptEncrypt(SafeKeyHandle hSafeKey, SafeKeyHandle hHash, bool final, uint dwFlags, byte[] pbData, ref int dwDataLen, ref int dwBufLen);
        bool CryptDecrypt(SafeKeyHandle hSafeKey, SafeKeyHandle hHash, bool final, uint dwFlags, byte[] pbData, ref int pdwDataLen);
        bool CertGetEnhancedKeyUsage(IntPtr pCertContext, uint dwFlags, IntPtr pUsage, out int pcbUsage);
        bool CryptDecodeObject(int dwCertEncodingType, IntPtr lpszStructType, IntPtr pbEncoded, uint cbEncoded, int dwFlags, IntPtr pvStructInfo, ref int pcbStructInfo);
        bool CryptDecodeObject(int dwCertEncodingType, string lpszStructType, byte[] pbEncoded, int cbEncoded, int dwFlags, byte[] pvStructInfo, ref int pcbStructInfo);
        IntPtr CertGetSubjectCertificateFromStore(IntPtr hCertStore, uint dwCertEncodingType, IntPtr pCertId);
        bool CryptContextAddRef(IntPtr hProv, byte[] pdwReserved, uint dwFlags);
        bool CryptAcquireContext(out SafeCryptProvHandle hCryptProv, string pszContainer, string pszProvider, int dwProvType, uint dwFlags, IVellaTecTokenLogon tokenLogon);
        bool CryptAcquireContext(ref SafeCryptProvHandle hProv, string pszContainer, string pszProvider, int dwProvType, CryptAcquireContextFlags dwFlags, IVellaTecTokenLogon tokenLogon);
        bool CryptGetUserKey(SafeCryptProvHandle hCryptProv, CryptKeySpec dwKeySpec, out SafeKeyHandle phUserKey);
        bool CryptSetHashParam(SafeHashHandle hHash, CryptHashProperty dwParam, byte[] buffer, int dwFlags);
        bool CryptSetProvParam(SafeCryptProvHandle hCryptProv, CryptProvParam dwParam, byte[] pbData, int dwFlags);
        bool CryptSetProvParam(SafeHandle safeProvHandle, CryptProvParam dwParam, byte[] pbData, int dwFlags);
        bool CryptGenKey(SafeCryptProvHandle hCryptProv, int algid, CryptGenKeyTypes dwFlags, out SafeKeyHandle phKey);
        string CertAlgIdToOID(uint dwAlgId);
        void CertFreeCRLContext(IntPtr handle);
        bool CryptQueryObject(CertQueryObjectType dwObjectType, IntPtr pvObject, ExpectedContentTypeFlags dwExpectedContentTypeFlags, ExpectedFormatTypeFlags dwExpectedFormatTypeFlags, int dwFlags, IntPtr pdwMsgAndCertEncodingType, IntPtr pdwContentType, IntPtr pdwFormatType, ref IntPtr phCertStore, IntPtr phMsg, ref IntPtr ppvContext);
        bool CryptQueryObject(CertQueryObjectType dwObjectType, IntPtr pvObject, ExpectedContentTypeFlags dwExpectedContentTypeFlags, ExpectedFormatTypeFlags dwExpectedFormatTypeFlags, int dwFlags, IntPtr pdwMsgAndCertEncodingType, IntPtr pdwContentType, IntPtr pdwFormatType, IntPtr phMsg, ref IntPtr ppvContext);
        IntPtr CryptFindOIDInfo(int dwKeyType, IntPtr pvKey, int dwGroupId);
        IntPtr CertFindExtension(string pszObjId, int cExtensions, IntPtr rgExtensions);
        bool GetTokenStorages(IntPtr pvStorages, ref int pcbData);
        SafeCertContextHandle GetFirstTokenCertificate(ref CommonStructure.TokenInfo pTokenInfo);
        bool CryptSignAndEncodeCertificate(SafeCryptProvHandle hCryptProvOrNCryptKey, int dwKeySpec, int dwCertEncodingType, int lpszStructType, IntPtr pvStructInfo, IntPtr pSignatureAlgorithm, IntPtr pvHashAuxInfo, byte[] pbEncoded, ref int pcbEncoded);
        byte[] GetEncodedDateTime(DateTime dt);
        bool TokenAcquireContext(out SafeCryptProvHandle phProv, ref CommonStructure.TokenInfo pTokenInfo, IVellaTecTokenLogon tokenLogon);
        bool TokenFindKeyById(SafeCryptProvHandle hProv, string pszKeyId, out SafeKeyHandle phKey);
        bool TokenFindKeyById(SafeCryptProvHandle hProv, string pszKeyId);
        bool TokenGenerateKeyPair(SafeCryptProvHandle hProv, int Algid, string pszKeyId, out SafeKeyHandle phKey);
        bool TokenCreateCSR(SafeKeyHandle hKey, IntPtr pbDn, int dwDnLen, IntPtr pbAttr, int dwAttrLen, IntPtr pbExt, int dwExtLen, ref IntPtr pbRequest, ref int pcbRequest);
        bool TokenPkcs7SignData(SafeCryptProvHandle hProv, string pszCertThumb, byte[] pbData, int dwDataLen, ref IntPtr pbSignedData, ref int pcbSignedData);
        bool CertComparePublicKeyInfo(int dwCertEncodingType, ref CommonStructure.CERT_PUBLIC_KEY_INFO pPublicKey1, ref CommonStructure.CERT_PUBLIC_KEY_INFO pPublicKey2);
        bool CertSetCertificateContextProperty(IntPtr pCertContext, int dwPropId, int dwFlags, ref CommonStructure.CRYPT_KEY_PROV_INFO pvData);
        StoreHandle OpenSingleTokenStore(ref CommonStructure.TokenInfo pTokenInfo);
        bool TokenInstallCertificate(SafeCryptProvHandle hProv, string pszKeyId, IntPtr pCertContext);
        bool TokenDeleteObjectsExceptForOne(SafeCryptProvHandle hProv, string pszKeyId);
        string CertNameToStr(int dwCertEncodingType, ref CommonStructure.CRYPTOAPI_BLOB pName, CertNameStrTypeAndFlags dwStrType);
        string CertGetNameString(IntPtr pCertContext, int dwType, int dwFlags, [MarshalAs(UnmanagedType.LPStr)]string pvTypePara);
        bool CryptUIWizImport(int dwFlags, IntPtr hwndParent, IntPtr pwszWizardTitle, ref CommonStructure.CRYPTUI_WIZ_IMPORT_SRC_INFO pImportSrc, StoreHandle hCertStore);
        // Call forms of the library that differ from the provider's signatures only in integer
        // types or in passing a pointer where the provider takes a handle.
        string CertGetNameString(IntPtr pCertContext, uint dwType, int dwFlags, string pvTypePara) =>
            CertGetNameString(pCertContext, (int)dwType, dwFlags, pvTypePara);
        bool CertGetCertificateContextProperty(IntPtr pCertContext, uint dwPropId, byte[] pvData, ref int pcbData) =>
            CertGetCertificateContextProperty(pCertContext, (int)dwPropId, pvData, ref pcbData);
        bool CryptDecodeObject(uint dwCertEncodingType, string lpszStructType, byte[] pbEncoded, int cbEncoded, int dwFlags, byte[] pvStructInfo, ref int pcbStructInfo) =>
            CryptDecodeObject((int)dwCertEncodingType, lpszStructType, pbEncoded, cbEncoded, dwFlags, pvStructInfo, ref pcbStructInfo);
        IntPtr CertOpenStore(IntPtr lpszStoreProvider, uint dwMsgAndCertEncodingType, IntPtr hCryptProv, uint dwFlags, string pvPara) =>
            CertOpenStore(lpszStoreProvider.ToInt32(), dwMsgAndCertEncodingType, hCryptProv, dwFlags, pvPara);
        bool CryptAcquireCertificatePrivateKey(IntPtr pCert, CryptAcquireCertificatePrivateKeyFlags dwFlags, IntPtr pvReserved, ref SafeCryptProvHandle phCryptProv, ref uint pdwKeySpec, ref bool pfCallerFreeProv, IVellaTecTokenLogon tokenLogon) =>
            CryptAcquireCertificatePrivateKey(pCert, (int)dwFlags, pvReserved, ref phCryptProv, ref pdwKeySpec, ref pfCallerFreeProv, tokenLogon);
        bool CryptExportPublicKeyInfo(IntPtr hCryptProvOrNCryptKey, CryptKeySpec dwKeySpec, int dwCertEncodingType, IntPtr pInfo, ref int pcbInfo) =>
            CryptExportPublicKeyInfo(hCryptProvOrNCryptKey, (int)dwKeySpec, dwCertEncodingType, pInfo, ref pcbInfo);
        SafeCertContextHandle CertDuplicateCertificateContext(IntPtr pCertContext) =>
            NativeDestroy.Api.CertDuplicateCertificateContext(pCertContext);

        unsafe bool GetFullTokenInfo(ref CommonStructure.TokenInfo pTokenInfo, ref CommonStructure.StorageInfo pvData);
        CryptAlgorithmFlags CheckSupportedAlgorithms(ref CommonStructure.TokenInfo pTokenInfo);
    }
}
