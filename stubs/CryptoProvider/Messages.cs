// Stand-in for the native crypto provider: CMS signed messages (CryptMsg* calls) built and checked
// with BouncyCastle's ASN.1 classes and GOST R 34.10-2012 signatures of the stand-in's keys.
using System.Runtime.InteropServices;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.X509;
using SignedData = Org.BouncyCastle.Asn1.Cms.SignedData;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using BcAttribute = Org.BouncyCastle.Asn1.Cms.Attribute;
using BcContentInfo = Org.BouncyCastle.Asn1.Cms.ContentInfo;
using BcSignerInfo = Org.BouncyCastle.Asn1.Cms.SignerInfo;

namespace CryptoProvider.StandIn;

internal static unsafe partial class Exports
{
    private const int CryptEInvalidMsgType = unchecked((int)0x80091004);
    private const int CryptEStreamMsgNotReady = unchecked((int)0x80091010);
    private const int CryptESignerNotFound = unchecked((int)0x8009100E);
    private const int CryptEAsn1Bad = unchecked((int)0x80093102);

    private sealed class Message
    {
        public bool Encode;
        public bool Detached;
        // signing or verifying by hash: the content is the hash itself (the message digest)
        public byte[] Hash;
        public bool HashOnly;
        public readonly MemoryStream Data = new();
        public nint StreamOutput;
        public nint StreamArg;
        public byte[] Output;
        // encoding
        public ECPrivateKeyParameters Key;
        public X509Certificate Signer;
        public string HashOid;
        public List<BcAttribute> Attributes = new();
        public List<byte[]> Certificates = new();
        // decoding
        public bool Parsed;
        public SignedData Signed;
        public EnvelopedData Enveloped;
        public readonly MemoryStream Content = new();
    }

    private static string HashOidOf(X509Certificate certificate) =>
        certificate.CertificateStructure.SubjectPublicKeyInfo.Algorithm.Algorithm.Id == "1.2.643.7.1.1.1.2"
            ? "1.2.643.7.1.1.2.3"
            : "1.2.643.7.1.1.2.2";

    private static IDigest DigestOf(string oid) => oid switch
    {
        "1.2.643.7.1.1.2.3" => CreateDigest(0x8022),
        "1.2.643.2.2.9" => CreateDigest(0x801E),
        _ => CreateDigest(0x8021)
    };

    private static byte[] Digest(string oid, byte[] data)
    {
        var digest = DigestOf(oid);
        digest.BlockUpdate(data, 0, data.Length);
        var value = new byte[digest.GetDigestSize()];
        digest.DoFinal(value, 0);
        return value;
    }

