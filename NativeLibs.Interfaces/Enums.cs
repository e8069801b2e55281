using System;

namespace NativeLibs.Interfaces
{
    [Flags]
    public enum CertEncodingType
    {
        DEFAULT = 0,
        X509_ASN = 0x1,
        X509_ASN_ENCODING = 0x1,
        PKCS_7_ASN = 0x10000,
        PKCS_7_ASN_ENCODING = 0x10000,
        PKCS_7_PKCS_7_ASN_ENCODING = 0x10000,
        PKCS_7_OR_X509_ASN_ENCODING = 0x10001
    }

    [Flags]
    public enum MsgEncodingType
    {
        X509_ASN_ENCODING = 0x1,
        PKCS_7_ASN_ENCODING = 0x10000,
        PKCS_7_OR_X509_ASN_ENCODING = 0x10001,
        /// <summary>PKCS#7 with the GOST R 34.11-94 hash parameters of the provider.</summary>
        PKCS_7_ASN_ENCODING_GOST_R3411_94 = 0x10001,
        CAdESEncoding = 0x10001
    }

    public enum CryptCreateHashFlags
    {
        None = 0,
        Zero = 0,
        CRYPT_SECRETDIGEST = 0x1
    }

    public enum CryptKeySpec
    {
        None = 0,
        AT_KEYEXCHANGE = 1,
        AtKeyexchange = 1,
        XchgKeySpec = 1,
        AT_SIGNATURE = 2,
        AtSignature = 2
    }
}

namespace NativeLibs.Interfaces.Enums
{
    public enum CryptMsgParamType
    {
        CMSG_TYPE_PARAM = 1,
        CMSG_CONTENT_PARAM = 2,
        CMSG_BARE_CONTENT_PARAM = 3,
        CMSG_INNER_CONTENT_TYPE_PARAM = 4,
        CMSG_SIGNER_COUNT_PARAM = 5,
        CMSG_SIGNER_INFO_PARAM = 6,
        CMSG_SIGNER_CERT_INFO_PARAM = 7,
        CMSG_SIGNER_HASH_ALGORITHM_PARAM = 8,
        CMSG_SIGNER_AUTH_ATTR_PARAM = 9,
        CMSG_SIGNER_UNAUTH_ATTR_PARAM = 10,
        CMSG_CERT_COUNT_PARAM = 11,
        CMSG_CERT_PARAM = 12,
        CMSG_ENVELOPE_ALGORITHM_PARAM = 15,
        CMSG_RECIPIENT_COUNT_PARAM = 17,
        CMSG_RECIPIENT_INFO_PARAM = 19,
        CMSG_ENCRYPTED_DIGEST = 27,
        CmsgEncryptedDigest = 27,
        CMSG_ENCODED_MESSAGE = 29,
        CmsgEncodedMessage = 29
    }
    public enum CertFindType
    {
        CERT_FIND_ANY = 0,
        CERT_FIND_SHA1_HASH = 0x10000,
        CERT_FIND_SUBJECT_STR = 0x80007,
        CERT_FIND_ISSUER_STR = 0x80004,
        CERT_FIND_EXISTING = 0xD0000,
        CERT_FIND_SUBJECT_CERT = 0xB0000,
        CERT_FIND_PUBLIC_KEY = 0x60000
    }

    [Flags]
    public enum CryptAcquireCertificatePrivateKeyFlags
    {
        None = 0,
        CryptAcquireCacheFlag = 0x1,
        CryptAcquireUseProvInfoFlag = 0x2,
        CRYPT_ACQUIRE_USE_PROV_INFO_FLAG = 0x2,
        CryptAcquireCompareKeyFlag = 0x4,
        CRYPT_ACQUIRE_SILENT_FLAG = 0x40
    }

    [Flags]
    public enum CryptAlgorithmFlags
    {
        None = 0,
        Gost2001 = 0x1,
        Gost2012_256 = 0x2,
        Gost2012_512 = 0x4
    }




    public enum CryptHashProperty
    {
        AlgId = 1,
        HashVal = 2,
        HashSize = 4
    }

