using System;
using System.Formats.Asn1;
using System.Runtime.InteropServices;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using IxdeTro.Interface.Exceptions;
using IxdeTro.SignHashHelper;

namespace IxdeTro.Helper
{
    internal partial class DecryptXmlHelper
    {
        private const byte SimpleBlobType = 0x1;
        private const byte BlobVersion = 0x20;
        private const int CalgG28147 = 0x661E;
        private const uint G28147Magic = 0x374A51FD;

        /// <summary>
        /// Splits the EncryptedKey value (GostR3410-KeyTransport) into the SIMPLEBLOB of the wrapped
        /// session key and the sender's ephemeral public key info, placed in the retainer's memory.
        /// </summary>
        private unsafe (CRYPT_SIMPLEBLOB keyBlob, IntPtr pSenderPublicKeyInfo) GetKeyBlobsFromEncrypted(
            byte[] bEncryptedKey, HeapBlockRetainer heapBlocks)
        {
            try
            {
                var transport = new AsnReader(bEncryptedKey, AsnEncodingRules.BER).ReadSequence();
                var sessionKey = transport.ReadSequence();
                var encryptedKey = sessionKey.ReadOctetString();
                if (sessionKey.HasData && sessionKey.PeekTag().HasSameClassAndValue(new Asn1Tag(TagClass.ContextSpecific, 0)))
                    sessionKey.ReadEncodedValue();
                var macKey = sessionKey.ReadOctetString();

                var parameters = transport.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0));
                var paramSet = parameters.ReadObjectIdentifier();
                var publicKeyInfo = parameters.ReadEncodedValue().ToArray();
                var ukm = parameters.ReadOctetString();

                var blob = new CRYPT_SIMPLEBLOB
                {
                    bType = SimpleBlobType,
                    bVersion = BlobVersion,
                    aiKeyAlg = CalgG28147,
                    Magic = G28147Magic,
                    EncryptKeyAlgId = CalgG28147
                };
                CopyFixed(ukm, blob.bSV, 8);
                CopyFixed(encryptedKey, blob.bEncryptedKey, 32);
                CopyFixed(macKey, blob.bMacKey, 4);
                var blobParameters = new AsnWriter(AsnEncodingRules.DER);
                blobParameters.PushSequence();
                blobParameters.WriteObjectIdentifier(paramSet);
                blobParameters.PopSequence();
                CopyFixed(blobParameters.Encode(), blob.bEncryptionParamSet, 13);

                return (blob, DecodePublicKeyInfo(publicKeyInfo, heapBlocks));
            }
            catch (AsnContentException ex)
            {
                throw LoggerHelper.LogException(new XmlDecryptException(ErrorCodes.DataDecodingError,
                    $"Неверный формат зашифрованного ключа [{ex.Message}]", ex), _logger);
            }
        }

        private static unsafe void CopyFixed(byte[] source, byte* destination, int size)
        {
            for (var i = 0; i < size; i++)
                destination[i] = i < source.Length ? source[i] : (byte)0;
        }

        /// <summary>The [0] IMPLICIT SubjectPublicKeyInfo as a native CERT_PUBLIC_KEY_INFO.</summary>
        private static IntPtr DecodePublicKeyInfo(byte[] encoded, HeapBlockRetainer heapBlocks)
        {
            var spki = new AsnReader(encoded, AsnEncodingRules.BER).ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0));
            var algorithm = spki.ReadSequence();
            var oid = algorithm.ReadObjectIdentifier();
            var algParams = algorithm.HasData ? algorithm.ReadEncodedValue().ToArray() : Array.Empty<byte>();
            var key = spki.ReadBitString(out var unusedBits);

            var info = new CERT_PUBLIC_KEY_INFO
            {
                Algorithm = new CRYPT_ALGORITHM_IDENTIFIER(oid)
                {
                    Parameters = new CRYPTOAPI_BLOB { cbData = algParams.Length, pbData = heapBlocks.AllocBytes(algParams) }
                },
                PublicKey = new CRYPT_BIT_BLOB { cbData = key.Length, pbData = heapBlocks.AllocBytes(key), cUnusedBits = unusedBits }
            };
            return heapBlocks.AllocStruct(info);
        }
    }
}
