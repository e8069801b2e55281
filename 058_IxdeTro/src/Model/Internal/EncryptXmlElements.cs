
namespace IxdeTro.Model.Internal;

/// <summary>
/// Тэги для шифрования XML
/// </summary>
public class EncryptXmlElements
{
    /// <summary>
    /// Элемент тега EncryptedData
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.w3.org/2001/04/xmlenc#", IsNullable = true, ElementName = "EncryptedData")]
    public class EncryptedData
    {

        /// <summary>
        /// Элемент тега KeyInfo
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public KeyInfo KeyInfo { get; set; }

        /// <summary>
        /// Элемент тега CipherData
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "CipherData")]
        public DataCipherData CipherData { get; set; }

        /// <summary>
        /// Элемент тега EncryptionMethod
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "EncryptionMethod")]
        public EncryptionMethod EncryptionMethod { get; set; } = new("urn:ietf:params:xml:ns:cpxmlsec:algorithms:gost28147");

        /// <summary>
        /// Аттрибут Type
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Type")]
        public string Type { get; set; } = "http://www.w3.org/2001/04/xmlenc#Element";

    }

    /// <summary>
    /// Элемент тега EncryptionMethod
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "EncryptionMethod", IsNullable = true)]
    public class EncryptionMethod
    {

        /// <summary>
        /// Конструктор
        /// </summary>
        public EncryptionMethod()
        {

        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public EncryptionMethod(string nameSpace)
        {
            // The argument is the algorithm identifier URI written to the Algorithm attribute.
            Algorithm = nameSpace;
        }

        /// <summary>
        /// Аттрибут Algorithm
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Algorithm")]
        public string Algorithm { get; set; }

    }

    /// <summary>
    /// Элемент тега X509Data
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "X509Data")]
    public class X509Data
    {

        /// <summary>
        /// Элемент тега X509Certificate
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "X509Certificate")]
        public string X509Certificate { get; set; }

    }

    /// <summary>
    /// Элемент тега KeyCipherData
    /// </summary>
    public class KeyCipherData
    {

        /// <summary>
        /// Элемент тега CipherValue
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "CipherValue")]
        public string CipherValue { get; set; }

    }

    /// <summary>
    /// Элемент тега DataCipherData
    /// </summary>
    public class DataCipherData
    {

        /// <summary>
        /// Элемент тега CipherValue
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "CipherValue")]
        public CipherValue CipherValue { get; set; }
    }

    /// <summary>
    /// Элемент тега EncryptedKey
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "EncryptedKey")]
    public class EncryptedKey
    {
        /// <summary>
        /// Элемент тега KeyInfo
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "KeyInfo",
                      Namespace = "http://www.w3.org/2000/09/xmldsig#")]
        public KeyInfo KeyInfo { get; set; }

        /// <summary>
        /// Элемент тега CipherData
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "CipherData")]
        public KeyCipherData CipherData { get; set; }

        /// <summary>
        /// Элемент тега EncryptionMethod
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "EncryptionMethod")]
        public EncryptionMethod EncryptionMethod { get; set; } = new("urn:ietf:params:xml:ns:cpxmlsec:algorithms:transport-gost2001");

    }

    /// <summary>
    /// Элемент тега KeyInfo
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "KeyInfo")]
    public class KeyInfo
    {
        /// <summary>
        /// Элемент тега EncryptedKey
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "EncryptedKey",
                      Namespace = "http://www.w3.org/2001/04/xmlenc#",
                      Form = System.Xml.Schema.XmlSchemaForm.Qualified)]
        public EncryptedKey EncryptedKey { get; set; }

        /// <summary>
        /// Элемент тега X509Data
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "X509Data")]
        public X509Data X509Data { get; set; }

        /// <summary>
        /// Проверка наличия элемента EncryptedKey
        /// </summary>
        public bool ShouldSerializeEncryptedKey()
        {
            // The XmlSerializer calls these ShouldSerialize methods by name; a null element is
            // left out rather than written empty.
            return EncryptedKey != null;
        }

        /// <summary>
        /// Проверка наличия элемента X509Data
        /// </summary>
        public bool ShouldSerializeX509Data()
        {
            return X509Data != null;
        }
    }
}
