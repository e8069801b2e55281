using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography.Pkcs;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using IxdeTro.SignHashHelper;

namespace IxdeTro.Helper
{
    partial class SignHelper
    {
        /// <summary>
        /// Signer info with the signer's authenticated attributes in native memory of the retainer;
        /// the caller fills in the certificate, provider, key and hash algorithm.
        /// </summary>
        private static CMSG_SIGNER_ENCODE_INFO CreateSignerInfo(CmsSigner cmsSigner, HeapBlockRetainer heapBlocks)
        {
            var attributes = new List<CRYPT_ATTRIBUTE>();
            foreach (var attribute in cmsSigner.SignedAttributes)
            {
                var values = attribute.Values;
                var pValues = heapBlocks.Alloc(Marshal.SizeOf<CRYPTOAPI_BLOB>() * Math.Max(values.Count, 1));
                for (var i = 0; i < values.Count; i++)
                {
                    var raw = values[i].RawData;
                    Marshal.StructureToPtr(new CRYPTOAPI_BLOB { cbData = raw.Length, pbData = heapBlocks.AllocBytes(raw) },
                        pValues + i * Marshal.SizeOf<CRYPTOAPI_BLOB>(), false);
                }

                attributes.Add(new CRYPT_ATTRIBUTE
                {
                    pszObjId = heapBlocks.AllocAsciiString(attribute.Oid.Value),
                    cValue = (uint)values.Count,
                    rgValue = pValues
                });
            }

            var pAttributes = heapBlocks.Alloc(Marshal.SizeOf<CRYPT_ATTRIBUTE>() * Math.Max(attributes.Count, 1));
            for (var i = 0; i < attributes.Count; i++)
                Marshal.StructureToPtr(attributes[i], pAttributes + i * Marshal.SizeOf<CRYPT_ATTRIBUTE>(), false);

            return new CMSG_SIGNER_ENCODE_INFO
            {
                cbSize = Marshal.SizeOf<CMSG_SIGNER_ENCODE_INFO>(),
                cAuthAttr = attributes.Count,
                rgAuthAttr = pAttributes
            };
        }
    }
}
