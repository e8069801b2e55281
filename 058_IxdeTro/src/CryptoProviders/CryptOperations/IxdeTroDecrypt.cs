/*
 * Groups four decryption variants (raw, PKCS#7, XML and SOAP) behind one object. Each injected
 * implementation is exposed unchanged as a read-only property that is set once in the constructor.
 */
using IxdeTro.Interface.Crypt.DecryptOperations;

namespace IxdeTro.CryptoProviders.CryptOperations;

internal class IxdeTroDecrypt : IIxdeTroDecrypt
{
    public IxdeTroDecrypt(
        IIxdeTroDecryptRaw decryptRaw,
        IIxdeTroDecryptPkcs7 decryptPkcs7,
        IIxdeTroDecryptXml decryptXml,
        IIxdeTroDecryptSoap decryptSoap)
    {
        Raw = decryptRaw;
        Pkcs7 = decryptPkcs7;
        Xml = decryptXml;
        Soap = decryptSoap;
    }

    public IIxdeTroDecryptRaw Raw { get; }
    public IIxdeTroDecryptPkcs7 Pkcs7 { get; }
    public IIxdeTroDecryptXml Xml { get; }
    public IIxdeTroDecryptSoap Soap { get; }
}
