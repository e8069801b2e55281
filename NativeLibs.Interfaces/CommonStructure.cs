using System;
using System.Runtime.InteropServices;
using IxdeTro.Interface.Data.InternalAbstract;

// CryptoAPI structures in their native layout (wincrypt.h), plus the native library's token
// structures.
namespace NativeLibs.Interfaces.CommonObject.CommonStructure
{
    using NativeLibs.Interfaces.CommonObject;
    [StructLayout(LayoutKind.Sequential)]
    public struct CRYPTOAPI_BLOB
    {
        public int cbData;
        public IntPtr pbData;

        /// <summary>The encoded certificate of the context.</summary>
        public CRYPTOAPI_BLOB(CERT_CONTEXT certContext)
        {
            cbData = certContext.cbCertEncoded;
            pbData = certContext.pbCertEncoded;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CRYPT_INTEGER_BLOB
    {
        public uint cbData;
        public IntPtr pbData;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct FILETIME
    {
        public int dwLowDateTime;
        public int dwHighDateTime;

        public DateTime ToDateTime() =>
            DateTime.FromFileTimeUtc(((long)(uint)dwHighDateTime << 32) | (uint)dwLowDateTime);
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CRYPT_ALGORITHM_IDENTIFIER
    {
        [MarshalAs(UnmanagedType.LPStr)] public string pszObjId;
        public CRYPTOAPI_BLOB Parameters;

        public CRYPT_ALGORITHM_IDENTIFIER(string objId)
        {
            pszObjId = objId;
            Parameters = default;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CRYPT_BIT_BLOB
    {
        public int cbData;
        public IntPtr pbData;
        public int cUnusedBits;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_PUBLIC_KEY_INFO
    {
        public CRYPT_ALGORITHM_IDENTIFIER Algorithm;
        public CRYPT_BIT_BLOB PublicKey;

        /// <summary>A native copy of the structure (the blobs still point at the original data).</summary>
        public NativeLibs.Interfaces.Handles.SafeLocalAllocHandle GetIntPtr()
        {
            var handle = new NativeLibs.Interfaces.Handles.SafeLocalAllocHandle(Marshal.SizeOf<CERT_PUBLIC_KEY_INFO>());
            Marshal.StructureToPtr(this, handle.DangerousGetHandle(), false);
            return handle;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_EXTENSION
    {
        [MarshalAs(UnmanagedType.LPStr)] public string pszObjId;
        public bool fCritical;
        public CRYPTOAPI_BLOB Value;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_EXTENSIONS
    {
        public int cExtension;
        public IntPtr rgExtension;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_CONTEXT
    {
        public int dwCertEncodingType;
        public IntPtr pbCertEncoded;
        public int cbCertEncoded;
        public IntPtr pCertInfo;
        public IntPtr hCertStore;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_INFO
    {
        public int dwVersion;
        public CRYPTOAPI_BLOB SerialNumber;
        public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
        public CRYPTOAPI_BLOB Issuer;
        public System.Runtime.InteropServices.ComTypes.FILETIME NotBefore;
        public System.Runtime.InteropServices.ComTypes.FILETIME NotAfter;
        public CRYPTOAPI_BLOB Subject;
        public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
        public CRYPT_BIT_BLOB IssuerUniqueId;
        public CRYPT_BIT_BLOB SubjectUniqueId;
        public int cExtension;
        public IntPtr rgExtension;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_ID
    {
        public int dwIdChoice;
        public CRYPTOAPI_BLOB Issuer;
        public CRYPTOAPI_BLOB SerialNumber;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CRL_CONTEXT
    {
        public int dwCertEncodingType;
        public IntPtr pbCrlEncoded;
        public int cbCrlEncoded;
        public IntPtr pCrlInfo;
        public IntPtr hCertStore;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CRL_INFO
    {
        public int dwVersion;
        public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
        public CRYPTOAPI_BLOB Issuer;
        public long ThisUpdate;
        public long NextUpdate;
        public int cCRLEntry;
        public IntPtr rgCRLEntry;
        public int cExtension;
        public IntPtr rgExtension;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CRL_ENTRY
    {
        public CRYPTOAPI_BLOB SerialNumber;
        public long RevocationDate;
        public int cExtension;
        public IntPtr rgExtension;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CRYPT_ATTRIBUTE
    {
        public IntPtr pszObjId;
        public uint cValue;
        public IntPtr rgValue;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CRYPT_ATTRIBUTES
    {
        public int cAttr;
        public IntPtr rgAttr;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool StreamOutputCallback(IntPtr pvArg, IntPtr pbData, int cbData, bool fFinal);

    [StructLayout(LayoutKind.Sequential)]
    public struct CMSG_STREAM_INFO
    {
        public uint cbContent;
        public StreamOutputCallback pfnStreamOutput;
        public IntPtr pvArg;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CMSG_SIGNER_ENCODE_INFO
    {
        public int cbSize;
        public IntPtr pCertInfo;
        public IntPtr hCryptProv;
        public int dwKeySpec;
        public CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;
        public IntPtr pvHashAuxInfo;
        public int cAuthAttr;
        public IntPtr rgAuthAttr;
        public int cUnauthAttr;
        public IntPtr rgUnauthAttr;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CMSG_SIGNED_ENCODE_INFO
    {
        public CMSG_SIGNED_ENCODE_INFO(int size) : this() { cbSize = size; }

        public int cbSize;
        public int cSigners;
        public IntPtr rgSigners;
        public int cCertEncoded;
        public IntPtr rgCertEncoded;
        public int cCrlEncoded;
        public IntPtr rgCrlEncoded;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CMSG_ENVELOPED_ENCODE_INFO
    {
        public int cbSize;
        public IntPtr hCryptProv;
        public CRYPT_ALGORITHM_IDENTIFIER ContentEncryptionAlgorithm;
        public IntPtr pvEncryptionAuxInfo;
        public int cRecipients;
        public IntPtr rgpRecipients;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CMSG_CTRL_DECRYPT_PARA
    {
        public int cbSize;
        public SafeCryptProvHandle hKey;
        public int dwKeySpec;
        public int dwRecipientIndex;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CMSG_CTRL_ADD_SIGNER_UNAUTH_ATTR_PARA
    {
        public uint cbSize;
        public int dwSignerIndex;
        public CRYPT_INTEGER_BLOB blob;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CRYPT_ENCRYPT_MESSAGE_PARA
    {
        public CRYPT_ENCRYPT_MESSAGE_PARA(int size) : this() { cbSize = size; }

        public int cbSize;
        public int dwMsgEncodingType;
        public IntPtr hCryptProv;
        public CRYPT_ALGORITHM_IDENTIFIER ContentEncryptionAlgorithm;
        public IntPtr pvEncryptionAuxInfo;
        public int dwFlags;
        public int dwInnerContentType;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CRYPT_DECRYPT_MESSAGE_PARA
    {
        public int cbSize;
        public int dwMsgAndCertEncodingType;
        public int cCertStore;
        public IntPtr rghCertStore;
        public int dwFlags;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CRYPT_KEY_PROV_INFO
    {
        public IntPtr pwszContainerName;
        public IntPtr pwszProvName;
        public int dwProvType;
        public int dwFlags;
        public int cProvParam;
        public IntPtr rgProvParam;
        public int dwKeySpec;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_ENHKEY_USAGE
    {
        public uint cUsageIdentifier;
        public IntPtr rgpszUsageIdentifier;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_USAGE_MATCH
    {
        public CertUsageMatchType dwType;
        public CERT_ENHKEY_USAGE Usage;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_CHAIN_PARA
    {
        public int cbSize;
        public CERT_USAGE_MATCH RequestedUsage;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_CHAIN_ENGINE_CONFIG
    {
        public int cbSize;
        public IntPtr hRestrictedRoot;
        public IntPtr hRestrictedTrust;
        public IntPtr hRestrictedOther;
        public int cAdditionalStore;
        public IntPtr rghAdditionalStore;
        public int dwFlags;
        public int dwUrlRetrievalTimeout;
        public int MaximumCachedCertificates;
        public int CycleDetectionModulus;
        public IntPtr hExclusiveRoot;
        public IntPtr hExclusiveTrustedPeople;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_TRUST_STATUS
    {
        public int dwErrorStatus;
        public int dwInfoStatus;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_CHAIN_CONTEXT
    {
        public int cbSize;
        public uint dwErrorStatus;
        public uint dwInfoStatus;
        public int cChain;
        public IntPtr rgpChain;
        public int cLowerQualityChainContext;
        public IntPtr rgpLowerQualityChainContext;
        public bool fHasRevocationFreshnessTime;
        public int dwRevocationFreshnessTime;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_SIMPLE_CHAIN
    {
        public int cbSize;
        public CERT_TRUST_STATUS TrustStatus;
        public int cElement;
        public IntPtr rgpElement;
        public IntPtr pTrustListInfo;
        public bool fHasRevocationFreshnessTime;
        public int dwRevocationFreshnessTime;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_CHAIN_ELEMENT
    {
        public int cbSize;
        public IntPtr pCertContext;
        public CERT_TRUST_STATUS TrustStatus;
        public IntPtr pRevocationInfo;
        public IntPtr pIssuanceUsage;
        public IntPtr pApplicationUsage;
        public IntPtr pwszExtendedErrorInfo;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CRYPT_OID_INFO
    {
        public int cbSize;
        [MarshalAs(UnmanagedType.LPStr)] public string pszOID;
        public IntPtr pwszName;
        public int dwGroupId;
        public int Algid;
        public CRYPTOAPI_BLOB ExtraInfo;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CRYPTUI_WIZ_IMPORT_SRC_INFO
    {
        public int dwSize;
        public int dwSubjectChoice;
        public IntPtr pCertContext;
        public int dwFlags;
        [MarshalAs(UnmanagedType.LPWStr)] public string pwszPassword;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_RDN_ATTR
    {
        [MarshalAs(UnmanagedType.LPStr)] public string pszObjId;
        public int dwValueType;
        public CRYPTOAPI_BLOB Value;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_RDN
    {
        public int cRDNAttr;
        public IntPtr rgRDNAttr;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_NAME_INFO
    {
        public int cRDN;
        public IntPtr rgRDN;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_NAME_VALUE
    {
        public int dwValueType;
        public CRYPTOAPI_BLOB Value;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_ALT_NAME_ENTRY
    {
        public int dwAltNameChoice;
        public CERT_ALT_NAME_ENTRY_VALUE Value;
    }

    /// <summary>The union of CERT_ALT_NAME_ENTRY; every member is a pointer.</summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct CERT_ALT_NAME_ENTRY_VALUE
    {
        [FieldOffset(0)] public IntPtr pwszRfc822Name;
        [FieldOffset(0)] public IntPtr pwszDNSName;
        [FieldOffset(0)] public IntPtr pwszURL;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_ALT_NAME_INFO
    {
        public int cAltEntry;
        public IntPtr rgAltEntry;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_TEMPLATE_EXT
    {
        [MarshalAs(UnmanagedType.LPStr)] public string pszObjId;
        public int dwMajorVersion;
        public bool fMinorVersion;
        public int dwMinorVersion;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_REQUEST_INFO
    {
        public int dwVersion;
        public CRYPTOAPI_BLOB Subject;
        public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
        public int cAttribute;
        public IntPtr rgAttribute;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct CRYPT_ENROLLMENT_NAME_VALUE_PAIR
    {
        public IntPtr pwszName;
        public IntPtr pwszValue;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CRYPT_CSP_PROVIDER
    {
        public int dwKeySpec;
        public IntPtr pwszProviderName;
        public CRYPT_BIT_BLOB Signature;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CRYPT_SMIME_CAPABILITY
    {
        [MarshalAs(UnmanagedType.LPStr)] public string pszObjId;
        public CRYPTOAPI_BLOB Parameters;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CRYPT_SMIME_CAPABILITIES
    {
        public int cCapability;
        public IntPtr rgCapability;
    }

    /// <summary>SIMPLEBLOB with the GOST 28147-89 wrapped session key.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct CRYPT_SIMPLEBLOB
    {
        public byte bType;
        public byte bVersion;
        public short reserved;
        public uint aiKeyAlg;
        public uint Magic;
        public uint EncryptKeyAlgId;
        public fixed byte bSV[8];
        public fixed byte bEncryptedKey[32];
        public fixed byte bMacKey[4];
        // DER of Gost28147-89-BlobParameters, SEQUENCE { encryptionParamSet OID } (13 bytes for the
        // GOST 28147-89 sets).
        public fixed byte bEncryptionParamSet[13];
    }

    /// <summary>Extended version of the provider (PP_VERSION_EX).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PROV_PP_VERSION_EX
    {
        public uint PKZI_Build;
        public uint SKZI_Build;
        public uint TypeDecimal;
    }

    /// <summary>GOST public key blob: header, then the encoded key parameters and the key.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct CRYPT_PUBLICKEYBLOB
    {
        public byte bType;
        public byte bVersion;
        public short reserved;
        public uint aiKeyAlg;
        public uint Magic;
        public uint BitLen;
        // DER of the key parameters, then the key (about 87 bytes for GOST R 34.10-2012 256).
        public fixed byte bParamsAndKey[87];
    }

    /// <summary>CERT_EXTENSION with the OID as a native string pointer and the flag as BOOL.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CERT_EXTENSION_Unsafe
    {
        public IntPtr pszObjId;
        public int fCritical;
        public CRYPTOAPI_BLOB Value;
    }

    /// <summary>Slot and kind of a token, as the native library reports them.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TokenInfo
    {
        public ulong SlotId;
        public uint TokenType;
    }

    /// <summary>One token storage; the strings are UTF-8 pointers owned by the native library.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct StorageInfo
    {
        public TokenInfo TokenInfo;
        public TokenFormatType FormatType;
        public IntPtr TokenName;
        public IntPtr TokenLabel;
        public IntPtr SerialNumber;
        public IntPtr TokenVersion;
    }

    /// <summary>Header of the token storage list: Count entries at StorageInfo.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Storages
    {
        public int Count;
        public IntPtr StorageInfo;
    }
}

namespace NativeLibs.Interfaces.CommonObject.UnsafeStructVersion
{
    [StructLayout(LayoutKind.Sequential)]
    public struct DATA_BLOB_unsafe
    {
        public uint cbData;
        public IntPtr pbData;

        public DATA_BLOB_unsafe(IntPtr pbData, uint cbData)
        {
            this.pbData = pbData;
            this.cbData = cbData;
        }
    }


    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CRYPT_ATTRIBUTE_unsafe
    {
        public byte* pszObjId;
        public int cValue;
        public DATA_BLOB_unsafe* rgValue;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct CRYPT_ATTRIBUTES_unsafe
    {
        public int cAttr;
        public CRYPT_ATTRIBUTE_unsafe* rgAttr;
    }
}
