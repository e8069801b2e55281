/*
 * Implements PKCS#7 decryption by passing every argument straight to the injected helper. The
 * helper reads encrData, writes decrData and reports the recipient certificate it used through the
 * out parameter.
 */
using System.IO;
using System.Threading;
using IxdeTro.Interface.Crypt.DecryptOperations;
using IxdeTro.Interface.Data;
using IxdeTro.InternalInterfaces;

namespace IxdeTro.CryptoProviders.CryptOperations;

internal class IxdeTroDecryptPkcs7 : IIxdeTroDecryptPkcs7
{
    private readonly IDecryptPkcsHelper _decryptPkcsHelper;

    public IxdeTroDecryptPkcs7(IDecryptPkcsHelper decryptPkcsHelper)
    {
        _decryptPkcsHelper = decryptPkcsHelper;
    }

    public void Decrypt(Stream encrData, Stream decrData,
        out IRecipientInfo? decryptCertificateInfo, CancellationToken cancellationToken = default,
        ICertFindParam? useCertificateParams = null)
    {
        // There is no validation or exception handling at this level, so failures surface exactly
        // as the helper raises them.
        _decryptPkcsHelper.Decrypt(encrData, decrData, out decryptCertificateInfo, cancellationToken, useCertificateParams);
    }
}
