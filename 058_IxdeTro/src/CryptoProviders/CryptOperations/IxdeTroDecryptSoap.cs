/*
 * Decrypts SOAP envelopes whose body holds an encrypted-data element with a base64 session key and
 * ciphertext. Each Decrypt overload checks the streams, reads the input through an XmlReader,
 * deserializes the whole Envelope with XmlSerializer and hands the session key and ciphertext to
 * the XML decryption helper. The first overload also decodes the certificate embedded under the
 * encrypted key, finds the store certificate with the same thumbprint and decrypts with it. The
 * second uses the certificates the caller supplies. Both attach a temp-file helper to the reader
 * when the input exceeds the configured in-memory size, plus a callback that checks the
 * cancellation token.
 */
using System;
using System.Collections.Generic;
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
using static IxdeTro.Model.Internal.EncryptSoapElements;
using IxdeTro.Extensions;
using IxdeTro.Helper.StreamHelper;
using IxdeTro.Interface.Data;
using IxdeTro.InternalInterfaces;

namespace IxdeTro.CryptoProviders.CryptOperations
{
    /// <summary>
    /// Holds only injected services; each call builds its own reader and serializer.
    /// </summary>
    internal class IxdeTroDecryptSoap : IIxdeTroDecryptSoap
    {
        #region тут сходится внутренняя логика модуля

        /// <summary>
        /// Used only by the first overload, to find the decrypting certificate by thumbprint.
        /// </summary>
        private readonly IStoreHelper _storeHelper;
        /// <summary>
        /// Performs the actual decryption from session key and ciphertext stream in both overloads.
        /// </summary>
        private readonly IDecryptXmlHelper _decryptXmlHelper;
        /// <summary>
        /// Turns the decoded embedded certificate bytes into a native certificate context handle.
        /// </summary>
        private readonly ICryptHelper _cryptHelper;
        /// <summary>
        /// Wraps that handle as a certificate object so its thumbprint can be read.
        /// </summary>
        private readonly IX509CertificateFactory _certFactory;
        private readonly ICryptoLoggerAdapter _logger;
        /// <summary>
        /// Supplies the size limit above which a temp-file helper is attached, and the folder that
        /// helper is given.
        /// </summary>
        private readonly ICrossCryptoSettings _crossCryptoSettings;

        #endregion

        #region Конструктор

        public IxdeTroDecryptSoap(IStoreHelper storeHelper, IDecryptXmlHelper decryptXmlHelper,
            ICryptHelper cryptHelper, IX509CertificateFactory certFactory,
            ICryptoLoggerAdapter logger, ICrossCryptoSettings crossCryptoSettings)
        {
            _storeHelper = storeHelper;
            _decryptXmlHelper = decryptXmlHelper;
            _cryptHelper = cryptHelper;
            _certFactory = certFactory;
            _logger = logger;
            _crossCryptoSettings = crossCryptoSettings;
        }

        #endregion

        #region Реализация IIxdeTroDecryptSoap

