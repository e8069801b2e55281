/*
 * Defines a SOAP envelope layout for XmlSerializer whose body carries one xmlenc EncryptedData
 * element. Envelope and EnvelopeBody are nested types in the SOAP envelope namespace. The body
 * points to EncryptXmlElements.EncryptedData, so serializing an Envelope writes the whole
 * encrypted payload inside Body.
 */
using System;
using System.Xml.Serialization;

namespace IxdeTro.Model.Internal;

/// <summary>
/// Тэги для шифрования
/// </summary>
public class EncryptSoapElements
{
    /// <summary>
    /// Элемент тега Envelope
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.xmlsoap.org/soap/envelope/", IsNullable = false)]
    public class Envelope
    {

        private object headerField;

        private EnvelopeBody bodyField;

        /// <summary>
        /// Typed as object, so XmlSerializer writes whatever is assigned by its runtime type, and a
        /// null header is left out.
        /// </summary>
        public object Header
        {
            get
            {
                return this.headerField;
            }
            set
            {
                this.headerField = value;
            }
        }

        public EnvelopeBody Body
        {
            get
            {
                return this.bodyField;
            }
            set
            {
                this.bodyField = value;
            }
        }
    }

    /// <summary>
    /// Элемент тега Body
    /// </summary>
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    public class EnvelopeBody
    {

        private EncryptXmlElements.EncryptedData encryptedDataField;

        /// <summary>
        /// This attribute puts EncryptedData in the xmlenc namespace. Without it, the element would
        /// take the SOAP envelope namespace of its containing type.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2001/04/xmlenc#")]
        public EncryptXmlElements.EncryptedData EncryptedData
        {
            get
            {
                return this.encryptedDataField;
            }
            set
            {
                this.encryptedDataField = value;
            }
        }
    }
}
