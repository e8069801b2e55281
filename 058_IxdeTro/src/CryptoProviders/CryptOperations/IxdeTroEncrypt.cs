/*
 * Groups the four encryption modes (raw, PKCS#7, XML and SOAP) behind one object whose get-only
 * properties return the instances passed to its constructor.
 */
using System.Xml;
using System.Xml.Serialization;
using IxdeTro.Interface.Crypt.EncryptOperations;
using static IxdeTro.Model.Internal.EncryptSoapElements;
using static IxdeTro.Model.Internal.EncryptXmlElements;
using IxdeTro.Helper.StreamHelper;

namespace IxdeTro.CryptoProviders.CryptOperations
{
    internal class IxdeTroEncrypt : IIxdeTroEncrypt
    {
        #region Конструктор

        /// <summary>
        /// Each argument is stored unchanged without null checks, and the properties cannot be
        /// reassigned afterward.
        /// </summary>
        public IxdeTroEncrypt(IIxdeTroEncryptRaw encryptRaw, IIxdeTroEncryptPkcs7 encryptPkcs7,
            IIxdeTroEncryptXml encryptXml, IIxdeTroEncryptSoap encryptSoap)
        {
            Raw = encryptRaw;
            Pkcs7 = encryptPkcs7;
            Xml = encryptXml;
            Soap = encryptSoap;
        }

        #endregion

        #region Реализация IIxdeTroEncrypt

        /// <inheritdoc />
        public IIxdeTroEncryptRaw Raw { get; }

        /// <inheritdoc />
        public IIxdeTroEncryptPkcs7 Pkcs7 { get; }
        
        /// <inheritdoc />
        public IIxdeTroEncryptXml Xml { get; }

        /// <inheritdoc />
        public IIxdeTroEncryptSoap Soap { get; }

        #endregion
    }
}
