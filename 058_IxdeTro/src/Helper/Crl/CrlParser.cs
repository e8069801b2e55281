/*
 * Parses an encoded certificate revocation list into an X509Crl2 through CryptoAPI-style native
 * calls. Parse pins the raw bytes and a blob describing them, then asks CryptQueryObject for a CRL
 * context and reads its CRL_INFO. From that it fills the issuer, dates, signature algorithm,
 * extensions, type and revoked entries in turn. FillType reads the extensions, so it must run
 * after FillExtensions. The finally block releases the pins and the native context whether parsing
 * succeeds or throws.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CommonStructure = NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using IxdeTro.Helper.Static;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Crl.Entities;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces.Crl;

namespace IxdeTro.Helper.Crl
{
    internal class CrlParser : ICrlParser
    {
        private readonly IElraVo _cryptoNativeApi;
        private readonly ICryptoLoggerAdapter _logger;


        public CrlParser(IElraVo cryptoNativeApi, ICryptoLoggerAdapter logger)
        {
            _cryptoNativeApi = cryptoNativeApi;
            _logger = logger;
        }

        /// <summary>
        /// Binary, Base64 and ASCII-hex input are accepted. Other content or invalid data raises an
        /// IxdeTroException carrying the native last-error code.
        /// </summary>
        public X509Crl2 Parse(byte[] rawData)
        {
            var x509Crl2 = new X509Crl2();
            var certContext = IntPtr.Zero;
            // Default GCHandles report IsAllocated as false, so the finally block frees only the
            // pins actually made before any failure.
            GCHandle bPin = new GCHandle();
            GCHandle hPin = new GCHandle();

            try
            {
                // The array is pinned so that the address stored in the blob stays valid while
                // native code reads it.
                bPin = GCHandle.Alloc(rawData, GCHandleType.Pinned);

                var blob = new CommonStructure.CRYPTOAPI_BLOB
                {
                    cbData = rawData.Length,
                    pbData = bPin.AddrOfPinnedObject()
                };

                // The blob is pinned too, because CryptQueryObject receives a pointer to the blob
                // structure.
                hPin = GCHandle.Alloc(blob, GCHandleType.Pinned);

                if (!_cryptoNativeApi.CryptQueryObject(CertQueryObjectType.CERT_QUERY_OBJECT_BLOB,
                    hPin.AddrOfPinnedObject(),
                    ExpectedContentTypeFlags.CERT_QUERY_CONTENT_FLAG_CRL,
                    ExpectedFormatTypeFlags
                        .CERT_QUERY_FORMAT_FLAG_BINARY | ExpectedFormatTypeFlags.CERT_QUERY_FORMAT_FLAG_BASE64_ENCODED |
                    ExpectedFormatTypeFlags.CERT_QUERY_FORMAT_FLAG_ASN_ASCII_HEX_ENCODED,
                    0,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    ref certContext))
                    throw new IxdeTroException(ErrorCodes.CrlSource,
                        "Unable to retieve context. The data is invalid.",
                        _cryptoNativeApi.GetLastError).LogException(_logger);

                // The structures are copied out of native memory, but their embedded pointers
                // point into the context and are read before finally frees it.
                var structure = (CRL_CONTEXT)Marshal.PtrToStructure(certContext, typeof(CRL_CONTEXT));

                var stCrlInfo = (CRL_INFO)Marshal.PtrToStructure(structure.pCrlInfo, typeof(CRL_INFO));

                FillIssuer(stCrlInfo, x509Crl2);
                FillDate(x509Crl2, stCrlInfo);

                FillSignatureAlgorithm(stCrlInfo, x509Crl2);
                FillExtensions(x509Crl2, stCrlInfo);
                FillType(x509Crl2);

                FillRevokedCertificates(x509Crl2, stCrlInfo);


                // The encoded version is zero-based, so a stored 1 becomes version 2.
                x509Crl2.Version = stCrlInfo.dwVersion + 1;
                x509Crl2.RawData = rawData;

                return x509Crl2;
            }
            finally
            {
                if (bPin.IsAllocated)
                    bPin.Free();

                if (hPin.IsAllocated)
                    hPin.Free();

                if (!certContext.Equals(IntPtr.Zero))
                    _cryptoNativeApi.CertFreeCRLContext(certContext);
            }
        }

        private void FillRevokedCertificates(X509Crl2 x509Crl2, CRL_INFO stCrlInfo)
        {
            // The dictionary is created even when there are no entries, so callers get an empty
            // map rather than null.
            x509Crl2.X509CrlEntries = new Dictionary<string, X509CrlEntry>();

            var pCertEntry = stCrlInfo.rgCRLEntry;

            if (stCrlInfo.cCRLEntry <= 0)
                return;

            // Entries form a contiguous native array, and the pointer advances by the managed size
            // of CRL_ENTRY, which must match the native layout.
            for (var i = 0; i < stCrlInfo.cCRLEntry; i++)
            {
                var localCrlEntry = (CRL_ENTRY)Marshal.PtrToStructure(pCertEntry, typeof(CRL_ENTRY));

                // Serials are keyed in upper case, and Add throws if two entries share a serial.
                var serialNumber = GetSerialNumber(localCrlEntry).ToUpper();

                var revocationDate = DateTime.FromFileTime(localCrlEntry.RevocationDate);

                var reasonCode = GetReasonCode(localCrlEntry);

                var revokedCertificate = new X509CrlEntry
                {
                    SerialNumber = serialNumber,
                    RevocationDate = revocationDate,
                    ReasonCode = reasonCode
                };

                x509Crl2.X509CrlEntries.Add(serialNumber, revokedCertificate);
                pCertEntry = pCertEntry + Marshal.SizeOf(typeof(CRL_ENTRY));
            }
        }

        private int GetReasonCode(CRL_ENTRY cRlEntry)
        {
            var pCertExtension = _cryptoNativeApi.CertFindExtension("2.5.29.21", cRlEntry.cExtension,
                cRlEntry.rgExtension);

            int reasonCode;

            if (!pCertExtension.Equals(IntPtr.Zero))
            {
                var structure =
                    (CERT_EXTENSION)Marshal.PtrToStructure(pCertExtension, typeof(CERT_EXTENSION));

                var ptrToRawData = structure.Value.pbData;
                var decodedRawData = new byte[structure.Value.cbData];
                for (var ii = 0; ii < structure.Value.cbData; ii++)
                {
                    decodedRawData[ii] = Marshal.ReadByte(ptrToRawData);
                    ptrToRawData = ptrToRawData + Marshal.SizeOf(typeof(byte));
                }

                // The value is a DER ENUMERATED laid out as tag 0x0A, length 0x01, then the code,
                // so byte 2 holds the reason. For example, 0A 01 01 yields 1.
                reasonCode = decodedRawData[2];
            }
            else
            {
                reasonCode = 0;
            }

            return reasonCode;
        }

        /// <summary>
        /// Native integer blobs are little-endian, so each byte is prepended to the string. Bytes
        /// 01 A2 give "a201", the usual big-endian hex form.
        /// </summary>
        private static string GetSerialNumber(CRL_ENTRY cRlEntry)
        {
            var ptrToRawData = cRlEntry.SerialNumber.pbData;
            var serialNumber = "";

            for (var i = 0; i < cRlEntry.SerialNumber.cbData; i++)
            {
                serialNumber = Marshal.ReadByte(ptrToRawData).ToString("x2") + serialNumber;
                ptrToRawData = ptrToRawData + Marshal.SizeOf(typeof(byte));
            }

            return serialNumber;
        }

        private static void FillDate(X509Crl2 x509Crl2, CRL_INFO stCrlInfo)
        {
            x509Crl2.ThisUpdate = DateTime.FromFileTime(stCrlInfo.ThisUpdate);
            x509Crl2.NextUpdate = DateTime.FromFileTime(stCrlInfo.NextUpdate);
        }

        private static void FillType(X509Crl2 x509Crl2)
        {
            x509Crl2.Type = "Base CRL";

            if (x509Crl2.Extensions.Count == 0)
                return;

            for (var i = 0; i < x509Crl2.Extensions.Count; i++)
                if (x509Crl2.Extensions[i].Oid.Value == "2.5.29.27") // Delta CRL Indicator
                    x509Crl2.Type = "Delta CRL";
        }


        /// <summary>
        /// Copies each raw extension value out of native memory into an X509Extension, keeping its
        /// OID and critical flag.
        /// </summary>
        private void FillExtensions(X509Crl2 x509Crl2, CRL_INFO stCrlInfo)
        {
            x509Crl2.Extensions = new X509ExtensionCollection();

            if (stCrlInfo.cExtension <= 0)
                return;

            var pCertExtension = stCrlInfo.rgExtension;

            for (var i = 0; i < stCrlInfo.cExtension; i++)
            {
                var localCertExtension =
                    (CERT_EXTENSION)Marshal.PtrToStructure(pCertExtension, typeof(CERT_EXTENSION));

                // The read position is re-derived by finding this extension's OID in the array,
                // then advanced one CERT_EXTENSION below.
                pCertExtension = _cryptoNativeApi.CertFindExtension(localCertExtension.pszObjId, stCrlInfo.cExtension,
                    stCrlInfo.rgExtension);

                var ptrToRawData = localCertExtension.Value.pbData;
                var decodedRawData = new byte[localCertExtension.Value.cbData];
                for (var ii = 0; ii < localCertExtension.Value.cbData; ii++)
                {
                    decodedRawData[ii] = Marshal.ReadByte(ptrToRawData);
                    ptrToRawData = ptrToRawData + Marshal.SizeOf(typeof(byte));
                }

                var ext = new X509Extension(localCertExtension.pszObjId, decodedRawData,
                    localCertExtension.fCritical);

                x509Crl2.Extensions.Add(ext);
                pCertExtension = pCertExtension + Marshal.SizeOf(typeof(CERT_EXTENSION));
            }
        }

        private void FillSignatureAlgorithm(CRL_INFO stCrlInfo, X509Crl2 x509Crl2)
        {
            // The OID string is copied into unmanaged ANSI memory for the lookup and freed at the
            // end of the method.
            var ptr = Marshal.StringToHGlobalAnsi(stCrlInfo.SignatureAlgorithm.pszObjId);
            // When the native lookup knows the OID, its friendly name goes into the Oid, but
            // either way only the dotted OID value is stored.
            var pOidInfo = _cryptoNativeApi.CryptFindOIDInfo(1, ptr, 4);

            if (!pOidInfo.Equals(IntPtr.Zero))
            {
                var oidInfo = (CommonStructure.CRYPT_OID_INFO)Marshal.PtrToStructure(pOidInfo,
                    typeof(CommonStructure.CRYPT_OID_INFO));

                x509Crl2.SignatureAlgorithm = new Oid(oidInfo.pszOID, oidInfo.pwszName.ReadWideString()).Value;
            }
            else
            {
                x509Crl2.SignatureAlgorithm = new Oid(stCrlInfo.SignatureAlgorithm.pszObjId).Value;
            }

            Marshal.FreeHGlobal(ptr);
        }

        private static void FillIssuer(CRL_INFO stCrlInfo, X509Crl2 x509Crl2)
        {
            // The issuer's encoded name bytes are copied and decoded into a distinguished name,
            // and its text form is stored as IssuerName.
            var arr = new byte[stCrlInfo.Issuer.cbData];
            Marshal.Copy(stCrlInfo.Issuer.pbData, arr, 0, stCrlInfo.Issuer.cbData);
            x509Crl2.IssuerDn = new X500DistinguishedName(arr);
            x509Crl2.IssuerName = x509Crl2.IssuerDn.Name;
        }
    }
}
