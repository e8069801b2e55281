/*
 * Builds a recipient description from a native CERT_INFO. CertHelper normalizes the serial number,
 * and the issuer is the value of the first commonName attribute found in the DER-encoded issuer
 * name.
 */
using NativeLibs.Interfaces.CommonObject;
using CommonStructure = NativeLibs.Interfaces.CommonObject.CommonStructure;
using UnsafeStructVersion = NativeLibs.Interfaces.CommonObject.UnsafeStructVersion;
using IxdeTro.Extensions;
using IxdeTro.Interface.Data;
using IxdeTro.Helper.Static;

namespace IxdeTro.Model;

internal class RecipientInfo : IRecipientInfo
{
    public string SerialNumber { get; set; }
    public string Issuer { get; set; }

    public RecipientInfo(CommonStructure.CERT_INFO certInfo)
    {
        SerialNumber = CertHelper.NormalizeSerialNumber(certInfo);

        // Copies the issuer blob (pbData pointer, cbData length) into a managed byte array and
        // parses it with BouncyCastle.
        var asn1Object = Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(
            new UnsafeStructVersion.DATA_BLOB_unsafe(certInfo.Issuer.pbData, (uint)certInfo.Issuer.cbData).ToByteArray());

        // The issuer name is read as a SEQUENCE of RDN sets. Any other top-level type makes this
        // cast throw InvalidCastException.
        var issuerTuble = (Org.BouncyCastle.Asn1.DerSequence)asn1Object;

        foreach (Org.BouncyCastle.Asn1.Asn1Encodable asn1Encodable in issuerTuble)
        {
            if (asn1Encodable is not Org.BouncyCastle.Asn1.DerSet derSet)
                continue;

            // Only set elements are examined, and within each set only its first attribute, which
            // is a SEQUENCE of an OID and a value.
            if (derSet[0] is not Org.BouncyCastle.Asn1.DerSequence derSequence)
                continue;

            foreach (Org.BouncyCastle.Asn1.Asn1Encodable certDataElement in derSequence)
            {
                if (certDataElement is not Org.BouncyCastle.Asn1.DerObjectIdentifier objectIdetifier)
                    continue;

                var certDataValue = derSequence[1].ToString();

                if (objectIdetifier.Id == "2.5.4.3")
                {
                    Issuer = certDataValue;
                    return;
                }
            }
        }
    }
}
