/*
 * Converts a native CRYPT_ATTRIBUTE_unsafe into a CryptographicAttributeObject and adds it to a
 * collection. Each raw value becomes a Pkcs9AttributeObject, which is upgraded to a typed subclass
 * for the five OIDs it recognizes. A signing time attribute is skipped when the collection already
 * has one.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using IxdeTro.Extensions;
using IxdeTro.Helper.Static;

namespace IxdeTro.Helper.Static
{
    /// <summary>
    /// XPlatform copy of internal class in .net framework
    /// https://referencesource.microsoft.com/#System.Security/system/security/cryptography/pkcs9attributeobject.cs
    /// </summary>
    static internal class Pkcs9AttributeObjectHelper
    {
        /// <summary>
        /// The attribute's OID is read as an ANSI string, and each of its cValue values is copied
        /// to managed bytes. A cValue of 0 still adds an attribute with an empty value collection.
        /// </summary>
        public static unsafe void AddCryptAttributeInCollection(CryptographicAttributeObjectCollection collection, NativeLibs.Interfaces.CommonObject.UnsafeStructVersion.CRYPT_ATTRIBUTE_unsafe* pCryptAttribute)
        {
            string oidValue = ((IntPtr)pCryptAttribute->pszObjId).ToStringAnsi();
            Oid oid = new Oid(oidValue);
            AsnEncodedDataCollection valueCollection = new AsnEncodedDataCollection();
            for (int index = 0; index < pCryptAttribute->cValue; index++)
            {
                byte[] buffer = pCryptAttribute->rgValue[index].ToByteArray();
                AsnEncodedData asnAttribute = CreateBestPkcs9AttributeObjectAvailable(oid, buffer);
                valueCollection.Add(asnAttribute);
            }

            // Only the signing time OID is deduplicated; other attributes are added even when the
            // collection already holds the same OID.
            if (string.Equals(oidValue, "1.2.840.113549.1.9.5"))
            {
                // Check whether the signing time attribute already exists.
                for (int i = 0; i < collection.Count; i++)
                {
                    if (oidValue.Equals(collection[i].Oid.Value))
                        return;
                }
            }

            collection.Add(new CryptographicAttributeObject(oid, valueCollection));
        }

        /// <summary>
        /// Builds a generic attribute first, then for the listed OIDs replaces it with the matching
        /// typed class. Any other OID keeps the generic object.
        /// </summary>
        private static Pkcs9AttributeObject CreateBestPkcs9AttributeObjectAvailable(Oid oid, byte[] encodedAttribute)
        {
            Pkcs9AttributeObject asnAttribute = new Pkcs9AttributeObject(new Oid(oid.Value, oid.FriendlyName), encodedAttribute);

            switch (oid.Value)
            {
                case "1.3.6.1.4.1.311.88.2.1":
                    asnAttribute = Upgrade<Pkcs9DocumentName>(asnAttribute);
                    break;
                case "1.3.6.1.4.1.311.88.2.2":
                    asnAttribute = Upgrade<Pkcs9DocumentDescription>(asnAttribute);
                    break;
                case "1.2.840.113549.1.9.5":
                    asnAttribute = Upgrade<Pkcs9SigningTime>(asnAttribute);
                    break;
                case "1.2.840.113549.1.9.3":
                    asnAttribute = Upgrade<Pkcs9ContentType>(asnAttribute);
                    break;
                case "1.2.840.113549.1.9.4":
                    asnAttribute = Upgrade<Pkcs9MessageDigest>(asnAttribute);
                    break;
            }

            return asnAttribute;
        }

        /// <summary>
        /// Creates an empty T and copies the OID and encoded bytes of the generic attribute into it
        /// with CopyFrom.
        /// </summary>
        private static T Upgrade<T>(Pkcs9AttributeObject basicAttribute) where T : Pkcs9AttributeObject, new()
        {
            T upgradedAttribute = new T();

            upgradedAttribute.CopyFrom(basicAttribute);
            return upgradedAttribute;
        }
    }
}
