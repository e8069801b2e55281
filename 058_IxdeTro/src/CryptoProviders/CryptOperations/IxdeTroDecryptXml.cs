/*
 * Decrypts a standalone XML encrypted-data document whose root is EncryptedData itself rather than
 * an element inside an Envelope body. Decrypt checks the streams, deserializes the root, and
 * decodes the session key and the certificate embedded under the encrypted key. It then finds the
 * store certificate with that thumbprint and passes the session key, the ciphertext stream and
 * that certificate to the XML decryption helper. Large inputs get a temp-file helper attached to
 * the reader, and a cancellation callback is attached in every case.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using IxdeTro.Helper;
using IxdeTro.Helper.Static;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Crypt.DecryptOperations;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Model;
using static IxdeTro.Model.Internal.EncryptXmlElements;
using IxdeTro.Extensions;
using IxdeTro.Helper.StreamHelper;
using IxdeTro.Interface.Data;
using IxdeTro.InternalInterfaces;

namespace IxdeTro.CryptoProviders.CryptOperations
{
    /// <summary>
    /// Keeps no per-call state; everything parsed lives in locals of Decrypt.
    /// </summary>
    internal class IxdeTroDecryptXml : IIxdeTroDecryptXml
    {
        #region тут сходится внутренняя логика модуля

        private readonly IStoreHelper _storeHelper;
        private readonly IDecryptXmlHelper _decryptXmlHelper;
        private readonly ICryptHelper _cryptHelper;
        private readonly IX509CertificateFactory _certFactory;
        private readonly ICryptoLoggerAdapter _logger;
        private readonly ICrossCryptoSettings _crossCryptoSettings;

        #endregion

        #region Конструктор

        public IxdeTroDecryptXml(IStoreHelper storeHelper, IDecryptXmlHelper decryptXmlHelper,
            ICryptHelper cryptHelper, IX509CertificateFactory certFactory, ICryptoLoggerAdapter logger, ICrossCryptoSettings crossCryptoSettings)
        {
            _storeHelper = storeHelper;
            _decryptXmlHelper = decryptXmlHelper;
            _cryptHelper = cryptHelper;
            _certFactory = certFactory;
            _logger = logger;
            _crossCryptoSettings = crossCryptoSettings;
        }

        #endregion

        #region Реализация IIxdeTroDecryptXml

        /// <summary>
        /// A failed stream check throws TxArgumentException before the try, without the
        /// TransformDecryptError wrapping used for later failures.
        /// </summary>
        public void Decrypt(Stream encrData, Stream decrData, System.Threading.CancellationToken cancellationToken = default)
        {
            if (!encrData.CheckStreamForWorkWithLength())
                throw new TxArgumentException(nameof(encrData)).LogException(_logger);
            if (!decrData.CheckStreamForWork(true))
                throw new TxArgumentException(nameof(decrData)).LogException(_logger);

            try
            {
                // Disposal runs in reverse: the cancellation callback helper first, then the
                // temp-file helper if one was made, then the reader.
                using (XmlReader xrEncr = XmlReader.Create(new StreamReader(encrData, true)))
                using (encrData.IsHugeFile(_crossCryptoSettings.MaxFileSizeInMemory) ? new AttachedHelper<TempFileHelper>(xrEncr, new TempFileOwnerHelper(_crossCryptoSettings.TempFilePath)) : null)
                using (new AttachedHelper<Action>(xrEncr, () => cancellationToken.Check(_logger)))
                {
                    // The root must match the EncryptedData model; any other root makes
                    // Deserialize throw InvalidOperationException, which is wrapped below.
                    var ser = new XmlSerializer(typeof(EncryptedData));
                    var body = (EncryptedData) ser.Deserialize(xrEncr);
                    // A missing element along the chain gives null, and FromBase64String then
                    // throws ArgumentNullException.
                    var sessionKey = Convert.FromBase64String(body?.KeyInfo?.EncryptedKey?.CipherData?.CipherValue);
                    var encryptedData = body?.CipherData?.CipherValue.ToStream();
                    var x509Data = body?.KeyInfo?.EncryptedKey?.KeyInfo?.X509Data?.X509Certificate;
                    cancellationToken.Check(_logger);
                    // An invalid handle from badly formed certificate bytes is reported as
                    // GetEmptyCertificateError.
                    var certContext = _cryptHelper.CreateCertFromByteArray(Convert.FromBase64String(x509Data));
                    if (certContext.IsInvalid)
                        throw new IxdeTroException(ErrorCodes.GetEmptyCertificateError,
                            "Не удалось создать сертификат из данных").LogException(_logger);
                    using (var cert = _certFactory.Create(certContext))
                    {
                        // Only the thumbprint carries over from the embedded certificate to the
                        // store lookup.
                        var findParam = new CertFindParam(Interface.Enums.CertParams.FindByThumbprint,
                            cert.Thumbprint);
                        // Поиск сертификата в хранилище
                        using (var certDec = _storeHelper.GetX509Certificate2ByParam(findParam,
                                   new AdditionalCertParams(), null, default))
                        {
                            // With no matching store certificate the call ends with
                            // CertificateNotFound.
                            if (certDec == null)
                                throw new IxdeTroException(ErrorCodes.CertificateNotFound,
                                        "Не найден в хранилище сертификат для расшифровки")
                                    .LogException(_logger);
                            _decryptXmlHelper.DecryptXml(sessionKey, encryptedData, decrData,
                                certDec, cancellationToken);
                        }
                    }
                }
            }
            catch (CancellationException)
            {
                throw;
            }
            catch (IxdeTroException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Other failures get TransformDecryptError, with the original message in brackets.
                throw new IxdeTroException(ex, ErrorCodes.TransformDecryptError,
                        $"Ошибка при расшифровке xml данных [{ex.Message}]")
                    .LogException(_logger);
            }
        }

        #endregion
    }
}
