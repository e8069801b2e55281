/*
 * Creates a new key container and key pair through the native crypto API, then builds and signs an
 * encoded certificate request for that key. CreateCertificateRequest first validates the
 * validity-period parameters. It then calls CreateContainer to acquire a fresh keyset, generate
 * the key and read back the container's full and unique names and storage details, and hands that
 * IntermediateResult to CreateRequest. CreateRequest assembles the subject name, the public key
 * info and a list of request attributes, one of which wraps the encoded extension list, and signs
 * it all with the new key. Every native structure comes from one HeapBlockRetainer that lives
 * through the signing calls, and the provider handle is disposed when CreateCertificateRequest's
 * using block ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Helper.ReenroleManager;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.ReenroleManager;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Model.ReenroleManager;
using IxdeTro.Helper.Static;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.CommonObject.Enums;
using NativeLibs.Interfaces.Handles;
using IxdeTro.SignHashHelper;
using System.Linq;

namespace IxdeTro.CryptoProviders.ReenroleManager
{

    /// <summary>
    /// Holds no per-request state in fields: each CreateCertificateRequest call creates its own
    /// container, provider handle and native allocations.
    /// </summary>
    internal class CertRequestCreator
    {

        /// <summary>
        /// RDN value type codes written into dwValueType. CreateSubject picks one per attribute
        /// OID, and CreateCspSignProviderAttribute and CreateOsVersionAttribute reuse the UTF8 and
        /// IA5 codes.
        /// </summary>
        private const int CERT_RDN_NUMERIC_STRING = 3;

        private const int CERT_RDN_PRINTABLE_STRING = 4;

        private const int CERT_RDN_IA5_STRING = 7;

        private const int CERT_RDN_UTF8_STRING = 13;

        /// <summary>
        /// Native API used for every context, key, parameter, encode and sign call here; its
        /// GetLastError is read right after a failed call to build the exception.
        /// </summary>
        private readonly IElraVo _cryptoNativeApi;

        /// <summary>
        /// Passed only to CryptAcquireContext, when the new key container is created.
        /// </summary>
        private readonly IVellaTecTokenLogon _tokenLogon;

        /// <summary>
        /// Each IntermediateResult exception thrown here goes through LogException with this
        /// logger, and the encode helpers receive it too.
        /// </summary>
        private readonly ICryptoLoggerAdapter _logger;

        /// <summary>
        /// Message template whose {0} is filled with a description of the object being encoded and
        /// passed to CryptEncodeObject as its error text.
        /// </summary>
        private readonly string _errorEncodingObjTemplate = "Не удалось закодировать объект {0}";

        /// <summary>
        /// Carries what CreateContainer learned about the new container into CreateRequest. As a
        /// struct it is copied when passed, but the copies share one provider handle object, so
        /// disposing the copy in CreateCertificateRequest releases the handle CreateRequest used.
        /// </summary>
        private struct IntermediateResult : IDisposable
        {
            public string containerNameFQCN;
            public string containerNameQnique;
            /// <summary>
            /// Set from the prefix of the unique container name: FAT12 gives 0, DS 1, REGISTRY 2,
            /// HDIMAGE 3, SCARD or an empty name 4, anything else -1. It stays at its default 0
            /// when that name cannot be read.
            /// </summary>
            public int storageType;
            public string storageName;
            /// <summary>
            /// Filled only for storage type 0 when the container name is longer than 10 characters.
            /// </summary>
            public string volumeLabel;
            /// <summary>
            /// Provider context opened with CRYPT_NEWKEYSET; the key pair is generated in it and it
            /// is the handle used for signing.
            /// </summary>
            public SafeCryptProvHandle provider;
            public string providerName;
            /// <summary>
            /// Second backslash-separated part of the unique name, set only for storage type 4 when
            /// there are at least three parts.
            /// </summary>
            public string tokenAppType;
            public void Dispose()
            {
                provider?.Dispose();
            }
        }

        public CertRequestCreator(IElraVo cryptoNativeApi, IVellaTecTokenLogon tokenLogon, ICryptoLoggerAdapter logger)
        {
            _cryptoNativeApi = cryptoNativeApi;
            _tokenLogon = tokenLogon;
            _logger = logger;
        }

        /// <summary>
        /// Validation runs before any native call, so bad dates throw without a container being
        /// created. If CreateRequest throws, the using block still disposes the provider handle.
        /// </summary>
        public ICertRequestResult CreateCertificateRequest(CertRequestParams requestParams)
        {
            CheckParams(requestParams);

            using (IntermediateResult intermediateResult = CreateContainer(requestParams))
            {
                return CreateRequest(requestParams, intermediateResult);
            }
        }

        /// <summary>
        /// Checks dates only when Months is not positive; a positive Months wins and both dates are
        /// ignored, the same precedence CreateRequest uses. With no StartDate nothing is checked.
        /// Example: Months 0 with StartDate and ExpirationDate both today fails the last check,
        /// because the end must be strictly later.
        /// </summary>
        private void CheckParams(CertRequestParams requestParams)
        {
            if (requestParams.Months > 0) return;

            if (requestParams.StartDate != null)
            {
                // DateTime.Today is midnight of the current local day, so any start time on today
                // passes.
                if (requestParams.StartDate < DateTime.Today)
                {
                    throw new ArgumentException("Дата начала действия должна быть не раньше текущей даты");
                }
            }

            if(requestParams.StartDate != null)
            {
                if(requestParams.ExpirationDate == null)
                {
                    throw new ArgumentException("Дата окончания действия не указана");
                }
            }

            if (requestParams.StartDate != null)
            {
                if(requestParams.ExpirationDate != null)
                {
                    if (requestParams.ExpirationDate <= requestParams.StartDate)
                    {
                        throw new ArgumentException("Дата окончания действия должна быть позже даты начала действия");
                    }
                }
            }
        }

        /// <summary>
        /// Fills a CERT_REQUEST_INFO with pointers into retainer memory and signs it with the key
        /// generated in CreateContainer. The result carries the encoded request bytes plus the
        /// container and storage details from interData.
        /// </summary>
        private unsafe CertRequestResult CreateRequest(CertRequestParams requestParams, IntermediateResult interData)
        {
            var requestInfo = new CERT_REQUEST_INFO();

            // The PIN is set on the same provider handle again before the public key is read and
            // the request is signed.
            _cryptoNativeApi.CryptSetProvParam(interData.provider, CryptProvParam.PP_SIGNATURE_PIN, requestParams.Password.EncodeToNativeAscii(), 0);

            // All native memory for the request comes from this retainer. Every builder below
            // receives it, so the pointers they return are used before the block ends, and the
            // signing calls run inside it.
            using (var heapBlocks = new HeapBlockRetainer())
            {
                // The public key info is read from the key generated in CreateContainer, through
                // the same provider handle.
                requestInfo.SubjectPublicKeyInfo = ReenrollManagerHelper.GetPublicKeyInfo(_cryptoNativeApi, interData.provider, heapBlocks, _logger);

                requestInfo.dwVersion = 0;
                // The DN string becomes an encoded X509 name blob; CreateSubject chooses each
                // attribute's value type.
                requestInfo.Subject = CreateSubject(requestParams.DN, heapBlocks);

                // Attribute order in the request follows this list: OS version, extensions, CSP
                // provider, then the optional validity period.
                var attributes = new List<CRYPT_ATTRIBUTE>();
                attributes.Add(CreateOsVersionAttribute(heapBlocks));
                attributes.Add(CreateExtentionsAttribute(CreateExtentionsList(requestParams, heapBlocks), heapBlocks));
                // Key spec 1 matches the value given to CryptGenKey in CreateContainer and to the
                // signing calls below.
                attributes.Add(CreateCspProviderAttribute(1, interData.providerName, heapBlocks));

                // Months takes precedence over dates, as in CheckParams. With Months 0 and only
                // StartDate set, CheckParams has already thrown, so the inner check matters only
                // when both dates are present. With neither date, no period attribute is added.
                if (requestParams.Months > 0)
                {
                    attributes.Add(CreateCertPeriodAttribute(requestParams.Months, heapBlocks));
                }
                else if (requestParams.StartDate != null)
                {
                    if (requestParams.ExpirationDate != null)
                    {
                        attributes.Add(CreateCertPeriodAttribute((DateTime)requestParams.StartDate, (DateTime)requestParams.ExpirationDate, heapBlocks));
                    }
                }

                // Copies the managed attributes into one contiguous native array for rgAttribute.
                // cAttribute must equal the number of entries written, here attributes.Count.
                var pAttr = heapBlocks.Alloc(Marshal.SizeOf(typeof(CRYPT_ATTRIBUTE)) * attributes.Count);
                var attrPtr = (CRYPT_ATTRIBUTE*)pAttr;
                foreach (var attribute in attributes)
                {
                    attrPtr->pszObjId = attribute.pszObjId;
                    attrPtr->cValue = attribute.cValue;
                    attrPtr->rgValue = attribute.rgValue;
                    attrPtr++;
                }
                requestInfo.cAttribute = attributes.Count;
                requestInfo.rgAttribute = pAttr;

                // The signature algorithm OID depends on the provider category. An empty result
                // means no algorithm is known for it, and the request is not signed.
                var szHashMethod = CertRequestHelper.SignatureAlgorithmByCryptoProviderCategory(requestParams.LocalProvider);
                if (string.IsNullOrEmpty(szHashMethod))
                {
                    throw new IxdeTroException(ErrorCodes.ChipperAlgorithmNotSupportedExceprion, "Не удалось определить хеш-метод", 0).LogException(_logger);
                }

                var keySignAlgo = new CRYPT_ALGORITHM_IDENTIFIER(szHashMethod);

                // ContainerName joins the full and unique container names with "||". When a name
                // query failed in CreateContainer, the name built there takes its place.
                var result = new CertRequestResult
                {
                    ContainerName = interData.containerNameFQCN + "||" + interData.containerNameQnique,
                    StorageName = interData.storageName,
                    StorageType = interData.storageType,
                    VolumeLabel = interData.volumeLabel,
                    TokenAppType = interData.tokenAppType,
                };

                // Both structures are copied into retainer memory so the native calls get stable
                // pointers.
                var pRequestInfo = heapBlocks.AllocStruct(requestInfo);
                var pKeySignAlgo = heapBlocks.AllocStruct(keySignAlgo);

                int status = 0;
                // Size query: the call runs with a null output buffer so that status receives the
                // required byte count. The call at 186 then fills a buffer of exactly that size.
                // The arguments 1, MyEncodingType and 4 are passed unchanged to
                // CryptSignAndEncodeCertificate and must be identical in both calls, or the size
                // from this call may not fit the second.
                if (!_cryptoNativeApi.CryptSignAndEncodeCertificate(interData.provider, 1, CommonConst.MyEncodingType, 4, pRequestInfo, pKeySignAlgo, IntPtr.Zero, null, ref status))
                {
                    throw new IxdeTroException(ErrorCodes.CspException, _cryptoNativeApi.GetLastError).LogException(_logger);
                }

                result.BdRequest = new byte[status];

                if (!_cryptoNativeApi.CryptSignAndEncodeCertificate(interData.provider, 1, CommonConst.MyEncodingType, 4, pRequestInfo, pKeySignAlgo, IntPtr.Zero, result.BdRequest, ref status))
                {
                    throw new IxdeTroException(ErrorCodes.CspException, _cryptoNativeApi.GetLastError).LogException(_logger);
                }

                return result;
            }
        }

        /// <summary>
        /// Turns a DN string into an encoded X509 name. Each (type, value) pair from SplitDN
        /// becomes its own RDN holding a single attribute, in the order SplitDN returns them, so no
        /// multi-valued RDNs are produced. The returned blob points into heapBlocks.
        /// </summary>
        private unsafe CRYPTOAPI_BLOB CreateSubject(string DN, HeapBlockRetainer heapBlocks)
        {
            var parsedDN = CertRequestHelper.SplitDN(DN, true);

            var rdnAttrList = new List<CERT_RDN_ATTR>();
            foreach (var item in parsedDN)
            {
                var szType = item.Item1;
                var szValue = item.Item2;

                CERT_RDN_ATTR rdnAttribute = new CERT_RDN_ATTR();
                rdnAttribute.pszObjId = szType;
                
                // The OIDs listed first get numeric-string encoding and the next two get printable
                // and IA5 strings; every other type falls back to UTF8. The non-short-circuit |
                // evaluates every comparison but yields the same result as ||.
                if (szType == @"1.2.643.100.1" | szType == @"1.2.643.100.3" | szType == @"1.2.643.100.5" |
                    szType == @"1.2.643.3.131.1.1" | szType == @"1.2.643.3.141.1.1" | szType == @"1.2.643.3.141.1.2" |
                    szType == @"1.2.643.100.4")
                {
                    rdnAttribute.dwValueType = CERT_RDN_NUMERIC_STRING;
                }
                else if (szType == @"2.5.4.6")
                {
                    rdnAttribute.dwValueType = CERT_RDN_PRINTABLE_STRING;
                }
                else if (szType == @"1.2.840.113549.1.9.1")
                {
                    rdnAttribute.dwValueType = CERT_RDN_IA5_STRING;
                }
                else
                {
                    rdnAttribute.dwValueType = CERT_RDN_UTF8_STRING;
                }

                // Only UTF8-typed values go through EncodeToNativeUnicode. All other types use
                // Encoding.ASCII, which turns any non-ASCII character into '?'.
                var bValue = rdnAttribute.dwValueType == CERT_RDN_UTF8_STRING ?
                    szValue.EncodeToNativeUnicode(false) : Encoding.ASCII.GetBytes(szValue);
                rdnAttribute.Value = new CRYPTOAPI_BLOB
                {
                    cbData = bValue.Length,
                    pbData = heapBlocks.AllocBytes(bValue),
                };
                rdnAttrList.Add(rdnAttribute);
            }

            // Builds the RDN array. Each entry points at a separately allocated copy of one
            // attribute, so cRDNAttr is 1 in every entry.
            var structSize = Marshal.SizeOf(typeof(CERT_RDN_ATTR));
            var pAttrs = heapBlocks.Alloc(structSize * rdnAttrList.Count);
            var ptr = (CERT_RDN*)pAttrs;

            foreach (var attr in rdnAttrList)
            {
                var pRdnAttr = heapBlocks.Alloc(Marshal.SizeOf<CERT_RDN_ATTR>(attr));
                Marshal.StructureToPtr<CERT_RDN_ATTR>(attr, pRdnAttr, false);
                ptr->cRDNAttr = 1;
                ptr->rgRDNAttr = pRdnAttr;
                ptr++;
            }

            var name_info = new CERT_NAME_INFO
            {
                cRDN = rdnAttrList.Count,
                rgRDN = pAttrs
            };

            var pCert_name_info = heapBlocks.AllocStruct(name_info);

            // The name info and everything it points to is encoded into a managed byte array, then
            // copied back into retainer memory for the returned blob.
            var encodedDataBuf = CertRequestHelper.CryptEncodeObject(_cryptoNativeApi, 1 /* X509_ASN_ENCODING */,
                7 /* X509_NAME*/, pCert_name_info, String.Format(_errorEncodingObjTemplate, "Атрибуты"), _logger);

            var result = new CRYPTOAPI_BLOB
            {
                cbData = encodedDataBuf.Length,
                pbData = heapBlocks.AllocBytes(encodedDataBuf)
            };

            return result;
        }
        /// <summary>
        /// The alternative names are encoded entirely by GetAltNameInfoBuf; this method only wraps
        /// the bytes as a non-critical extension. It is called only when AltNames has at least one
        /// entry.
        /// </summary>
        private CERT_EXTENSION CreateCertAltNameExtension(IList<KeyValuePair<string, string>> altNames, HeapBlockRetainer heapBlocks)
        {
            var bRet = CertRequestHelper.GetAltNameInfoBuf(_cryptoNativeApi, altNames, heapBlocks, _logger);

            var cert_extension = new CERT_EXTENSION
            {
                pszObjId = OIDs.szOID_SUBJECT_ALT_NAME2,
                fCritical = false,
                Value = new CRYPTOAPI_BLOB
                {
                    cbData = bRet.Length,
                    pbData = heapBlocks.AllocBytes(bRet)
                }
            };

            return cert_extension;
        }
        /// <summary>
        /// Encodes a template extension naming certTemplateStr with major version 1.
        /// CreateExtentionsList passes either CertTemplate or, when that is empty and EKU has
        /// exactly one entry, that entry.
        /// </summary>
        private CERT_EXTENSION CreateCertTemplateExtension(string certTemplateStr, HeapBlockRetainer heapBlocks)
        {
            var cert_template_ext = new CERT_TEMPLATE_EXT
            {
                dwMajorVersion = 1,
                pszObjId = certTemplateStr
            };

            var pTemplateExt = heapBlocks.AllocStruct(cert_template_ext);

            var encodedDataBuf = CertRequestHelper.CryptEncodeObject(_cryptoNativeApi, CertEncodingType.DEFAULT,
                64 /* X509_CERTIFICATE_TEMPLATE */, pTemplateExt, String.Format(_errorEncodingObjTemplate, "Шаблон"), _logger);

            var result = new CERT_EXTENSION
            {
                pszObjId = "1.3.6.1.4.1.311.21.7",
                fCritical = false,
                Value = new CRYPTOAPI_BLOB
                {
                    cbData = encodedDataBuf.Length,
                    pbData = heapBlocks.AllocBytes(encodedDataBuf)
                }
            };

            return result;
        }
        /// <summary>
        /// Builds the key usage extension from a fixed bit value. It is the only extension in this
        /// class marked critical.
        /// </summary>
        private CERT_EXTENSION CreateKeyUsageExtension(HeapBlockRetainer heapBlocks)
        {
            // BitConverter.GetBytes yields this int's four bytes in machine byte order, and cbData
            // covers all four, so the bit blob given to the encoder is four bytes long.
            var psKeyUsageBits = 0xF0;

            var Bits = new CRYPT_BIT_BLOB
            {
                cbData = sizeof(UInt32),
                pbData = heapBlocks.AllocBytes(BitConverter.GetBytes(psKeyUsageBits)),
            };

            var pBits = heapBlocks.AllocStruct(Bits);

            var encodedDataBuf = CertRequestHelper.CryptEncodeObject(_cryptoNativeApi, CertEncodingType.DEFAULT,
                14 /* X509_KEY_USAGE */, pBits, String.Format(_errorEncodingObjTemplate, "Использование ключа"), _logger);

            var result = new CERT_EXTENSION
            {
                pszObjId = OIDs.szOID_KEY_USAGE,
                fCritical = true,
                Value = new CRYPTOAPI_BLOB
                {
                    cbData = encodedDataBuf.Length,
                    pbData = heapBlocks.AllocBytes(encodedDataBuf),
                }
            };
            return result;
        }
        /// <summary>
        /// Encodes an S/MIME capabilities extension that lists one hash algorithm chosen by
        /// provider category. HashMethodByCryptoProviderCategory is a separate lookup from the
        /// signature algorithm in CreateRequest, and an empty result throws before anything is
        /// encoded.
        /// </summary>
        private CERT_EXTENSION CreateMimeCapabilitiesExtension(CspType localProvider, HeapBlockRetainer heapBlocks)
        {
            var szHashMethod = CertRequestHelper.HashMethodByCryptoProviderCategory(localProvider);
            if (string.IsNullOrEmpty(szHashMethod))
            {
                throw new IxdeTroException(ErrorCodes.ChipperAlgorithmNotSupportedExceprion, "Не удалось определить хеш-метод", 0).LogException(_logger);
            }

            byte[] encodedDataBuf;
            // On Windows the structure is encoded through CryptoAPI. On other platforms a managed
            // DER encoder is used, and its failures are wrapped in IxdeTroException.
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows))
            {
                // The capability carries only its OID, with no parameters.
                var capability = new CRYPT_SMIME_CAPABILITY
                {
                    pszObjId = szHashMethod
                };
                var pCapability = heapBlocks.AllocStruct(capability);

                var capabilities = new CRYPT_SMIME_CAPABILITIES
                {
                    cCapability = 1,
                    rgCapability = pCapability
                };
                var pCapabilities = heapBlocks.AllocStruct(capabilities);

                encodedDataBuf = CertRequestHelper.CryptEncodeObject(_cryptoNativeApi, CertEncodingType.PKCS_7_PKCS_7_ASN_ENCODING,
                42 /* PKCS_SMIME_CAPABILITIES */, pCapabilities, String.Format(_errorEncodingObjTemplate, "Возможности SMIME"), _logger);

            }
            else
            {
                try
                {
                    // Encodes the single capability from the OID alone, without retainer memory.
                    encodedDataBuf = SmimeCapabilitiesDerEncoder.EncodeSingleCapability(szHashMethod);
                }
                catch (Exception ex)
                {
                    throw new IxdeTroException(ex, ErrorCodes.CertRequestCreatorError,
                         String.Format(_errorEncodingObjTemplate, "Возможности SMIME"), 0).LogException(_logger);
                }                                
            }
            
            var result = new CERT_EXTENSION
            {
                pszObjId = OIDs.szOID_RSA_SMIMECapabilities,
                fCritical = false,
                Value = new CRYPTOAPI_BLOB
                {
                    cbData = encodedDataBuf.Length,
                    pbData = heapBlocks.AllocBytes(encodedDataBuf)
                }
            };
            return result;
        }
        /// <summary>
        /// Builds the enhanced key usage extension from the split EKU strings. Each OID is copied
        /// into retainer memory as an ASCII string, and its pointer is stored in a native array of
        /// arrEKU.Length pointers. Entries are used exactly as split, so "a, b" yields a second OID
        /// with a leading space.
        /// </summary>
        private unsafe CERT_EXTENSION CreateExtEnhKeyUsageExtension(string[] arrEKU, HeapBlockRetainer heapBlocks)
        {
            var pEKULIST = heapBlocks.Alloc(Marshal.SizeOf(typeof(IntPtr)) * arrEKU.Length);
            var pEKULISTPtr = (IntPtr*)pEKULIST;
            foreach (var oid in arrEKU)
            {
                *pEKULISTPtr = heapBlocks.AllocAsciiString(oid);
                pEKULISTPtr++;
            }

            var enhkeyusage = new CERT_ENHKEY_USAGE
            {
                cUsageIdentifier = (uint)arrEKU.Length,
                rgpszUsageIdentifier = pEKULIST
            };
            var pEnhKeyUsage = heapBlocks.AllocStruct(enhkeyusage);

            // The struct type is passed as the extension OID string rather than a numeric type
            // code.
            var encodedDataBuf = CertRequestHelper.CryptEncodeObject(_cryptoNativeApi, CertEncodingType.DEFAULT,
                OIDs.szOID_ENHANCED_KEY_USAGE, pEnhKeyUsage, String.Format(_errorEncodingObjTemplate, "Улучшенный ключ"), _logger);

            var result = new CERT_EXTENSION
            {
                pszObjId = OIDs.szOID_ENHANCED_KEY_USAGE,
                fCritical = false,
                Value = new CRYPTOAPI_BLOB
                {
                    cbData = encodedDataBuf.Length,
                    pbData = heapBlocks.AllocBytes(encodedDataBuf)
                }
            };
            return result;
        }
        /// <summary>
        /// The int is handed to the encoder as a pointer to its four bytes, and the encoded integer
        /// becomes a non-critical extension under the given OID. Example: identificationKind 2 is
        /// encoded as the integer 2.
        /// </summary>
        private CERT_EXTENSION CreateIdentificationKindExtension(int identificationKind, HeapBlockRetainer heapBlocks)
        {
            var encodedDataBuf = CertRequestHelper.CryptEncodeObject(_cryptoNativeApi, CertEncodingType.DEFAULT,
                27 /* X509_INTEGER */, heapBlocks.AllocBytes(BitConverter.GetBytes(identificationKind)), String.Format(_errorEncodingObjTemplate, "Параметр IdentificationKind"), _logger);

            var result = new CERT_EXTENSION
            {
                pszObjId = "1.2.643.100.114",
                fCritical = false,
                Value = new CRYPTOAPI_BLOB
                {
                    cbData = encodedDataBuf.Length,
                    pbData = heapBlocks.AllocBytes(encodedDataBuf),
                }
            };
            return result;
        }
        /// <summary>
        /// Builds a non-critical extension, not a request attribute, from the provider-category
        /// string given by SubjectSignProviderByCryptoProviderCategory, encoded as a UTF8-typed
        /// name value. CreateExtentionsList adds it only when LocalProvider is not CRYPTOPRO_CSP.
        /// </summary>
        private CERT_EXTENSION CreateCspSignProviderAttribute(CspType provider, HeapBlockRetainer heapBlocks)
        {
            // The bytes come from EncodeToNativeUnicode, and cbData is set to their count.
            var wideProvider = CertRequestHelper.SubjectSignProviderByCryptoProviderCategory(provider).EncodeToNativeUnicode(false);

            var attributeBlob = new CERT_NAME_VALUE
            {
                dwValueType = CERT_RDN_UTF8_STRING,
                Value = new CRYPTOAPI_BLOB
                {
                    cbData = wideProvider.Length,
                    pbData = heapBlocks.AllocBytes(wideProvider),
                }
            };
            var pAttributeBlob = heapBlocks.AllocStruct(attributeBlob);

            var encodedDataBuf = CertRequestHelper.CryptEncodeObject(_cryptoNativeApi, CertEncodingType.PKCS_7_PKCS_7_ASN_ENCODING, 6, pAttributeBlob, String.Format(_errorEncodingObjTemplate, "Средство электронной подписи владельца"), _logger);
            var result = new CERT_EXTENSION
            {
                pszObjId = "1.2.643.100.111",
                fCritical = false,
                Value = new CRYPTOAPI_BLOB
                {
                    cbData = encodedDataBuf.Length,
                    pbData = heapBlocks.AllocBytes(encodedDataBuf),
                }
            };
            return result;
        }
        /// <summary>
        /// Collects extensions in a fixed order: alternative names if present, then template and
        /// usage extensions, identification kind, and the signing tool one. Example: empty template
        /// with EKU "x" gives one template extension for "x" and no usage ones. Template "T" with
        /// EKU "a,b" gives template T plus key usage, S/MIME and EKU for a and b. Template "T" with
        /// EKU "a" also takes the else branch, because its condition needs an empty template.
        /// </summary>
        private List<CERT_EXTENSION> CreateExtentionsList(CertRequestParams requestParams, HeapBlockRetainer heapBlocks)
        {
            var extentionList = new List<CERT_EXTENSION>();

            if (requestParams.AltNames?.Count > 0)
            {
                extentionList.Add(CreateCertAltNameExtension(requestParams.AltNames, heapBlocks));
            }

            // Split returns at least one element, so an empty EKU string gives one empty entry,
            // which with an empty CertTemplate takes the single-entry template path.
            var arrEKU = requestParams.EKU.Split(',');
            if (!string.IsNullOrEmpty(requestParams.CertTemplate))
            {
                extentionList.Add(CreateCertTemplateExtension(requestParams.CertTemplate, heapBlocks));
            }
            if (string.IsNullOrEmpty(requestParams.CertTemplate) && arrEKU != null && arrEKU.Length == 1)
            {
                extentionList.Add(CreateCertTemplateExtension(arrEKU[0], heapBlocks));
            }
            else
            {
                extentionList.Add(CreateKeyUsageExtension(heapBlocks));
                extentionList.Add(CreateMimeCapabilitiesExtension(requestParams.LocalProvider, heapBlocks));
                extentionList.Add(CreateExtEnhKeyUsageExtension(arrEKU, heapBlocks));
            }

            extentionList.Add(CreateIdentificationKindExtension(requestParams.IdentificationKind, heapBlocks));

            if (requestParams.LocalProvider != CspType.CRYPTOPRO_CSP)
            {
                extentionList.Add(CreateCspSignProviderAttribute(requestParams.LocalProvider, heapBlocks));
            }

            return extentionList;
        }
        /// <summary>
        /// Packs every extension into one X509_EXTENSIONS encoding and wraps it as a single-valued
        /// request attribute. The native array is sized as CERT_EXTENSION_Unsafe times the
        /// extension count.
        /// </summary>
        private unsafe CRYPT_ATTRIBUTE CreateExtentionsAttribute(List<CERT_EXTENSION> extensions, HeapBlockRetainer heapBlocks)
        {
            var pExtensions = heapBlocks.Alloc(Marshal.SizeOf(typeof(CERT_EXTENSION_Unsafe)) * extensions.Count);
            var pExtensionsPtr = (CERT_EXTENSION_Unsafe*)pExtensions;
            foreach (var elem in extensions)
            {
                // The managed CERT_EXTENSION is re-laid into
                // the unsafe layout so that pszObjId becomes a native ASCII pointer and fCritical
                // becomes an int flag.
                pExtensionsPtr->pszObjId = heapBlocks.AllocAsciiString(elem.pszObjId);
                pExtensionsPtr->fCritical = elem.fCritical ? 1 : 0;
                pExtensionsPtr->Value.cbData = elem.Value.cbData;
                pExtensionsPtr->Value.pbData = elem.Value.pbData;
                pExtensionsPtr++;
            }

            var extns = new CERT_EXTENSIONS
            {
                cExtension = extensions.Count,
                rgExtension = pExtensions
            };
            var pExtns = heapBlocks.AllocStruct(extns);
            // The rgExtension pointers still point into the same retainer when the structure is
            // encoded here.
            var encodedDataBuf = CertRequestHelper.CryptEncodeObject(_cryptoNativeApi, CertEncodingType.PKCS_7_PKCS_7_ASN_ENCODING,
                5 /* X509_EXTENSIONS */, pExtns, String.Format(_errorEncodingObjTemplate, "Расширения сертификата"), _logger);

            var extBlob = new CRYPTOAPI_BLOB
            {
                cbData = encodedDataBuf.Length,
                pbData = heapBlocks.AllocBytes(encodedDataBuf),
            };

            // The attribute value is a pointer to one blob holding the encoded extensions, so
            // cValue is 1.
            var result = new CRYPT_ATTRIBUTE
            {
                pszObjId = heapBlocks.AllocAsciiString(OIDs.szOID_CERT_EXTENSIONS),
                cValue = 1,
                rgValue = heapBlocks.AllocStruct(extBlob)
            };
            return result;
        }
        /// <summary>
        /// Encodes a fixed version string as an IA5 name value and wraps it as a one-value
        /// attribute. The string is a literal and is not read from the running system.
        /// </summary>
        private CRYPT_ATTRIBUTE CreateOsVersionAttribute(HeapBlockRetainer heapBlocks)
        {
            var sz = @"5.2.3790.2";
            var osVersion = new CERT_NAME_VALUE
            {
                dwValueType = CERT_RDN_IA5_STRING,
                Value = new CRYPTOAPI_BLOB
                {
                    cbData = sz.Length,
                    pbData = heapBlocks.AllocAsciiString(sz)
                }
            };
            var pOsVersion = heapBlocks.AllocStruct(osVersion);

            var encodedDataBuf = CertRequestHelper.CryptEncodeObject(_cryptoNativeApi, CertEncodingType.PKCS_7_PKCS_7_ASN_ENCODING, 6, pOsVersion, String.Format(_errorEncodingObjTemplate, "Версия ОС"), _logger);

            var encodedData = new CRYPTOAPI_BLOB
            {
                cbData = encodedDataBuf.Length,
                pbData = heapBlocks.AllocBytes(encodedDataBuf)
            };
            var pAttributeValue = heapBlocks.AllocStruct(encodedData);

            var result = new CRYPT_ATTRIBUTE
            {
                pszObjId = heapBlocks.AllocAsciiString(OIDs.szOID_OS_VERSION),
                cValue = 1,
                rgValue = pAttributeValue
            };

            return result;
        }
        /// <summary>
        /// Encodes the provider name and key spec as the enrollment CSP provider structure, with an
        /// empty signature bit blob. The same OID serves as both the encoding struct type and the
        /// attribute OID.
        /// </summary>
        private CRYPT_ATTRIBUTE CreateCspProviderAttribute(int dwKeyType, string providerName, HeapBlockRetainer heapBlocks)
        {
            var cryptCspProvider = new CRYPT_CSP_PROVIDER
            {
                dwKeySpec = dwKeyType,
                pwszProviderName = heapBlocks.AllocWideString(providerName),
                Signature = new CRYPT_BIT_BLOB
                {
                    cbData = 0,
                    pbData = IntPtr.Zero,
                }
            };
            var pCryptCspProvider = heapBlocks.AllocStruct(cryptCspProvider);

            var encodedDataBuf = CertRequestHelper.CryptEncodeObject(_cryptoNativeApi, CertEncodingType.PKCS_7_PKCS_7_ASN_ENCODING,
                OIDs.szOID_ENROLLMENT_CSP_PROVIDER, pCryptCspProvider, String.Format(_errorEncodingObjTemplate, "Крипто провайдер"), _logger);

            var encodedData = new CRYPTOAPI_BLOB
            {
                cbData = encodedDataBuf.Length,
                pbData = heapBlocks.AllocBytes(encodedDataBuf),
            };
            var pAttributeValue = heapBlocks.AllocStruct(encodedData);

            var result = new CRYPT_ATTRIBUTE
            {
                pszObjId = heapBlocks.AllocAsciiString(OIDs.szOID_ENROLLMENT_CSP_PROVIDER),
                cValue = 1,
                rgValue = pAttributeValue
            };

            return result;
        }
        /// <summary>
        /// Builds the validity attribute for a month count: two name/value pairs, each encoded on
        /// its own and stored as one value of a single attribute. Example: months 6 gives
        /// CpRaCertPeriod "6" and CpRaCertPeriodUnits "Months", so cValue is 2. CreateRequest calls
        /// it only with months above zero.
        /// </summary>
        private unsafe CRYPT_ATTRIBUTE CreateCertPeriodAttribute(int months, HeapBlockRetainer heapBlocks)
        {
            var periodPair = new CRYPT_ENROLLMENT_NAME_VALUE_PAIR
            {
                pwszName = heapBlocks.AllocWideString("CpRaCertPeriod"),
                pwszValue = heapBlocks.AllocWideString((months > 0) ? months.ToString() : "12")
            };

            var periodUnitsPair = new CRYPT_ENROLLMENT_NAME_VALUE_PAIR
            {
                pwszName = heapBlocks.AllocWideString("CpRaCertPeriodUnits"),
                pwszValue = heapBlocks.AllocWideString("Months")
            };

            var listPair = new List<CRYPT_ENROLLMENT_NAME_VALUE_PAIR>();
            if (months > 0)
            {
                listPair.Add(periodPair);
                listPair.Add(periodUnitsPair);
            }

            // The value array is a native array of blobs, one per encoded pair, written in list
            // order.
            var pPairAttrs = heapBlocks.Alloc(Marshal.SizeOf(typeof(CRYPTOAPI_BLOB)) * listPair.Count);
            var ptr = (CRYPTOAPI_BLOB*)pPairAttrs;
            foreach (var pair in listPair)
            {
                var encodedDataBuf = CertRequestHelper.CryptEncodeObject(_cryptoNativeApi, CertEncodingType.PKCS_7_PKCS_7_ASN_ENCODING,
                    OIDs.szOID_ENROLLMENT_NAME_VALUE_PAIR, heapBlocks.AllocStruct(pair),
                    String.Format(_errorEncodingObjTemplate, "ENROLLMENT_NAME_VALUE"), _logger);

                ptr->cbData = encodedDataBuf.Length;
                ptr->pbData = heapBlocks.AllocBytes(encodedDataBuf);
                ptr++;
            }

            var result = new CRYPT_ATTRIBUTE
            {
                pszObjId = heapBlocks.AllocAsciiString(OIDs.szOID_ENROLLMENT_NAME_VALUE_PAIR),
                cValue = (uint)listPair.Count,
                rgValue = pPairAttrs
            };

            return result;
        }

        /// <summary>
        /// Date-based counterpart of the month overload, built the same way from a start pair and
        /// an expiration pair, so cValue is always 2.
        /// </summary>
        private unsafe CRYPT_ATTRIBUTE CreateCertPeriodAttribute(DateTime startDate, DateTime expirationDate, HeapBlockRetainer heapBlocks)
        {
            var startDatePair = new CRYPT_ENROLLMENT_NAME_VALUE_PAIR
            {
                pwszName = heapBlocks.AllocWideString("CpRaStartDate"),
                pwszValue = heapBlocks.AllocWideString(startDate.ToString("yyyyMMddHHmmsszzz"))
            };

            var expirationDatePair = new CRYPT_ENROLLMENT_NAME_VALUE_PAIR
            {
                pwszName = heapBlocks.AllocWideString("CpRaExpirationDate"),
                pwszValue = heapBlocks.AllocWideString(expirationDate.ToString("yyyyMMddHHmmsszzz"))
            };

            var listPair = new List<CRYPT_ENROLLMENT_NAME_VALUE_PAIR>();
            listPair.Add(startDatePair);
            listPair.Add(expirationDatePair);

            var pPairAttrs = heapBlocks.Alloc(Marshal.SizeOf(typeof(CRYPTOAPI_BLOB)) * listPair.Count);
            var ptr = (CRYPTOAPI_BLOB*)pPairAttrs;
            foreach (var pair in listPair)
            {
                var encodedDataBuf = CertRequestHelper.CryptEncodeObject(_cryptoNativeApi, CertEncodingType.PKCS_7_PKCS_7_ASN_ENCODING,
                    OIDs.szOID_ENROLLMENT_NAME_VALUE_PAIR, heapBlocks.AllocStruct(pair),
                    String.Format(_errorEncodingObjTemplate, "ENROLLMENT_NAME_VALUE"), _logger);

                ptr->cbData = encodedDataBuf.Length;
                ptr->pbData = heapBlocks.AllocBytes(encodedDataBuf);
                ptr++;
            }

            var result = new CRYPT_ATTRIBUTE
            {
                pszObjId = heapBlocks.AllocAsciiString(OIDs.szOID_ENROLLMENT_NAME_VALUE_PAIR),
                cValue = (uint)listPair.Count,
                rgValue = pPairAttrs
            };

            return result;
        }


        /// <summary>
        /// Creates a new key container and key pair, then gathers naming and storage details for
        /// the request result. The container name is generated from the values GetDnField finds for
        /// SN and INN, each looked up under the two keys given.
        /// </summary>
        private IntermediateResult CreateContainer(CertRequestParams requestParams)
        {
            Dictionary<string, string> DN = CertRequestHelper.ParseDn(requestParams.DN);

            string SN = CertRequestHelper.GetDnField(DN, "SN", "2.5.4.4");
            string INN = CertRequestHelper.GetDnField(DN, "1.2.643.100.4", "1.2.643.3.131.1.1");
            // With a StorageName, the generated name is prefixed: StorageName "R1" and generated
            // name "abc" give \\.\R1\abc.
            string containerName = CertRequestHelper.GenContainerNameByCnAndINN(SN, INN);
            if (!String.IsNullOrEmpty(requestParams.StorageName))
            {
                containerName = @"\\.\" + requestParams.StorageName + "\\" + containerName;
            }

            var (dwProvType, strProviderName) = ReenrollManagerHelper.TranslateCryptoProviderCategory(requestParams.LocalProvider);

            // CRYPT_NEWKEYSET makes acquisition create a fresh container, so an existing container
            // of the same name fails with NTE_EXISTS, which the switch below reports separately.
            // For LocalMachine the machine keyset flag is added.
            var pFlags = CryptAcquireContextFlags.CRYPT_NEWKEYSET;
            if (requestParams.StoreLocation == StoreLocation.LocalMachine)
            {
                pFlags = pFlags | CryptAcquireContextFlags.CRYPT_MACHINE_KEYSET;
            }

            var result = new IntermediateResult
            {
                providerName = strProviderName,
                provider = new SafeCryptProvHandle()
            };

            // The struct field is passed by ref, so the acquired handle lands directly in the
            // value returned.
            if (!_cryptoNativeApi.CryptAcquireContext(ref result.provider, containerName, strProviderName, dwProvType, pFlags, _tokenLogon))
            {
                string errorText = @"Не удалось создать ключевой контейнер";

                var lastError = _cryptoNativeApi.GetLastError;

                // Known token errors get a more specific message. A user cancellation maps to
                // UserCanceledWorkException rather than CspException; every other error keeps
                // CspException.
                switch (lastError)
                {
                    case (int)TokenErrorCodes.NTE_EXISTS:
                        throw new IxdeTroException(ErrorCodes.CspException, errorText + ". Ключевой контейнер с таким именем уже существует", lastError).LogException(_logger);
                    case (int)TokenErrorCodes.NTE_TOKEN_KEYSET_STORAGE_FULL:
                        throw new IxdeTroException(ErrorCodes.CspException, errorText + ". Недостаточно места на носителе для сохранения информации", lastError).LogException(_logger);
                    case (int)TokenErrorCodes.SCARD_W_REMOVED_CARD:
                        throw new IxdeTroException(ErrorCodes.CspException, errorText + ". Носитель контейнера был удален из считывателя", lastError).LogException(_logger);
                    case (int)TokenErrorCodes.SCARD_W_CANCELLED_BY_USER:
                        throw new IxdeTroException(ErrorCodes.UserCanceledWorkException, errorText + ". Пользователь прервал операцию", lastError).LogException(_logger);
                    default:
                        throw new IxdeTroException(ErrorCodes.CspException, errorText, lastError).LogException(_logger);
                }
            }

            // The exportable flag is requested only when ExportedKey is set; otherwise no
            // generation flags are passed.
            var genKeyFlags = requestParams.ExportedKey ? CryptGenKeyTypes.CRYPT_EXPORTABLE : 0;

            // The PIN is set before CryptGenKey, which creates key spec 1 in the new container.
            _cryptoNativeApi.CryptSetProvParam(result.provider, CryptProvParam.PP_SIGNATURE_PIN, requestParams.Password.EncodeToNativeAscii(), 0);

            if (!_cryptoNativeApi.CryptGenKey(result.provider, 1, genKeyFlags, out SafeKeyHandle PrivateKeyHandle))
            {
                string errorText = @"Не удалось сгенерировать ключевую пару";

                var lastError = _cryptoNativeApi.GetLastError;

                if (lastError == (int)TokenErrorCodes.SCARD_W_CANCELLED_BY_USER)
                {
                    throw new IxdeTroException(ErrorCodes.UserCanceledWorkException, errorText + ". Пользователь прервал операцию", lastError).LogException(_logger);
                }

                throw new IxdeTroException(ErrorCodes.CspException, errorText, lastError).LogException(_logger);

            }

            // Reads the fully qualified container name into a 1000-character buffer. If the query
            // fails, the constructed name is kept, and either way containerName is overwritten, so
            // the later storage-name parsing works on the queried name when one was returned.
            int bufferSize = 1000;
            StringBuilder tmpBuf = new StringBuilder(bufferSize);
            if (!_cryptoNativeApi.CryptGetProvParam(result.provider, CryptProvParam.PP_FQCN, tmpBuf, ref bufferSize, 0))
            {
                tmpBuf = new StringBuilder(containerName);
            }
            containerName = tmpBuf.ToString();

            result.containerNameFQCN = tmpBuf.ToString();

            bufferSize = 1000;
            tmpBuf.Length = 0;
            tmpBuf.Capacity = bufferSize;
            // Reads the unique container name, whose prefix selects the storage type code. If this
            // query fails, storageType stays 0, volumeLabel, tokenAppType and storageName stay
            // unset, and the unique name falls back to containerName.
            if (_cryptoNativeApi.CryptGetProvParam(result.provider, CryptProvParam.PP_UNIQUE_CONTAINER, tmpBuf, ref bufferSize, 0))
            {
                var containerType = tmpBuf.ToString();
                if (containerType.StartsWith("FAT12"))
                {
                    result.storageType = 0;
                }
                else if (containerType.StartsWith("DS"))
                {
                    result.storageType = 1;
                }
                else if (containerType.StartsWith("REGISTRY"))
                {
                    result.storageType = 2;
                }
                else if (containerType.StartsWith("HDIMAGE"))
                {
                    result.storageType = 3;
                }
                else if (containerType.StartsWith("SCARD"))
                {
                    result.storageType = 4;
                }
                else if (containerType == "")
                {
                    result.storageType = 4;
                }
                else
                {
                    result.storageType = -1;
                }                

                // For type 0 the character at index 10 of containerName is taken as a drive
                // letter: a character X gives root X:\, whose volume label is read through
                // DriveInfo.
                if (result.storageType == 0)
                {
                    if (containerName.Length > 10)
                    {
                        var disk = new FileInfo(containerName.Substring(10, 1) + @":\");
                        result.volumeLabel = new DriveInfo(Path.GetPathRoot(disk.FullName)).VolumeLabel;
                    }
                }

                if (result.storageType == 4)
                {
                    // Example: a unique name "SCARD\app\rest" splits into three parts and gives
                    // tokenAppType "app"; a name with fewer than three parts leaves it unset.
                    var arString = containerType.Split('\\');
                    if (arString.Length >= 3)
                    {
                        result.tokenAppType = arString[1];
                    }
                }

                // The storage name is the text from index 4 up to the first backslash at or after
                // index 5. Example: in \\.\R1\abc that backslash is at 6, so Substring(4, 2) gives
                // "R1". Names of five characters or fewer, or with no such backslash, leave
                // storageName unset.
                var start = (containerName.Length > 5) ? containerName.IndexOf("\\", 5) : -1;
                if (start != -1)
                {
                    result.storageName = containerName.Substring(4, start - 4);
                }
            }
            else
            {
                tmpBuf = new StringBuilder(containerName);
            }

            // Holds the unique name when its query succeeded, otherwise containerName.
            result.containerNameQnique = tmpBuf.ToString();

            return result;
        }
    }
}
