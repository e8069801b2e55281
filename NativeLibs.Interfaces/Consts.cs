using System;
using System.Runtime.InteropServices;

// CryptoAPI constants (wincrypt.h / winerror.h values) in the groups the library names them by.
namespace NativeLibs.Interfaces
{
    public static class CommonConst
    {
        public const int X509_ASN_ENCODING = 0x1;
        public const int PKCS_7_ASN_ENCODING = 0x10000;
        public const int MyEncodingType = X509_ASN_ENCODING | PKCS_7_ASN_ENCODING;
        public const int CERT_KEY_PROV_INFO_PROP_ID = 2;
        public const int CERT_STORE_PROV_SYSTEM = 10;
        public const int CERT_STORE_ADD_REPLACE_EXISTING = 3;
        public const int CERT_SYSTEM_STORE_CURRENT_USER = 0x10000;
        public const int CERT_SYSTEM_STORE_LOCAL_MACHINE = 0x20000;
        public const int CERT_DIGITAL_SIGNATURE_KEY_USAGE = 0x80;
        public const uint CERT_CHAIN_REVOCATION_CHECK_CACHE_ONLY = 0x80000000;
        public const uint CERT_CHAIN_REVOCATION_CHECK_CHAIN_EXCLUDE_ROOT = 0x40000000;
        public const string szOID_Gost_28147_89 = "1.2.643.2.2.21";
    }

    public static class CryptProviderConstants
    {
        public const int X509_ASN_ENCODING = 0x1;
        public const int PKCS_7_ASN_ENCODING = 0x10000;
    }

    public static class VellaTecConstants
    {
        public const int CERT_STORE_PROV_SYSTEM = 10;
        public const int CMSG_BARE_CONTENT_FLAG = 0x1;
    }

    public static class OIDs
    {
        public const string szOID_CERT_EXTENSIONS = "1.2.840.113549.1.9.14";
        public const string szOID_ENHANCED_KEY_USAGE = "2.5.29.37";
        public const string szOID_ENROLLMENT_CSP_PROVIDER = "1.3.6.1.4.1.311.13.2.2";
        public const string szOID_ENROLLMENT_NAME_VALUE_PAIR = "1.3.6.1.4.1.311.13.2.1";
        public const string szOID_KEY_USAGE = "2.5.29.15";
        public const string szOID_OS_VERSION = "1.3.6.1.4.1.311.13.2.3";
        public const string szOID_RSA_SMIMECapabilities = "1.2.840.113549.1.9.15";
        public const string szOID_SUBJECT_ALT_NAME2 = "2.5.29.17";
    }

    public static class CryptConstants
    {
        public const string OID_COMMON_NAME = "2.5.4.3";
        public const string OID_KEY_USAGE = "2.5.29.15";
        public const string OID_SIGNING_TIME = "1.2.840.113549.1.9.5";
    }

    public static class Strings
    {
        public static class Rdn_Oid
        {
            public const string RDN_CN = "2.5.4.3";
        }
    }

    public enum TokenErrorCodes
    {
        NTE_EXISTS = unchecked((int)0x8009000F),
        NTE_TOKEN_KEYSET_STORAGE_FULL = unchecked((int)0x80090023),
        SCARD_W_REMOVED_CARD = unchecked((int)0x80100069),
        SCARD_W_CANCELLED_BY_USER = unchecked((int)0x8010006E)
    }

    public enum W32ErrorCodes
    {
        NTE_TOKEN_KEYSET_STORAGE_FULL = unchecked((int)0x80090023)
    }

    [Flags]
    public enum CryptMsgEncodingFlags
    {
        CMSG_DEFAULT = 0,
        CMSG_BARE_CONTENT_FLAG = 0x1,
        CMSG_DETACHED_FLAG = 0x4
    }

    [Flags]
    public enum ProblemsWithSertificate : uint
    {
        None = 0,
        CERT_TRUST_IS_UNTRUSTED_ROOT = 0x20
    }

    /// <summary>Flags of CryptMsgOpenToEncode for CMS signer infos.</summary>
    [Flags]
    public enum PkcsTypes : uint
    {
        /// <summary>CMSG_SIGNED; the content is the hash given in pvHashAuxInfo.</summary>
        PKCS7_SIGNER_HASH_ONLY = 2,
        /// <summary>CMSG_SIGNED.</summary>
        PKCS7_SIGNER_CMS = 2
    }

    /// <summary>KP_MODE values: CRYPT_MODE_CBC and CRYPT_MODE_CFB.</summary>
    public enum EncryptionMode
    {
        CBCMode = 1,
        CFBPadding = 4
    }

    public enum CspFlagCryptImportKey
    {
        None = 0
    }

    public enum CertificateProperty : uint
    {
        CERT_KEY_PROV_INFO_PROP_ID = 2
    }

    public enum CertPropertyId : uint
    {
        CERT_KEY_PROV_INFO_PROP_ID = 2
    }

    public enum CertPropId
    {
        CERT_KEY_PROV_INFO_PROP_ID = 2
    }

    public enum CertNameType
    {
        CERT_NAME_SIMPLE_DISPLAY_TYPE = 4
    }

    public enum CertName
    {
        CERT_NAME_SIMPLE_DISPLAY_TYPE = 4
    }

    public enum CertNameFlags
    {
        NONE = 0,
        CERT_NAME_ISSUER_FLAG = 0x1
    }

    [Flags]
    public enum KeyUsageTypes
    {
        DigitalSignature = 0x80
    }

    public enum CryptStructType
    {
        PKCS_ATTRIBUTE = 22
    }

    public enum CertUsageMatchType
    {
        AnyUsageType = 0,
        AllUsageType = 1
    }

    public static class CertStoreConstants
    {
        public const int CERT_STORE_PROV_MSG = 1;
    }

    [Flags]
    public enum CertRestrictions : uint
    {
        CERT_STORE_READONLY_FLAG = 0x8000
    }
}

namespace NativeLibs.Interfaces.CommonObject.CommonStructure
{
    /// <summary>Private key usage period extension of a certificate.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CPCERT_PRIVATEKEY_USAGE_PERIOD
    {
        public IntPtr pNotBefore;
        public IntPtr pNotAfter;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CERT_CHAIN_CONTEXTUnsafe
    {
        public int cbSize;
        public CERT_TRUST_STATUS TrustStatus;
        public int cChain;
        public CERT_SIMPLE_CHAINUnsafe** rgpChain;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CERT_SIMPLE_CHAINUnsafe
    {
        public int cbSize;
        public CERT_TRUST_STATUS TrustStatus;
        public int cElement;
        public CERT_CHAIN_ELEMENT** rgpElement;
    }
}
