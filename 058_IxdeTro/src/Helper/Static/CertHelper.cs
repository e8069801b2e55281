/*
 * Reads certificate data from native CERT_CONTEXT and CERT_INFO structures and from .NET
 * certificate objects, and turns it into typed values and strings. Native pointers are marshalled
 * into a CERT_CONTEXT copy and then a CERT_INFO copy. Those copies feed the GOST certificate type
 * choice, serial number formatting and crypt parameter setup. For a managed certificate,
 * CreateCertInfoFromX509CertInfo copies basic fields and then re-parses the raw DER with
 * BouncyCastle, walking the subject and issuer names attribute by attribute into an ICertInfo.
 * Other members format extensions, find the chain root, normalize hex strings, marshal structures
 * and check private key validity dates.
 */
using Microsoft.Extensions.DependencyInjection;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.Handles;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using IxdeTro.Extensions;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Interface.Support.CertInfo;
using IxdeTro.Model.CertInfo;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;
using X509Extension = System.Security.Cryptography.X509Certificates.X509Extension;

namespace IxdeTro.Helper.Static
{
    internal static class CertHelper
    {
        /// <summary>
        /// Lets CryptParamSelector derive the hash algorithm OID from the certificate info and maps
        /// it to a CertType. Only the two listed OIDs give the 2012 types; any other OID, including
        /// a null one, falls back to Gostr2001.
        /// </summary>
        public static CertType GetCertType(CERT_INFO certInfo)
        {
            CryptParamSelector localCryptParamSelector = new CryptParamSelector();
            localCryptParamSelector.InitializeCryptParams(certInfo);
            switch (localCryptParamSelector.OidHashAlgorithm)
            {
                case "1.2.643.7.1.1.2.2":
                    return CertType.Gostr2012_256;
                case "1.2.643.7.1.1.2.3":
                    return CertType.Gostr2012_512;
                default:
                    return CertType.Gostr2001;
            }
        }

        /// <summary>
        /// Two-step read: the pointer is marshalled to a CERT_CONTEXT copy, and that copy's
        /// pCertInfo is then marshalled to a CERT_INFO copy. The pointer must point to a live
        /// certificate context while this call runs.
        /// </summary>
        public static CertType GetCertTypeFromPtr(IntPtr certContextPtr)
        {
            var certInfo = CreateCertInfoFromPtr(CreateCertContextFromPtr(certContextPtr).pCertInfo);
            return GetCertType(certInfo);
        }

        /// <summary>
        /// Returns a managed copy of the certificate's encoded bytes, so the result stays usable
        /// after the native context is freed.
        /// </summary>
        public static byte[] GetArrayFromCert(IntPtr certPtr)
        {
            CERT_CONTEXT certContext = (CERT_CONTEXT)Marshal.PtrToStructure(certPtr, typeof(CERT_CONTEXT));

            // cbCertEncoded is an int, so the encoded size must fit in a signed 32-bit
            // length.
            byte[] certificateData = new byte[certContext.cbCertEncoded];
            Marshal.Copy(certContext.pbCertEncoded, certificateData, 0, certContext.cbCertEncoded);
            return certificateData;
        }

        public static CERT_CONTEXT CreateCertContextFromPtr(IntPtr certPtr)
        {
            return (CERT_CONTEXT)Marshal.PtrToStructure(certPtr, typeof(CERT_CONTEXT));
        }

        public static CERT_INFO CreateCertInfoFromPtr(IntPtr certInfoptr)
        {
            return (CERT_INFO)Marshal.PtrToStructure(certInfoptr, typeof(CERT_INFO));
        }

        /// <summary>
        /// Fills a new CertInfo with the thumbprint, validity dates, serial number and the public
        /// key algorithm OID read from the native CERT_INFO, then adds subject and issuer fields by
        /// parsing the raw certificate.
        /// </summary>
        public static ICertInfo CreateCertInfoFromX509CertInfo(X509Certificate2Tx x509Cert2Info, ICryptoLoggerAdapter logger)
        {
            var certInfo = new CertInfo()
            {
                Thumb = x509Cert2Info.Thumbprint,
                NotBefore = x509Cert2Info.NotBefore,
                NotAfter = x509Cert2Info.NotAfter,
                SerialNumber = x509Cert2Info.SerialNumber,
                PublicKeyOid = x509Cert2Info.GetCertInfo().SubjectPublicKeyInfo.Algorithm.pszObjId,
            };

            // Parsing failures are logged inside this call and not rethrown. The caller still gets
            // the basic fields, with subject or issuer fields possibly left empty.
            ParseX509CertByX509CertParser(x509Cert2Info, certInfo, logger);
            return certInfo;
        }