    /// <summary>(encoding, flags, type, pvMsgEncodeInfo, innerContentOid, pStreamInfo): signed messages only.</summary>
    [UnmanagedCallersOnly]
    private static nint CryptMsgOpenToEncode(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            if (CryptoProviderStandIn.TrialEnded()) return Fail(LicenceExpired);
            if ((int)a2 == 3) return OpenEnveloped(a3, a5);
            if (((int)a2 & 0xFF) != 2) return Fail(CryptEInvalidMsgType);
            var info = Marshal.PtrToStructure<CMSG_SIGNED_ENCODE_INFO>(a3);
            if (info.cSigners != 1) return Fail(CryptEInvalidMsgType);
            var signer = Marshal.PtrToStructure<CMSG_SIGNER_ENCODE_INFO>(info.rgSigners);
            CertContext context;
            lock (Sync) context = Contexts.Values.FirstOrDefault(c => c.Info == signer.pCertInfo);
            var provider = Get<Provider>(signer.hCryptProv);
            if (context == null || provider?.Key == null) return Fail(NteNoKey);
            var message = new Message
            {
                Encode = true,
                Detached = ((int)a1 & 0x4) != 0,
                Key = (ECPrivateKeyParameters)provider.Key.Private,
                Signer = context.Certificate,
                HashOid = string.IsNullOrEmpty(signer.HashAlgorithm.pszObjId) ? HashOidOf(context.Certificate) : signer.HashAlgorithm.pszObjId
            };
            if (signer.pvHashAuxInfo != 0)
                message.Hash = Bytes(signer.pvHashAuxInfo + 1, Marshal.ReadByte(signer.pvHashAuxInfo));
            for (var i = 0; i < signer.cAuthAttr; i++)
            {
                var attribute = Marshal.PtrToStructure<CRYPT_ATTRIBUTE>(signer.rgAuthAttr + i * Marshal.SizeOf<CRYPT_ATTRIBUTE>());
                var values = new Asn1EncodableVector();
                for (var j = 0; j < attribute.cValue; j++)
                {
                    var blob = Marshal.PtrToStructure<CRYPTOAPI_BLOB>(attribute.rgValue + j * Marshal.SizeOf<CRYPTOAPI_BLOB>());
                    values.Add(Asn1Object.FromByteArray(Bytes(blob.pbData, blob.cbData)));
                }

                message.Attributes.Add(new BcAttribute(new DerObjectIdentifier(Ansi(attribute.pszObjId)), new DerSet(values)));
            }

            for (var i = 0; i < info.cCertEncoded; i++)
            {
                var blob = Marshal.PtrToStructure<CRYPTOAPI_BLOB>(info.rgCertEncoded + i * Marshal.SizeOf<CRYPTOAPI_BLOB>());
                message.Certificates.Add(Bytes(blob.pbData, blob.cbData));
            }

            SetStream(message, a5);
            return Add(message);
        });

    private static void SetStream(Message message, nint streamInfo)
    {
        if (streamInfo == 0) return;
        var stream = (CMSG_STREAM_INFO*)streamInfo;
        message.StreamOutput = *(nint*)((byte*)streamInfo + IntPtr.Size);
        message.StreamArg = *(nint*)((byte*)streamInfo + 2 * IntPtr.Size);
    }

    /// <summary>
    /// (encoding, flags, type, hProv, pRecipientInfo, pStreamInfo, PIN callback, context); type 18 checks a
    /// detached signature by the hash of its content, given as the bare content.
    /// </summary>
    [UnmanagedCallersOnly]
    private static nint CryptMsgOpenToDecode(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var message = new Message { Detached = ((int)a1 & 0x5) != 0, HashOnly = (int)a2 == 18 };
            SetStream(message, a5);
            return Add(message);
        });

    /// <summary>Hands the bytes to the stream callback of the message, as one final block.</summary>
    private static bool Emit(Message message, byte[] data)
    {
        if (message.StreamOutput == 0)
        {
            message.Output = data;
            return true;
        }

        fixed (byte* p = data)
        {
            var output = (delegate* unmanaged<nint, nint, int, int, int>)message.StreamOutput;
            return output(message.StreamArg, (nint)p, data.Length, 1) != 0;
        }
    }

    /// <summary>(hMsg, pbData, cbData, fFinal)</summary>
    [UnmanagedCallersOnly]
    private static nint CryptMsgUpdate(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            if (Get<Envelope>(a0) is { } envelope) return UpdateEnveloped(envelope, Bytes(a1, (int)a2), a3 != 0);
            var message = Get<Message>(a0);
            if (message == null) return Fail(NteBadUid);
            var data = Bytes(a1, (int)a2);
            if (!message.Encode && message.Parsed)
            {
                message.Content.Write(data);
                return 1;
            }

            message.Data.Write(data);
            if (a3 == 0) return 1;
            if (message.Encode) return Emit(message, EncodeSigned(message)) ? 1 : Fail(NteFail);

            try
            {
                var content = BcContentInfo.GetInstance(Asn1Object.FromByteArray(message.Data.ToArray()));
                if (content.ContentType.Equals(CmsObjectIdentifiers.EnvelopedData))
                {
                    message.Enveloped = EnvelopedData.GetInstance(content.Content);
                    message.Parsed = true;
                    return 1;
                }

                if (!content.ContentType.Equals(CmsObjectIdentifiers.SignedData)) return Fail(CryptEInvalidMsgType);
                message.Signed = SignedData.GetInstance(content.Content);
            }
            catch (Exception)
            {
                return Fail(CryptEAsn1Bad);
            }

            message.Parsed = true;
            if (message.Signed.EncapContentInfo.Content is Asn1OctetString inner)
            {
                message.Content.Write(inner.GetOctets());
                if (message.StreamOutput != 0) Emit(message, inner.GetOctets());
            }

            return 1;
        });

    /// <summary>
    /// SignedData with one signer: content type, message digest (of the content, or the hash given for it)
    /// and the given attributes are signed.
    /// </summary>
    private static byte[] EncodeSigned(Message message)
    {
        var content = message.Data.ToArray();
        var attributes = new Asn1EncodableVector
        {
            new BcAttribute(CmsAttributes.ContentType, new DerSet(CmsObjectIdentifiers.Data)),
            new BcAttribute(CmsAttributes.MessageDigest, new DerSet(new DerOctetString(message.Hash ?? Digest(message.HashOid, content))))
        };
        foreach (var attribute in message.Attributes) attributes.Add(attribute);
        var signedAttributes = new DerSet(attributes);
        var hash = Digest(message.HashOid, signedAttributes.GetEncoded(Asn1Encodable.Der));
        var signature = SignHashValue(message.Key, hash);
        Array.Reverse(signature);

        var sid = new SignerIdentifier(new IssuerAndSerialNumber(message.Signer.IssuerDN, message.Signer.SerialNumber));
        var hashAlgorithm = new AlgorithmIdentifier(new DerObjectIdentifier(message.HashOid), DerNull.Instance);
        var signerInfo = new BcSignerInfo(sid, hashAlgorithm, signedAttributes,
            message.Signer.CertificateStructure.SubjectPublicKeyInfo.Algorithm, new DerOctetString(signature), null);
        var certificates = new Asn1EncodableVector();
        foreach (var raw in message.Certificates) certificates.Add(X509CertificateStructure.GetInstance(raw));
        var encapsulated = new BcContentInfo(CmsObjectIdentifiers.Data, message.Detached ? null : new BerOctetString(content));
        var signed = new SignedData(new DerSet(hashAlgorithm), encapsulated, new BerSet(certificates), null,
            new DerSet(signerInfo));
        return new BcContentInfo(CmsObjectIdentifiers.SignedData, signed).GetEncoded(Asn1Encodable.Der);
    }

    private static BcSignerInfo SignerAt(Message message, int index) =>
        index < message.Signed.SignerInfos.Count ? BcSignerInfo.GetInstance(message.Signed.SignerInfos[index]) : null;

    /// <summary>
    /// (hMsg, paramType, index, pvData, pcbData): type, signer count, signer id, signed attributes, content, a
    /// signer's signature value (encrypted digest) and the whole message as it stands.
    /// </summary>
    [UnmanagedCallersOnly]
    private static nint CryptMsgGetParam(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var message = Get<Message>(a0);
            if (message == null) return Fail(NteBadUid);
            var length = (int*)a4;
            if ((int)a1 == 2 && message.Encode)
                return message.Output == null ? Fail(CryptEStreamMsgNotReady) : Output(message.Output, a3, length);
            if (!message.Parsed) return Fail(CryptEStreamMsgNotReady);
            if (message.Enveloped != null) return EnvelopedParam(message, (int)a1, (int)a2, a3, length);
            switch ((int)a1)
            {
                case 1:
                    return Output(BitConverter.GetBytes(2), a3, length);
                case 2:
                    return Output(message.Content.ToArray(), a3, length);
                case 5:
                    return Output(BitConverter.GetBytes(message.Signed.SignerInfos.Count), a3, length);
                case 7:
                {
                    var signer = SignerAt(message, (int)a2);
                    if (signer == null) return Fail(CryptESignerNotFound);
                    return OutputIssuerSerial(IssuerAndSerialNumber.GetInstance(signer.SignerID.ID), a3, length);
                }
                case 9:
                {
                    var signer = SignerAt(message, (int)a2);
                    if (signer?.AuthenticatedAttributes == null) return Fail(CryptESignerNotFound);
                    return OutputAttributes(signer.AuthenticatedAttributes, a3, length);
                }
                case 27:
                {
                    var signer = SignerAt(message, (int)a2);
                    return signer == null ? Fail(CryptESignerNotFound) : Output(signer.EncryptedDigest.GetOctets(), a3, length);
                }
                case 29:
                    return Output(new BcContentInfo(CmsObjectIdentifiers.SignedData, message.Signed).GetEncoded(Asn1Encodable.Der), a3, length);
                default:
                    return Fail(NteBadType);
            }
        });

    /// <summary>Parameters of a decoded enveloped message: type, recipient count and id, content algorithm.</summary>
    private static nint EnvelopedParam(Message message, int param, int index, nint buffer, int* length)
    {
        var recipients = RecipientsOf(message.Enveloped);
        switch (param)
        {
            case 1:
                return Output(BitConverter.GetBytes(3), buffer, length);
            case 17:
                return Output(BitConverter.GetBytes(recipients.Length), buffer, length);
            case 19:
                if (index >= recipients.Length) return Fail(CryptESignerNotFound);
                var id = KeyTransRecipientInfo.GetInstance(recipients[index].Info).RecipientIdentifier.ID;
                return OutputIssuerSerial(IssuerAndSerialNumber.GetInstance(id), buffer, length);
            case 15:
            {
                var algorithm = message.Enveloped.EncryptedContentInfo.ContentEncryptionAlgorithm;
                var oid = System.Text.Encoding.ASCII.GetBytes(algorithm.Algorithm.Id + "\0");
                var parameters = algorithm.Parameters?.GetEncoded(Asn1Encodable.Der) ?? Array.Empty<byte>();
                var header = Marshal.SizeOf<CRYPT_ALGORITHM_IDENTIFIER>();
                var size = header + oid.Length + parameters.Length;
                if (buffer == 0 || *length < size)
                {
                    *length = size;
                    return buffer == 0 ? 1 : Fail(ErrorMoreData);
                }

                Marshal.Copy(oid, 0, buffer + header, oid.Length);
                Marshal.Copy(parameters, 0, buffer + header + oid.Length, parameters.Length);
                *(nint*)buffer = buffer + header;
                *(int*)(buffer + IntPtr.Size) = parameters.Length;
                *(nint*)(buffer + 2 * IntPtr.Size) = buffer + header + oid.Length;
                *length = size;
                return 1;
            }
            default:
                return Fail(NteBadType);
        }
    }

    /// <summary>A CERT_INFO holding only issuer and serial number (little-endian), in the caller's buffer.</summary>
    private static nint OutputIssuerSerial(IssuerAndSerialNumber id, nint a3, int* length)
    {
                {
                    var serial = id.SerialNumber.Value.ToByteArray();
                    Array.Reverse(serial);
                    var issuer = id.Name.GetEncoded(Asn1Encodable.Der);
                    var header = Marshal.SizeOf<CERT_INFO>();
                    var size = header + serial.Length + issuer.Length;
                    if (a3 == 0 || *length < size)
                    {
                        *length = size;
                        return a3 == 0 ? 1 : Fail(ErrorMoreData);
                    }

                    Marshal.Copy(serial, 0, a3 + header, serial.Length);
                    Marshal.Copy(issuer, 0, a3 + header + serial.Length, issuer.Length);
                    Marshal.StructureToPtr(new CERT_INFO
                    {
                        SerialNumber = new CRYPTOAPI_BLOB { cbData = serial.Length, pbData = a3 + header },
                        Issuer = new CRYPTOAPI_BLOB { cbData = issuer.Length, pbData = a3 + header + serial.Length }
                    }, a3, false);
                    *length = size;
                    return 1;
                }
    }

    /// <summary>CRYPT_ATTRIBUTES with its attributes, OIDs and values laid out in the caller's buffer.</summary>
    private static nint OutputAttributes(Asn1Set attributes, nint buffer, int* length)
    {
        var items = attributes.Cast<Asn1Encodable>().Select(BcAttribute.GetInstance).ToList();
        var blobSize = Marshal.SizeOf<CRYPTOAPI_BLOB>();
        var attributeSize = Marshal.SizeOf<CRYPT_ATTRIBUTE>();
        var size = 2 * IntPtr.Size + items.Count * attributeSize;
        foreach (var item in items)
        {
            size += item.AttrType.Id.Length + 1;
            foreach (Asn1Encodable value in item.AttrValues) size += blobSize + value.GetEncoded(Asn1Encodable.Der).Length;
        }

        if (buffer == 0 || *length < size)
        {
            *length = size;
            return buffer == 0 ? 1 : Fail(ErrorMoreData);
        }

        var array = buffer + 2 * IntPtr.Size;
        var free = array + items.Count * attributeSize;
        *(int*)buffer = items.Count;
        *(nint*)(buffer + IntPtr.Size) = array;
        for (var i = 0; i < items.Count; i++)
        {
            var oid = System.Text.Encoding.ASCII.GetBytes(items[i].AttrType.Id + "\0");
            Marshal.Copy(oid, 0, free, oid.Length);
            var oidPointer = free;
            free += oid.Length;
            var values = items[i].AttrValues.Cast<Asn1Encodable>().Select(v => v.GetEncoded(Asn1Encodable.Der)).ToList();
            var blobs = free;
            free += values.Count * blobSize;
            for (var j = 0; j < values.Count; j++)
            {
                Marshal.Copy(values[j], 0, free, values[j].Length);
                Marshal.StructureToPtr(new CRYPTOAPI_BLOB { cbData = values[j].Length, pbData = free }, blobs + j * blobSize, false);
                free += values[j].Length;
            }

            *(nint*)(array + i * attributeSize) = oidPointer;
            *(int*)(array + i * attributeSize + IntPtr.Size) = values.Count;
            *(nint*)(array + i * attributeSize + 2 * IntPtr.Size) = blobs;
        }

        *length = size;
        return 1;
    }

    /// <summary>
    /// (hMsg, flags, ctrlType, pvCtrlPara): 1 verifies the signer named by the CERT_INFO; 14 adds an encoded
    /// attribute to a signer's unsigned attributes (a signature time stamp).
    /// </summary>
    [UnmanagedCallersOnly]
    private static nint CryptMsgControl(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var message = Get<Message>(a0);
            if (message?.Parsed != true) return Fail(NteBadUid);
            if ((int)a2 == 2 && message.Enveloped != null) return Decrypt(message, a3);
            if ((int)a2 == 14) return AddUnsignedAttribute(message, Marshal.PtrToStructure<CMSG_CTRL_ADD_SIGNER_UNAUTH_ATTR_PARA>(a3));
            if ((int)a2 != 1) return Fail(NteBadType);
            var info = Marshal.PtrToStructure<CERT_INFO>(a3);
            var serial = Bytes(info.SerialNumber.pbData, info.SerialNumber.cbData);
            Array.Reverse(serial);
            var serialNumber = new Org.BouncyCastle.Math.BigInteger(1, serial);
            var issuer = X509Name.GetInstance(Asn1Object.FromByteArray(Bytes(info.Issuer.pbData, info.Issuer.cbData)));
            var signer = message.Signed.SignerInfos.Cast<Asn1Encodable>().Select(BcSignerInfo.GetInstance)
                .FirstOrDefault(s => IssuerAndSerialNumber.GetInstance(s.SignerID.ID) is var id
                                     && id.SerialNumber.Value.Equals(serialNumber) && id.Name.Equivalent(issuer));
            if (signer == null) return Fail(CryptESignerNotFound);

            var keyInfo = info.SubjectPublicKeyInfo;
            var parameters = Bytes(keyInfo.Algorithm.Parameters.pbData, keyInfo.Algorithm.Parameters.cbData);
            var spki = new SubjectPublicKeyInfo(
                new AlgorithmIdentifier(new DerObjectIdentifier(keyInfo.Algorithm.pszObjId), Asn1Object.FromByteArray(parameters)),
                Bytes(keyInfo.PublicKey.pbData, keyInfo.PublicKey.cbData));
            var key = (ECPublicKeyParameters)PublicKeyOf(spki);

            var hashOid = signer.DigestAlgorithm.Algorithm.Id;
            var attributes = new Org.BouncyCastle.Asn1.Cms.AttributeTable(signer.AuthenticatedAttributes);
            var digest = attributes[CmsAttributes.MessageDigest]?.AttrValues[0] as Asn1OctetString;
            var contentHash = message.HashOnly ? message.Content.ToArray() : Digest(hashOid, message.Content.ToArray());
            if (digest == null || !digest.GetOctets().AsSpan().SequenceEqual(contentHash))
                return Fail(NteBadSignature);
            var signature = signer.EncryptedDigest.GetOctets();
            var providerOrder = (byte[])signature.Clone();
            Array.Reverse(providerOrder);
            var hash = Digest(hashOid, signer.AuthenticatedAttributes.GetEncoded(Asn1Encodable.Der));
            return VerifyHashValue(key, hash, providerOrder) ? 1 : Fail(NteBadSignature);
        });

    private static nint AddUnsignedAttribute(Message message, CMSG_CTRL_ADD_SIGNER_UNAUTH_ATTR_PARA para)
    {
        var signer = SignerAt(message, para.dwSignerIndex);
        if (signer == null) return Fail(CryptESignerNotFound);
        var attributes = new Asn1EncodableVector();
        if (signer.UnauthenticatedAttributes != null)
            foreach (Asn1Encodable attribute in signer.UnauthenticatedAttributes) attributes.Add(attribute);
        attributes.Add(BcAttribute.GetInstance(Asn1Object.FromByteArray(Bytes(para.blob.pbData, (int)para.blob.cbData))));
        var signers = message.Signed.SignerInfos.Cast<Asn1Encodable>().ToArray();
        signers[para.dwSignerIndex] = new BcSignerInfo(signer.SignerID, signer.DigestAlgorithm, signer.AuthenticatedAttributes,
            signer.DigestEncryptionAlgorithm, signer.EncryptedDigest, new DerSet(attributes));
        var signed = message.Signed;
        message.Signed = new SignedData(signed.DigestAlgorithms, signed.EncapContentInfo, signed.Certificates, signed.CRLs,
            new DerSet(signers));
        return 1;
    }

    [UnmanagedCallersOnly]
    private static nint CryptMsgClose(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        a0 == 0 ? 1 : Remove(a0);

    /// <summary>The certificates of a decoded message as a store (CERT_STORE_PROV_MSG).</summary>
    private static nint OpenMessageStore(nint messageHandle)
    {
        var message = Get<Message>(messageHandle);
        if (message?.Parsed != true) return Fail(NteBadUid);
        var store = new Store();
        if (message.Signed.Certificates != null)
            foreach (Asn1Encodable certificate in message.Signed.Certificates)
                store.Contexts.Add(CreateContext(certificate.GetEncoded(Asn1Encodable.Der)));
        return Add(store);
    }

    /// <summary>(hStore, encoding, pCertId as CERT_INFO): the store's certificate of that issuer and serial.</summary>
    [UnmanagedCallersOnly]
    private static nint CertGetSubjectCertificateFromStore(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            var store = Get<Store>(a0);
            if (store == null) return Fail(NteBadUid);
            var info = Marshal.PtrToStructure<CERT_INFO>(a2);
            var serial = Bytes(info.SerialNumber.pbData, info.SerialNumber.cbData);
            Array.Reverse(serial);
            var serialNumber = new Org.BouncyCastle.Math.BigInteger(1, serial);
            foreach (var pointer in store.Contexts)
            {
                var context = Context(pointer);
                if (context.Certificate.SerialNumber.Equals(serialNumber)) return AddRef(pointer);
            }

            return Fail(CryptENotFound);
        });

}
