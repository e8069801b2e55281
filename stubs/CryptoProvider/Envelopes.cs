// Stand-in for the native crypto provider: CMS enveloped messages. The content is encrypted with
// GOST 28147-89 (CFB) under a random key; for each recipient that key is wrapped under a key agreed
// between an ephemeral GOST R 34.10-2012 key and the recipient's key (GostR3410-KeyTransport form).
using System.Runtime.InteropServices;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using BcContentInfo = Org.BouncyCastle.Asn1.Cms.ContentInfo;

namespace CryptoProvider.StandIn;

internal static unsafe partial class Exports
{
    private const string Gost28147Oid = "1.2.643.2.2.21";
    private const string ParamSetOid = "1.2.643.2.2.31.1";
    private static readonly SecureRandom Random = new();

    private sealed class Envelope
    {
        public List<X509Certificate> Recipients = new();
        public readonly MemoryStream Data = new();
        public nint StreamOutput;
        public nint StreamArg;
    }

    /// <summary>The agreed key-encryption key: hash of the shared point and the UKM.</summary>
    private static byte[] AgreeKey(ECPrivateKeyParameters priv, ECPublicKeyParameters pub, byte[] ukm)
    {
        var shared = pub.Q.Multiply(priv.D).Normalize();
        var material = shared.AffineXCoord.GetEncoded().Concat(shared.AffineYCoord.GetEncoded()).Concat(ukm).ToArray();
        return Digest("1.2.643.7.1.1.2.2", material);
    }

    private static byte[] Gost28147(bool encrypt, byte[] key, byte[] data)
    {
        var engine = new Gost28147Engine();
        engine.Init(encrypt, new KeyParameter(key));
        var output = new byte[data.Length];
        for (var i = 0; i < data.Length; i += 8) engine.ProcessBlock(data, i, output, i);
        return output;
    }

    private static byte[] Mac(byte[] key, byte[] data)
    {
        var mac = new Gost28147Mac();
        mac.Init(new KeyParameter(key));
        mac.BlockUpdate(data, 0, data.Length);
        var value = new byte[mac.GetMacSize()];
        mac.DoFinal(value, 0);
        return value;
    }