        //Метод для получения информации о назначении из rawdata сертификата
        public static string GetEkuInfo(X509Certificate2 x509Cert2Info)
        {
            // Collects every enhanced key usage OID as a "value; " piece. Two usages give "oid1;
            // oid2; " with a trailing separator, and a certificate without the extension gives an
            // empty string.
            StringBuilder ekuSb = new StringBuilder();
            foreach (X509Extension ext in x509Cert2Info.Extensions)
            {
                // Matches the extension by its OID value, so the result does not depend on the
                // name the platform reports.
                if (ext.Oid.Value == "2.5.29.37")
                {
                    var ekuExt = (X509EnhancedKeyUsageExtension)ext;
                    foreach (Oid item in ekuExt.EnhancedKeyUsages)
                        ekuSb.Append(item.Value + "; ");
                }
            }

            return ekuSb.ToString();
        }

        /// <summary>
        /// Returns the key identifier of the first extension with the authority key identifier OID
        /// as a lowercase hex string, or an empty string when no such extension exists. For key
        /// identifier bytes 0A 1B the result is "0a1b".
        /// </summary>
        public static string GetAuthorityKeyIdentifier(X509Certificate2 x509Cert2)
        {
            var extensions = x509Cert2.Extensions;
            foreach (X509Extension extension in extensions)
            {
                if (extension.Oid.Value == "2.5.29.35")
                    return Org.BouncyCastle.Utilities.Encoders.Hex.ToHexString(AuthorityKeyIdentifier.GetInstance((object)extension.RawData).GetKeyIdentifier()).ToLowerInvariant();
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Re-reads the certificate's raw DER with BouncyCastle so the subject and issuer names can
        /// be walked as ASN.1 structures. Subject fields are written before issuer fields.
        /// </summary>
        public static void ParseX509CertByX509CertParser(X509Certificate2 x509Cert2Info, ICertInfo outputCertInfo, ICryptoLoggerAdapter logger)
        {
            try
            {
                X509Certificate certX509 = new X509CertificateParser().ReadCertificate(x509Cert2Info.RawData);
                GetSubjectInfoFromCert(certX509, outputCertInfo);
                GetIssuerInfoFromCert(certX509, outputCertInfo);
            }
            catch (Exception exception)
            {
                // Any exception, whether from parsing or from the name walks, is logged with the
                // certificate thumbprint and swallowed. Fields already written to outputCertInfo
                // stay set.
                logger.LogError(exception, $"Ошибка при обработке сертификата {x509Cert2Info.Thumbprint}: {exception.Message}");
            }
        }

        /// <summary>
        /// Walks the issuer name as a sequence of sets and reads the first attribute of each set as
        /// an (OID, value) pair. It keeps only the values for IssuerCn and IssuerO. If the name
        /// does not encode as a DER sequence, nothing is written.
        /// </summary>
        public static void GetIssuerInfoFromCert(X509Certificate sourceCert, ICertInfo outputCertInfo)
        {
            if ((sourceCert.IssuerDN.ToAsn1Object() as DerSequence) is Asn1Sequence x500NameIssuerSequence)
            {
                foreach (var issuerSeq in x500NameIssuerSequence)
                {
                    if (issuerSeq is DerSet issuerSet)
                    {
                        // Only element 0 of each set is read, so further attributes in a
                        // multi-valued set are ignored.
                        if (issuerSet[0] is DerSequence oidSeq)
                        {
                            foreach (var oidTagValue in oidSeq)
                            {
                                if (oidTagValue is DerObjectIdentifier oidName)
                                {
                                    // The value is taken from position 1 of the pair, with the OID
                                    // at position 0. When a name holds the same attribute more
                                    // than once, the last one written wins.
                                    var oidValue = oidSeq[1].ToString();
                                    switch (oidName.Id)
                                    {
                                        case "2.5.4.3":
                                            // Sets Issuer and IssuerCn to the same value.
                                            outputCertInfo.Issuer = outputCertInfo.IssuerCn = oidValue;
                                            break;
                                        case "2.5.4.10":
                                            outputCertInfo.IssuerO = oidValue;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Strips one leading "00" pair from strings longer than two characters. "001234567890"
        /// becomes "1234567890", "0000123" becomes "00123", and "00" itself is returned unchanged.
        /// </summary>
        private static string GetTrimmedInn(string inn)
        {
            string outString = inn;
            if (outString.Length > 2)
            {
                if (outString.Substring(0, 2) == "00")
                    outString = outString.Substring(2, outString.Length - 2);
            }

            return outString;
        }

        /// <summary>
        /// Does the same walk as the issuer method but maps many more attribute OIDs into
        /// outputCertInfo fields. Values already present in outputCertInfo take part in the Inn
        /// handling, so the object should start with Inn empty for a single certificate's result.
        /// </summary>
        public static void GetSubjectInfoFromCert(X509Certificate sourceCert, ICertInfo outputCertInfo)
        {
            if ((sourceCert.SubjectDN.ToAsn1Object() as DerSequence) is Asn1Sequence x500NameSubjectSequence)
            {
                foreach (var subjectSeq in x500NameSubjectSequence)
                {
                    if (subjectSeq is DerSet subjectSet)
                    {
                        if (subjectSet[0] is DerSequence oidSeq)
                        {
                            foreach (var oidTagValue in oidSeq)
                            {
                                if (oidTagValue is DerObjectIdentifier oidName)
                                {
                                    var oidValue = oidSeq[1].ToString();
                                    switch (oidName.Id)
                                    {
                                        case "2.5.4.3":
                                            outputCertInfo.Cn = oidValue;
                                            break;
                                        case "2.5.4.10":
                                            outputCertInfo.O = oidValue;
                                            break;
                                        case "1.2.643.3.131.1.1":
                                            // Inn handling depends on attribute order. If the
                                            // other Inn attribute came first, Inn is already set
                                            // and this raw value goes to InnFl; otherwise this
                                            // value is trimmed into Inn. InnFlStrict gets the raw
                                            // value in both cases.
                                            if (!string.IsNullOrEmpty(outputCertInfo.Inn))
                                                outputCertInfo.InnFl = oidValue;
                                            else
                                                outputCertInfo.Inn = GetTrimmedInn(oidValue);
                                            outputCertInfo.InnFlStrict = oidValue;
                                            break;
                                        case "1.2.643.100.4":
                                            // If the other attribute came first, its trimmed value
                                            // is moved to InnFl before Inn is overwritten. With
                                            // both attributes present, Inn ends as this
                                            // attribute's trimmed value either way, while InnFl is
                                            // trimmed in one order and raw in the other.
                                            if (!string.IsNullOrEmpty(outputCertInfo.Inn))
                                            {
                                                outputCertInfo.InnFl = outputCertInfo.Inn;
                                            }

                                            outputCertInfo.Inn = GetTrimmedInn(oidValue);
                                            outputCertInfo.InnStrict = GetTrimmedInn(oidValue);
                                            break;
                                        case "2.5.4.12":
                                            outputCertInfo.Title = oidValue;
                                            break;
                                        //SNILS:
                                        case "1.2.643.100.3":
                                            outputCertInfo.Snils = oidValue;
                                            break;
                                        case "2.5.4.4":
                                            outputCertInfo.SurName = oidValue;
                                            break;
                                        case "2.5.4.42":
                                            outputCertInfo.GivenName = oidValue;
                                            break;
                                        case "2.5.4.6":
                                            outputCertInfo.Country = oidValue;
                                            break;
                                        case "2.5.4.8":
                                            outputCertInfo.State = oidValue;
                                            break;
                                        case "2.5.4.7":
                                            outputCertInfo.Locality = oidValue;
                                            break;
                                        case "2.5.4.9":
                                            outputCertInfo.Street = oidValue;
                                            break;
                                        case "2.5.4.11":
                                            outputCertInfo.Ou = oidValue;
                                            break;
                                        case "1.2.643.100.1":
                                            outputCertInfo.Ogrn = oidValue;
                                            break;
                                        case "1.2.840.113549.1.9.1":
                                            outputCertInfo.Email = oidValue;
                                            break;
                                        case "1.2.643.100.5":
                                            outputCertInfo.Ogrnip = oidValue;
                                            break;
                                        case "1.2.643.3.141.1.1":
                                            outputCertInfo.Rns = oidValue;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Runs even when the name could not be walked, so the flag reflects whatever Snils
            // value the object holds at this point.
            outputCertInfo.IsFL63Cert = !string.IsNullOrEmpty(outputCertInfo.Snils);
        }

        /// <summary>
        /// A certificate whose Subject and Issuer strings match is returned as its own root.
        /// Otherwise a chain is built without revocation checks, and its last element is returned
        /// whether or not Build reports success.
        /// </summary>
        public static X509Certificate2 GetRoot(X509Certificate2 leafCert)
        {
            if (leafCert.Subject == leafCert.Issuer)
                return leafCert;
            X509Chain chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            chain.Build(leafCert);
            X509Certificate2 rootCert = null;
            // A chain with a single element has no issuer certificate in it, and null is returned.
            if (chain.ChainElements.Count > 1)
            {
                rootCert = chain.ChainElements[chain.ChainElements.Count - 1].Certificate;
            }

            chain.Reset();
            return rootCert;
        }

        /// <summary>
        /// Copies the native serial number blob and formats it with BitConverter as "AA-BB-CC"
        /// before reordering it. A zero-length blob gives an empty string.
        /// </summary>
        public static string NormalizeSerialNumber(CERT_INFO certInfo)
        {
            byte[] serialNumBytes = new byte[certInfo.SerialNumber.cbData];
            Marshal.Copy(certInfo.SerialNumber.pbData, serialNumBytes, 0, certInfo.SerialNumber.cbData);
            return NormalizeSerialNumber(BitConverter.ToString(serialNumBytes));
        }

        /// <summary>
        /// Removes every '-', so "AB-CD-EF" becomes "ABCDEF". Null or empty input is returned as
        /// is.
        /// </summary>
        public static string NormalizeThumb(string thumbForNormilize)
        {
            if (string.IsNullOrEmpty(thumbForNormilize))
                return thumbForNormilize;

            var parts = thumbForNormilize.Split('-');
            var stringBuilder = new StringBuilder();
            foreach (var part in parts)
            {
                stringBuilder.Append(part);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Reverses the order of the hex byte pairs: each pair is reversed, the pieces are joined,
        /// and the whole string is reversed again. For "01-A2-3F" the pieces become "10", "2A" and
        /// "F3", join to "102AF3", and reverse to "3FA210". Null or empty input is returned as is.
        /// </summary>
        public static string NormalizeSerialNumber(string serialNumberForNormalize)
        {
            if (string.IsNullOrEmpty(serialNumberForNormalize))
                return serialNumberForNormalize;

            var parts = serialNumberForNormalize.Split('-');
            var stringBuilder = new StringBuilder();
            foreach (var part in parts)
            {
                stringBuilder.Append(RevertString(part));
            }

            return RevertString(stringBuilder.ToString());
        }

        /// <summary>
        /// Reverses the string one char at a time; an empty string gives an empty string.
        /// </summary>
        public static string RevertString(string str)
        {
            var sb = new StringBuilder(str.Length);
            var len = str.Length;
            while (len-- != 0)
            {
                sb.Append(str[len]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Marshals a structure of type T from the start of the byte array and passes the copy to
        /// action. The array must hold at least the marshalled size of T. With a null action, the
        /// structure is only marshalled and then discarded.
        /// </summary>
        public static void ByteArrayToStructureExecAction<T>(this byte[] bytes, Action<T> action) where T : struct
        {
            T stuff;
            // Pinning keeps the array's address fixed while PtrToStructure reads through the raw
            // pointer.
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                stuff = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
                if (action != null)
                {
                    action(stuff);
                }
            }
            finally
            {
                // Freed in finally, so the pin is released even when marshalling or the action
                // throws.
                handle.Free();
            }
        }

        /// <summary>
        /// Reads length structures laid out back to back in native memory. Element i starts at the
        /// base address plus i times the marshalled size of T, so with a size of 16, element 2 is
        /// read at offset 32. A length of 0 yields an empty array.
        /// </summary>
        public static void MarshalUnmanagedArray2Struct<T>(IntPtr unmanagedArray, int length, out T[] mangagedArray)
        {
            var size = Marshal.SizeOf(typeof(T));
            mangagedArray = new T[length];

            for (int i = 0; i < length; i++)
            {
                IntPtr ins = new IntPtr(unmanagedArray.ToInt64() + (i * size));
                mangagedArray[i] = Marshal.PtrToStructure<T>(ins);
            }
        }

        /// <summary>
        /// Resolves the certificate's native context from its handle, then its CERT_INFO, and hands
        /// that to the selector's CERT_INFO overload.
        /// </summary>
        public static void InitializeCryptParams(this CryptParamSelector cryptParamSelector, X509Certificate2Tx certInfo)
        {
            CERT_INFO certInfoCert = CreateCertInfoFromPtr(CreateCertContextFromPtr(certInfo.InnerHandle.DangerousGetHandle()).pCertInfo);

            cryptParamSelector.InitializeCryptParams(certInfoCert);
        }

        /// <summary>
        /// Throws a logged IxdeTroException with ErrorCodes.CertificatePrivateKeyExpired when the
        /// current local time is before NotBeforePrivateKey or after NotAfterPrivateKey. The check
        /// is skipped only when DisableCheckPrivateKeyDateValidity is true; any other value
        /// enforces it.
        /// </summary>
        public static void CheckSignCertificateExtended(X509Certificate2Tx certInfo, ICrossCryptoSettings settings, ICryptoLoggerAdapter logger)
        {
            if (settings.DisableCheckPrivateKeyDateValidity != true && (certInfo.NotBeforePrivateKey > DateTime.Now || certInfo.NotAfterPrivateKey < DateTime.Now))
            {
                throw LoggerHelper.LogException(new IxdeTroException(
                        ErrorCodes.CertificatePrivateKeyExpired, "Срок действия закрытого ключа электронной подписи истек",
                        0),
                    logger);
            }
        }
    }
}
