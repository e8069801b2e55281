using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace QuataVik.Legacy.Sign;

/// <summary>
/// XML signature whose elements carry a namespace prefix ("ds:Signature"). The signature value is
/// computed over the prefixed, canonicalized SignedInfo, so the prefixed element written by
/// <see cref="GetXml(string)"/> verifies.
/// </summary>
public class CustomSignedXml : SignedXml
{
    /// <summary>The SHA-256 digest method.</summary>
    public const string XmlEncSHA256Url = EncryptedXml.XmlEncSHA256Url;

    public CustomSignedXml(XmlDocument document)
        : base(document)
    {
    }

    public void ComputeSignature(string prefix)
    {
        // Digests every reference first, exactly as the unprefixed ComputeSignature does.
        typeof(SignedXml)
            .GetMethod("BuildDigestedReferences", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(this, null);

        var signedInfo = SignedInfo ?? throw new CryptographicException("SignedInfo is missing.");
        var key = SigningKey ?? throw new CryptographicException("The signing key is missing.");
        var description = CryptoConfig.CreateFromName(signedInfo.SignatureMethod!) as SignatureDescription
            ?? throw new CryptographicException($"Signature method '{signedInfo.SignatureMethod}' is not registered.");
        using var hash = description.CreateDigest() ?? throw new CryptographicException("The signature method has no digest.");

        var signedInfoXml = signedInfo.GetXml();
        SetPrefix(prefix, signedInfoXml);
        var document = new XmlDocument { PreserveWhitespace = true };
        document.AppendChild(document.ImportNode(signedInfoXml, true));
        var canonicalization = signedInfo.CanonicalizationMethodObject;
        canonicalization.LoadInput(document);
        var digest = canonicalization.GetDigestedOutput(hash);

        var formatter = description.CreateFormatter(key);
        m_signature.SignatureValue = formatter.CreateSignature(digest);
    }

    public XmlElement GetXml(string prefix)
    {
        var element = GetXml();
        SetPrefix(prefix, element);
        return element;
    }

    private static void SetPrefix(string prefix, XmlNode node)
    {
        if (node.NamespaceURI == XmlDsigNamespaceUrl)
        {
            node.Prefix = prefix;
        }

        foreach (XmlNode child in node.ChildNodes)
        {
            SetPrefix(prefix, child);
        }
    }
}
