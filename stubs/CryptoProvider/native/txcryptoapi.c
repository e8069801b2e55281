/*
 * Stand-in for the native crypto provider library (libtxcryptoapi.so) that NativeLibs.General.CryptoApi
 * imports. It holds no crypto of its own: every export forwards its arguments to the function that the
 * managed stand-in (CryptoProvider.StandIn) registers under the same name with StandIn_Register.
 * Unregistered exports fail (return 0). All arguments and results are integer or pointer sized,
 * so one forwarding signature serves every export (x86-64 System V calling convention).
 */
#include <stdint.h>
#include <string.h>

typedef intptr_t (*standin_fn)(intptr_t, intptr_t, intptr_t, intptr_t, intptr_t, intptr_t, intptr_t, intptr_t, intptr_t, intptr_t, intptr_t, intptr_t);

static const char *names[] = {
    "Tx_GetLastError",
    "Tx_CryptoInitialized",
    "Tx_InitializeCrypto",
    "Tx_DeinitializeCrypto",
    "CertDuplicateCertificateContext",
    "CertFreeCertificateContext",
    "CertCloseStore",
    "CryptReleaseContext",
    "CryptDestroyHash",
    "CryptMsgClose",
    "CertFreeCertificateChainEngine",
    "CertFreeCertificateChain",
    "CryptDestroyKey",
    "CryptCreateHash",
    "CryptSignHash",
    "CertGetIntendedKeyUsage",
    "CertGetCertificateChain",
    "CertCreateCertificateChainEngine",
    "CertOpenStore",
    "CertOpenSystemStore",
    "CertEnumCertificatesInStore",
    "CryptGetHashParam",
    "CryptImportPublicKeyInfo",
    "CryptImportKey",
    "CryptVerifySignature",
    "CryptExportKey",
    "CertFindCertificateInStore",
    "CryptEncodeObject",
    "CertCreateCertificateContext",
    "CertAddCertificateContextToStore",
    "CryptAcquireCertificatePrivateKey",
    "CryptHashData",
    "CryptMsgCalculateEncodedLength",
    "CryptMsgOpenToEncode",
    "CryptMsgUpdate",
    "CryptMsgGetParam",
    "CryptEncryptMessage",
    "CryptDecryptMessage",
    "CryptMsgOpenToDecode",
    "CryptMsgControl",
    "CryptGetProvParam",
    "CertGetCertificateContextProperty",
    "CryptExportPublicKeyInfo",
    "CryptGetKeyParam",
    "CryptSetKeyParam",
    "CryptEncrypt",
    "CryptDecrypt",
    "CertGetEnhancedKeyUsage",
    "CryptDecodeObject",
    "CertGetSubjectCertificateFromStore",
    "CryptContextAddRef",
    "CryptAcquireContext",
    "CryptGetUserKey",
    "CryptSetHashParam",
    "CryptSetProvParam",
    "CryptGenKey",
    "CertAlgIdToOID",
    "CertFreeCRLContext",
    "CryptQueryObject",
    "CryptFindOIDInfo",
    "CertFindExtension",
    "GetTokenStorages",
    "GetFirstTokenCertificate",
    "CryptSignAndEncodeCertificate",
    "TokenAcquireContext",
    "TokenFindKeyById",
    "TokenGenerateKeyPair",
    "TokenCreateCSR",
    "TokenPkcs7SignData",
    "CertComparePublicKeyInfo",
    "CertSetCertificateContextProperty",
    "OpenSingleTokenStore",
    "TokenInstallCertificate",
    "TokenDeleteObjectsExceptForOne",
    "CertNameToStr",
    "CertGetNameString",
    "CryptUIWizImport",
    "TokenGetFullInfo",
    "CheckSupportedAlgorithms",
};
#define COUNT (sizeof(names) / sizeof(names[0]))
static standin_fn table[COUNT];

int StandIn_Register(const char *name, standin_fn fn)
{
    for (unsigned i = 0; i < COUNT; i++)
        if (strcmp(names[i], name) == 0) { table[i] = fn; return 1; }
    return 0;
}

#define FORWARD(i, name) \
    intptr_t name(intptr_t a0, intptr_t a1, intptr_t a2, intptr_t a3, intptr_t a4, intptr_t a5, intptr_t a6, intptr_t a7, intptr_t a8, intptr_t a9, intptr_t a10, intptr_t a11) \
    { return table[i] ? table[i](a0, a1, a2, a3, a4, a5, a6, a7, a8, a9, a10, a11) : 0; }