        /// <summary>
        /// Stream checks run outside the try, so their TxArgumentException is thrown without the
        /// TransformDecryptError wrapping applied to later failures.
        /// </summary>
        public void Decrypt(Stream encrData, Stream decrData, System.Threading.CancellationToken cancellationToken = default)
        {
            if (!encrData.CheckStreamForWorkWithLength())
                throw new TxArgumentException(nameof(encrData)).LogException(_logger);
            if (!decrData.CheckStreamForWork(true))
                throw new TxArgumentException(nameof(decrData)).LogException(_logger);

            try
            {
                // The true argument lets StreamReader detect the encoding from a byte order mark;
                // when the input is under the size limit the second using gets null, which C#
                // accepts and disposes nothing.
                using (XmlReader xrEncr = XmlReader.Create(new StreamReader(encrData, true)))
                using (encrData.IsHugeFile(_crossCryptoSettings.MaxFileSizeInMemory) ? new AttachedHelper<TempFileHelper>(xrEncr, new TempFileOwnerHelper(_crossCryptoSettings.TempFilePath)) : null)
                using (new AttachedHelper<Action>(xrEncr, () => cancellationToken.Check(_logger)))
                {
                    // The whole envelope is read into the model before any decryption starts.
                    var ser = new XmlSerializer(typeof(Envelope));
                    var body = (Envelope) ser.Deserialize(xrEncr);
                    // Null-conditional access turns any missing element into null, and
                    // Convert.FromBase64String then throws ArgumentNullException, which the
                    // general catch wraps as TransformDecryptError.
                    var sessionKey = Convert.FromBase64String(body?.Body?.EncryptedData?.KeyInfo?.EncryptedKey?.CipherData
                        ?.CipherValue);
                    // Null when Body, EncryptedData or CipherData is missing, since the chain
                    // stops before ToStream.
                    var encryptedData = body?.Body?.EncryptedData?.CipherData?.CipherValue.ToStream();
                    var x509Data = body?.Body?.EncryptedData?.KeyInfo?.EncryptedKey?.KeyInfo?.X509Data
                        ?.X509Certificate;
                    cancellationToken.Check(_logger);
                    // A missing X509Certificate element already fails in FromBase64String, so only
                    // badly formed certificate bytes reach the IsInvalid check.
                    var certContext = _cryptHelper.CreateCertFromByteArray(Convert.FromBase64String(x509Data));
                    if (certContext.IsInvalid)
                        throw new IxdeTroException(ErrorCodes.GetEmptyCertificateError,
                            "Не удалось создать сертификат из данных").LogException(_logger);
                    // Disposed once the store lookup and decryption finish; only its thumbprint is
                    // used.
                    using (var cert = _certFactory.Create(certContext))
                    {
                        // Matching by thumbprint means decryption uses the store's copy of the
                        // certificate, not the one parsed from the message.
                        var findParam = new CertFindParam(Interface.Enums.CertParams.FindByThumbprint,
                            cert.Thumbprint);
                        // Поиск сертификата в хранилище
                        using (var certDec = _storeHelper.GetX509Certificate2ByParam(findParam,
                                   new AdditionalCertParams(), null, default))
                        {
                            // A missing store certificate is reported as CertificateNotFound
                            // before any decryption is attempted.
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
                // Cancellation is rethrown as is rather than turned into a decryption error.
                throw;
            }
            catch (IxdeTroException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Wraps everything else, including XmlSerializer's InvalidOperationException on
                // bad XML and base64 format errors.
                throw new IxdeTroException(ex, ErrorCodes.TransformDecryptError,
                        $"Ошибка при расшифровке xml данных [{ex.Message}]")
                    .LogException(_logger);
            }
        }

        /// <summary>
        /// Same parsing as the first overload, but the certificate element in the message is not
        /// read; the caller's certificates go straight to the helper.
        /// </summary>
        public void Decrypt(Stream encrData, Stream decrData, IEnumerable<X509Certificate2Tx> certificatesToDecrypt, System.Threading.CancellationToken cancellationToken = default)
        {
            if (!encrData.CheckStreamForWorkWithLength())
                throw new TxArgumentException(nameof(encrData)).LogException(_logger);
            if (!decrData.CheckStreamForWork(true))
                throw new TxArgumentException(nameof(decrData)).LogException(_logger);
            
            try
            {
                using (XmlReader xrEncr = XmlReader.Create(new StreamReader(encrData, true)))
                using (encrData.IsHugeFile(_crossCryptoSettings.MaxFileSizeInMemory) ? new AttachedHelper<TempFileHelper>(xrEncr, new TempFileOwnerHelper(_crossCryptoSettings.TempFilePath)) : null)
                using (new AttachedHelper<Action>(xrEncr, () => cancellationToken.Check(_logger)))
                {
                    var ser = new XmlSerializer(typeof(Envelope));
                    var body = (Envelope) ser.Deserialize(xrEncr);
                    var sessionKey = Convert.FromBase64String(body?.Body?.EncryptedData?.KeyInfo?.EncryptedKey?.CipherData
                        ?.CipherValue);
                    var encryptedData = body?.Body?.EncryptedData?.CipherData?.CipherValue.ToStream();
                    // The helper chooses among certificatesToDecrypt; nothing here checks that the
                    // sequence holds any entries.
                    _decryptXmlHelper.DecryptXml(sessionKey, encryptedData, decrData,
                        certificatesToDecrypt, cancellationToken);
                }
            }
            catch (CancellationException)
            {
                throw;
            }
            catch (XmlDecryptException ex)
            {
                // The helper's XmlDecryptException is rewrapped as a new XmlDecryptException with
                // TransformDecryptError and the original as inner exception, so callers still
                // receive that type.
                throw new XmlDecryptException(ErrorCodes.TransformDecryptError,
                        $"Ошибка при расшифровке xml данных [{ex.Message}]", ex)
                    .LogException(_logger);
            }
            catch (IxdeTroException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new IxdeTroException(ex, ErrorCodes.TransformDecryptError,
                        $"Ошибка при расшифровке xml данных [{ex.Message}]")
                    .LogException(_logger);
            }
        }

        #endregion
    }
}
