/*
 * Bundles four signing services, for raw data, PKCS#7, XML and SOAP messages, behind one object;
 * it holds no logic and only exposes each injected service through a read-only property.
 */
using IxdeTro.Interface;

namespace IxdeTro.CryptoProviders.SignOperations
{
    /// <summary>
    /// Класс по работе с подписями сообщений
    /// </summary>
    internal class IxdeTroSign : IIxdeTroSign
    {
        public IxdeTroSign(IIxdeTroSignRaw signRaw, IIxdeTroSignPkcs7 signPkcs7, IIxdeTroSignXml signXml, IIxdeTroSignSoap signSoap)
        {
            Raw = signRaw;
            Pkcs7 = signPkcs7;
            Xml = signXml;
            Soap = signSoap;
        }

        public IIxdeTroSignRaw Raw { get; }

        public IIxdeTroSignPkcs7 Pkcs7 { get; }

        public IIxdeTroSignXml Xml { get; }

        public IIxdeTroSignSoap Soap { get; }
    }
}