    public enum CryptMsgType
    {
        CMSG_DATA = 1,
        CMSG_SIGNED = 2,
        CMSG_ENVELOPED = 3,
        CMSG_HASHED = 5
    }

    [Flags]
    public enum CryptSignAndVerifyHashFlags
    {
        None = 0,
        Zero = 0
    }

    public enum MsgControlType
    {
        CMSG_CTRL_VERIFY_SIGNATURE = 1,
        CMSG_CTRL_DECRYPT = 2,
        CMSG_CTRL_ADD_SIGNER_UNAUTH_ATTR = 14
    }
}

namespace NativeLibs.Interfaces.CommonObject
{
    public enum CryptGetKeyParamFlags
    {
        KP_IV = 1,
        KpIv = 1,
        KP_PADDING = 3,
        KP_MODE = 4,
        KpMode = 4,
        KP_ALGID = 7,
        KP_BLOCKLEN = 8,
        KP_CERTIFICATE = 26,
        KP_X = 14,
        KP_DHOID = 106
    }

    [Flags]
    public enum CryptAcquireContextFlags : uint
    {
        NONE = 0,
        CRYPT_NONE = 0,
        CRYPT_VERIFYCONTEXT = 0xF0000000,
        VERIFYCONTEXT = 0xF0000000,
        VerifyContext = 0xF0000000,
        Verifycontext = 0xF0000000,
        CRYPT_NEWKEYSET = 0x8,
        CRYPT_DELETEKEYSET = 0x10,
        CRYPT_MACHINE_KEYSET = 0x20,
        MACHINE_KEYSET = 0x20,
        CRYPT_SILENT = 0x40,
        Silent = 0x40
    }

    public enum CryptProvParam
    {
        PP_ENUMALGS = 1,
        PP_ENUMCONTAINERS = 2,
        PP_IMPTYPE = 3,
        PP_NAME = 4,
        PP_VERSION = 5,
        PP_CONTAINER = 6,
        PP_KEYEXCHANGE_PIN = 32,
        PP_SIGNATURE_PIN = 33,
        PP_UNIQUE_CONTAINER = 36,
        PP_ENUMREADERS = 114,
        PP_FQCN = 115,
        PP_SIGNATUREOID = 106,
        PP_DHOID = 107
    }

    public enum CertQueryObjectType
    {
        CERT_QUERY_OBJECT_FILE = 1,
        CERT_QUERY_OBJECT_BLOB = 2
    }

    [Flags]
    public enum ExpectedContentTypeFlags
    {
        CERT_QUERY_CONTENT_FLAG_CERT = 1 << 1,
        CERT_QUERY_CONTENT_FLAG_CRL = 1 << 3,
        CERT_QUERY_CONTENT_FLAG_ALL = 0x3FFE
    }

    [Flags]
    public enum ExpectedFormatTypeFlags
    {
        CERT_QUERY_FORMAT_FLAG_BINARY = 1 << 1,
        CERT_QUERY_FORMAT_FLAG_BASE64_ENCODED = 1 << 2,
        CERT_QUERY_FORMAT_FLAG_ASN_ASCII_HEX_ENCODED = 1 << 3,
        CERT_QUERY_FORMAT_FLAG_ALL = 0xE
    }
}

namespace NativeLibs.Interfaces.CommonObject.Enums
{
    public enum CryptExportKeyBlobType
    {
        SIMPLEBLOB = 0x1,
        PUBLICKEYBLOB = 0x6,
        PublicKeyBlob = 0x6,
        PublickeyBlob = 0x6,
        PRIVATEKEYBLOB = 0x7
    }

    [Flags]
    public enum CryptExportKeyTypes
    {
        None = 0
    }

    [Flags]
    public enum CertNameStrTypeAndFlags
    {
        CERT_SIMPLE_NAME_STR = 1,
        CERT_OID_NAME_STR = 2,
        CERT_X500_NAME_STR = 3
    }

    [Flags]
    public enum CryptGenKeyTypes
    {
        None = 0,
        CRYPT_EXPORTABLE = 0x1,
        Exportable = 0x1,
        CRYPT_PREGEN = 0x40
    }
}
