using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using NativeLibs.Interfaces.Init;
using IxdeTro.Helper.Static;
using IxdeTro.Extensions;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;
using IxdeTro.Model;

namespace IxdeTro.Helper
{
    /// <summary>Direct searches in a system certificate store through the provider.</summary>
    internal static class UnsafeFindCertInStore
    {
        public static uint GetStoreLocationFlags(StoreLocation storeLocation) =>
            (uint)(storeLocation == StoreLocation.LocalMachine
                ? CommonConst.CERT_SYSTEM_STORE_LOCAL_MACHINE
                : CommonConst.CERT_SYSTEM_STORE_CURRENT_USER);

        /// <summary>
        /// Finds a certificate by thumbprint (hex) or by a substring of its issuer or subject;
        /// throws when the store has none.
        /// </summary>
        public static X509CertificateTx GetCertFromStoreByString(StoreLocation storeLocation, string storeName,
            CertFindTypeByString findType, string value, IX509CertificateFactory factory, ICryptoLoggerAdapter logger)
        {
            var api = CryptoInit.NativeApi;
            var store = api.CertOpenStore(CommonConst.CERT_STORE_PROV_SYSTEM, 0, IntPtr.Zero,
                GetStoreLocationFlags(storeLocation), storeName);
            if (store == IntPtr.Zero)
                throw LoggerHelper.LogException(new OpenCertStoreException(api.GetLastError), logger);

            using var storeHandle = new StoreHandle(store);
            var findPara = IntPtr.Zero;
            var hash = IntPtr.Zero;
            try
            {
                int dwFindType;
                switch (findType)
                {
                    case CertFindTypeByString.Thumb:
                        var bytes = Convert.FromHexString(value.Replace(" ", ""));
                        hash = Marshal.AllocHGlobal(bytes.Length);
                        Marshal.Copy(bytes, 0, hash, bytes.Length);
                        findPara = Marshal.AllocHGlobal(Marshal.SizeOf<CRYPTOAPI_BLOB>());
                        Marshal.StructureToPtr(new CRYPTOAPI_BLOB { cbData = bytes.Length, pbData = hash }, findPara, false);
                        dwFindType = (int)CertFindType.CERT_FIND_SHA1_HASH;
                        break;
                    case CertFindTypeByString.Issuer:
                        findPara = Marshal.StringToHGlobalUni(value);
                        dwFindType = (int)CertFindType.CERT_FIND_ISSUER_STR;
                        break;
                    default:
                        findPara = Marshal.StringToHGlobalUni(value);
                        dwFindType = (int)CertFindType.CERT_FIND_SUBJECT_STR;
                        break;
                }

                var context = api.CertFindCertificateInStore(storeHandle, CommonConst.MyEncodingType, 0, dwFindType,
                    findPara, IntPtr.Zero);
                if (context == null || context.IsInvalid)
                    throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CertificateNotFound,
                        $"Сертификат [{value}] не найден в хранилище [{storeName}]", api.GetLastError), logger);
                return factory.Create(context);
            }
            finally
            {
                if (findPara != IntPtr.Zero) Marshal.FreeHGlobal(findPara);
                if (hash != IntPtr.Zero) Marshal.FreeHGlobal(hash);
            }
        }
    }

    /// <summary>The provider that means "the one holding the certificate's key".</summary>
    internal static class CryptoProviderFactory
    {
        public const IxdeTro.Interface.Enums.CspType LocalProvider = IxdeTro.Interface.Enums.CspType.Default;
    }

    internal static class StreamConverter
    {
        /// <summary>Reads the stream from its current position to the end.</summary>
        public static byte[] ReadToEnd(System.IO.Stream stream, ICryptoLoggerAdapter logger, System.Threading.CancellationToken cancellationToken = default)
        {
            using var memory = new System.IO.MemoryStream();
            var buffer = new byte[81920];
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                cancellationToken.Check(logger);
                memory.Write(buffer, 0, read);
            }

            return memory.ToArray();
        }
    }

    internal static class SmimeCapabilitiesDerEncoder
    {
        /// <summary>DER of SMIMECapabilities holding the one capability (an OID without parameters).</summary>
        public static byte[] EncodeSingleCapability(string oid)
        {
            var writer = new System.Formats.Asn1.AsnWriter(System.Formats.Asn1.AsnEncodingRules.DER);
            writer.PushSequence();
            writer.PushSequence();
            writer.WriteObjectIdentifier(oid);
            writer.PopSequence();
            writer.PopSequence();
            return writer.Encode();
        }
    }
}