FORWARD(0, Tx_GetLastError)
FORWARD(1, Tx_CryptoInitialized)
FORWARD(2, Tx_InitializeCrypto)
FORWARD(3, Tx_DeinitializeCrypto)
FORWARD(4, CertDuplicateCertificateContext)
FORWARD(5, CertFreeCertificateContext)
FORWARD(6, CertCloseStore)
FORWARD(7, CryptReleaseContext)
FORWARD(8, CryptDestroyHash)
FORWARD(9, CryptMsgClose)
FORWARD(10, CertFreeCertificateChainEngine)
FORWARD(11, CertFreeCertificateChain)
FORWARD(12, CryptDestroyKey)
FORWARD(13, CryptCreateHash)
FORWARD(14, CryptSignHash)
FORWARD(15, CertGetIntendedKeyUsage)
FORWARD(16, CertGetCertificateChain)
FORWARD(17, CertCreateCertificateChainEngine)
FORWARD(18, CertOpenStore)
FORWARD(19, CertOpenSystemStore)
FORWARD(20, CertEnumCertificatesInStore)
FORWARD(21, CryptGetHashParam)
FORWARD(22, CryptImportPublicKeyInfo)
FORWARD(23, CryptImportKey)
FORWARD(24, CryptVerifySignature)
FORWARD(25, CryptExportKey)
FORWARD(26, CertFindCertificateInStore)
FORWARD(27, CryptEncodeObject)
FORWARD(28, CertCreateCertificateContext)
FORWARD(29, CertAddCertificateContextToStore)
FORWARD(30, CryptAcquireCertificatePrivateKey)
FORWARD(31, CryptHashData)
FORWARD(32, CryptMsgCalculateEncodedLength)
FORWARD(33, CryptMsgOpenToEncode)
FORWARD(34, CryptMsgUpdate)
FORWARD(35, CryptMsgGetParam)
FORWARD(36, CryptEncryptMessage)
FORWARD(37, CryptDecryptMessage)
FORWARD(38, CryptMsgOpenToDecode)
FORWARD(39, CryptMsgControl)
FORWARD(40, CryptGetProvParam)
FORWARD(41, CertGetCertificateContextProperty)
FORWARD(42, CryptExportPublicKeyInfo)
FORWARD(43, CryptGetKeyParam)
FORWARD(44, CryptSetKeyParam)
FORWARD(45, CryptEncrypt)
FORWARD(46, CryptDecrypt)
FORWARD(47, CertGetEnhancedKeyUsage)
FORWARD(48, CryptDecodeObject)
FORWARD(49, CertGetSubjectCertificateFromStore)
FORWARD(50, CryptContextAddRef)
FORWARD(51, CryptAcquireContext)
FORWARD(52, CryptGetUserKey)
FORWARD(53, CryptSetHashParam)
FORWARD(54, CryptSetProvParam)
FORWARD(55, CryptGenKey)
FORWARD(56, CertAlgIdToOID)
FORWARD(57, CertFreeCRLContext)
FORWARD(58, CryptQueryObject)
FORWARD(59, CryptFindOIDInfo)
FORWARD(60, CertFindExtension)
FORWARD(61, GetTokenStorages)
FORWARD(62, GetFirstTokenCertificate)
FORWARD(63, CryptSignAndEncodeCertificate)
FORWARD(64, TokenAcquireContext)
FORWARD(65, TokenFindKeyById)
FORWARD(66, TokenGenerateKeyPair)
FORWARD(67, TokenCreateCSR)
FORWARD(68, TokenPkcs7SignData)
FORWARD(69, CertComparePublicKeyInfo)
FORWARD(70, CertSetCertificateContextProperty)
FORWARD(71, OpenSingleTokenStore)
FORWARD(72, TokenInstallCertificate)
FORWARD(73, TokenDeleteObjectsExceptForOne)
FORWARD(74, CertNameToStr)
FORWARD(75, CertGetNameString)
FORWARD(76, CryptUIWizImport)
FORWARD(77, TokenGetFullInfo)
FORWARD(78, CheckSupportedAlgorithms)