    private static byte[] Cfb(bool encrypt, byte[] key, byte[] iv, byte[] data)
    {
        var cipher = new BufferedBlockCipher(new CfbBlockCipher(new Gost28147Engine(), 64));
        cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key), iv));
        return cipher.DoFinal(data);
    }

    /// <summary>KeyTransRecipientInfo for one recipient certificate.</summary>
    private static RecipientInfo Wrap(X509Certificate recipient, byte[] contentKey)
    {
        var recipientKey = (ECPublicKeyParameters)PublicKeyOf(recipient.CertificateStructure.SubjectPublicKeyInfo);
        var generator = new ECKeyPairGenerator("ECGOST3410");
        generator.Init(new ECKeyGenerationParameters(recipientKey.Parameters, Random));
        var ephemeral = generator.GenerateKeyPair();
        var ukm = SecureRandom.GetNextBytes(Random, 8);
        var kek = AgreeKey((ECPrivateKeyParameters)ephemeral.Private, recipientKey, ukm);
        var encryptedKey = Gost28147(true, kek, contentKey);
        var transport = new DerSequence(
            new DerSequence(new DerOctetString(encryptedKey), new DerOctetString(Mac(kek, contentKey))),
            new DerTaggedObject(false, 0, new DerSequence(
                new DerObjectIdentifier(ParamSetOid),
                new DerTaggedObject(false, 0, SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(ephemeral.Public)),
                new DerOctetString(ukm))));
        var rid = new RecipientIdentifier(new IssuerAndSerialNumber(recipient.IssuerDN, recipient.SerialNumber));
        return new RecipientInfo(new KeyTransRecipientInfo(rid,
            recipient.CertificateStructure.SubjectPublicKeyInfo.Algorithm, new DerOctetString(transport.GetEncoded())));
    }

    private static byte[] EncodeEnveloped(Envelope envelope)
    {
        var contentKey = SecureRandom.GetNextBytes(Random, 32);
        var iv = SecureRandom.GetNextBytes(Random, 8);
        var encrypted = Cfb(true, contentKey, iv, envelope.Data.ToArray());
        var recipients = new Asn1EncodableVector();
        foreach (var recipient in envelope.Recipients) recipients.Add(Wrap(recipient, contentKey));
        var algorithm = new AlgorithmIdentifier(new DerObjectIdentifier(Gost28147Oid),
            new DerSequence(new DerOctetString(iv), new DerObjectIdentifier(ParamSetOid)));
        var content = new EncryptedContentInfo(CmsObjectIdentifiers.Data, algorithm, new BerOctetString(encrypted));
        var enveloped = new EnvelopedData(null, new DerSet(recipients), content, (Asn1Set)null);
        return new BcContentInfo(CmsObjectIdentifiers.EnvelopedData, enveloped).GetEncoded(Asn1Encodable.Der);
    }

    /// <summary>
    /// (pEncryptPara, cRecipientCert, rgpRecipientCert, pbToBeEncrypted, cbToBeEncrypted, pbEncryptedBlob,
    /// pcbEncryptedBlob): the whole enveloped message at once (DER) for the recipients' certificate contexts.
    /// </summary>
    [UnmanagedCallersOnly]
    private static nint CryptEncryptMessage(nint a0, nint a1, nint a2, nint a3, nint a4, nint a5, nint a6, nint a7, nint a8, nint a9, nint a10, nint a11) =>
        Run(() =>
        {
            if (CryptoProviderStandIn.TrialEnded()) return Fail(LicenceExpired);
            var envelope = new Envelope();
            for (var i = 0; i < (int)a1; i++)
            {
                var context = Context(*(nint*)(a2 + i * IntPtr.Size));
                if (context == null) return Fail(CryptENotFound);
                envelope.Recipients.Add(context.Certificate);
            }

            envelope.Data.Write(Bytes(a3, (int)a4));
            return Output(EncodeEnveloped(envelope), a5, (int*)a6);
        });

    /// <summary>Opens an enveloped message for encoding (type 3); the recipients are CERT_INFO pointers.</summary>
    private static nint OpenEnveloped(nint info, nint streamInfo)
    {
        var encode = Marshal.PtrToStructure<CMSG_ENVELOPED_ENCODE_INFO>(info);
        var envelope = new Envelope();
        for (var i = 0; i < encode.cRecipients; i++)
        {
            var pInfo = *(nint*)(encode.rgpRecipients + i * IntPtr.Size);
            CertContext context;
            lock (Sync) context = Contexts.Values.FirstOrDefault(c => c.Info == pInfo);
            if (context == null) return Fail(CryptENotFound);
            envelope.Recipients.Add(context.Certificate);
        }

        if (streamInfo != 0)
        {
            envelope.StreamOutput = *(nint*)((byte*)streamInfo + IntPtr.Size);
            envelope.StreamArg = *(nint*)((byte*)streamInfo + 2 * IntPtr.Size);
        }

        return Add(envelope);
    }

    private static nint UpdateEnveloped(Envelope envelope, byte[] data, bool final)
    {
        envelope.Data.Write(data);
        if (!final) return 1;
        var encoded = EncodeEnveloped(envelope);
        fixed (byte* p = encoded)
        {
            var output = (delegate* unmanaged<nint, nint, int, int, int>)envelope.StreamOutput;
            return output == null || output(envelope.StreamArg, (nint)p, encoded.Length, 1) != 0 ? 1 : Fail(NteFail);
        }
    }

    private static RecipientInfo[] RecipientsOf(EnvelopedData enveloped) =>
        enveloped.RecipientInfos.Cast<Asn1Encodable>().Select(RecipientInfo.GetInstance).ToArray();

    /// <summary>
    /// Decrypts the content for the recipient of the index with the key of the provider. The native
    /// CMSG_CTRL_DECRYPT_PARA is { DWORD cbSize; HCRYPTPROV hProv; DWORD dwKeySpec; DWORD dwRecipientIndex }.
    /// </summary>
    private static nint Decrypt(Message message, nint para)
    {
        var enveloped = message.Enveloped;
        var recipients = RecipientsOf(enveloped);
        var index = *(int*)(para + 2 * IntPtr.Size + 4);
        if (index >= recipients.Length) return Fail(CryptESignerNotFound);
        var provider = Get<Provider>(*(nint*)(para + IntPtr.Size));
        if (provider?.Key == null) return Fail(NteNoKey);
        var info = KeyTransRecipientInfo.GetInstance(recipients[index].Info);
        var transport = Asn1Sequence.GetInstance(Asn1Object.FromByteArray(info.EncryptedKey.GetOctets()));
        var sessionKey = Asn1Sequence.GetInstance(transport[0]);
        var encryptedKey = Asn1OctetString.GetInstance(sessionKey[0]).GetOctets();
        var mac = Asn1OctetString.GetInstance(sessionKey[1]).GetOctets();
        var parameters = Asn1Sequence.GetInstance(Asn1TaggedObject.GetInstance(transport[1]), false);
        var ephemeral = (ECPublicKeyParameters)PublicKeyFactory.CreateKey(
            SubjectPublicKeyInfo.GetInstance(Asn1TaggedObject.GetInstance(parameters[1]), false));
        var ukm = Asn1OctetString.GetInstance(parameters[2]).GetOctets();
        var kek = AgreeKey((ECPrivateKeyParameters)provider.Key.Private, ephemeral, ukm);
        var contentKey = Gost28147(false, kek, encryptedKey);
        if (!Mac(kek, contentKey).AsSpan().SequenceEqual(mac)) return Fail(NteBadKeyset);

        var content = enveloped.EncryptedContentInfo;
        var iv = Asn1OctetString.GetInstance(Asn1Sequence.GetInstance(content.ContentEncryptionAlgorithm.Parameters)[0]).GetOctets();
        var plain = Cfb(false, contentKey, iv, content.EncryptedContent.GetOctets());
        message.Content.SetLength(0);
        message.Content.Write(plain);
        return Emit(message, plain) ? 1 : Fail(NteFail);
    }
}
