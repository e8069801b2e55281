using IxdeTro.Interface;

namespace IxdeTro.CryptoProviders.SignOperations
{
    /// <summary>Groups the verification services so they can be injected as one object.</summary>
    internal class IxdeTroVerifySign : IIxdeTroVerifySign
    {
        public IxdeTroVerifySign(IIxdeTroVerifySignPkcs7 pkcs7, IIxdeTroVerifySignXml xml, IIxdeTroVerifySignSoap soap)
        {
            Pkcs7 = pkcs7;
            Xml = xml;
            Soap = soap;
        }

        public IIxdeTroVerifySignPkcs7 Pkcs7 { get; }

        public IIxdeTroVerifySignXml Xml { get; }

        public IIxdeTroVerifySignSoap Soap { get; }
    }
}
