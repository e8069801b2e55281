/*
 * Copies the key-exchange private key and its certificate from an existing key container into a
 * newly created one, so the same key exists under a second name. CreateContainerDublicate checks
 * the source name and derives a base name. It then calls CreateDublicate with names ending in 1,
 * 2, 3 and so on until one is free. CreateDublicate creates the new container, runs a key
 * agreement between ephemeral keys in both containers, and moves the private key across wrapped
 * under the agreed key. Every failure other than a name clash ends in a logged exception.
 */
using System;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.Enums;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Helper.ReenroleManager;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.ReenroleManager;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Interface.Enums;
using IxdeTro.InternalInterfaces;

namespace IxdeTro.CryptoProviders.ReenroleManager
{
    internal class ContainerDublicateCreator
    {
        private readonly IElraVo _cryptoNativeApi;
        private readonly IVellaTecTokenLogon _tokenLogon;
        private readonly ICryptHelper _cryptHelper;
        private readonly ICryptoLoggerAdapter _logger;

        public ContainerDublicateCreator(IElraVo cryptoNativeApi, IVellaTecTokenLogon tokenLogon, ICryptHelper cryptHelper, ICryptoLoggerAdapter logger)
        {
            _cryptoNativeApi = cryptoNativeApi;
            _tokenLogon = tokenLogon;
            _cryptHelper = cryptHelper;
            _logger = logger;
        }

        /// <summary>
        /// Returns only the short name of the new container, for example "abc1", not the full path
        /// that CreateDublicate builds from it. When the source name lacks REGISTRY, callers
        /// receive DublicateNotNeedException instead of a result.
        /// </summary>
        public string CreateContainerDublicate(CreateContainerDublicateParams createDublParams)
        {
            if (String.IsNullOrEmpty(createDublParams.ContainerName))
                throw new TxArgumentException("ContainerName").LogException(_logger);

            string containerName = createDublParams.ContainerName;
            // Only the text before the first "||" is examined. For "\\.\REGISTRY\abc||1234" the
            // checks below see "\\.\REGISTRY\abc".
            int indexOfPinCode = containerName.IndexOf("||", StringComparison.Ordinal);
            if (indexOfPinCode != -1)
                containerName = containerName.Substring(0, indexOfPinCode);

            // The check is ordinal and case-sensitive, so a name containing only lower-case
            // "registry" leads to DublicateNotNeedException.
            if (!containerName.Contains(@"REGISTRY"))
                throw new DublicateNotNeedException();

            string shortName = containerName;
            // Keeps the text after the last backslash, so "\\.\REGISTRY\abc" gives shortName
            // "abc". A name with no backslash, or with one only at position 0, is kept whole.
            int i = shortName.LastIndexOf('\\');
            if (i > 0)
                shortName = shortName.Substring(i + 1);

            // ContainerName is built from the full original string, including any "||" part,
            // passed through ParseContainerName. The stripped copy above serves only the REGISTRY
            // check and the short name. ResponderPassword reuses Password, so the duplicate gets
            // the same PIN as the source. CrossRegDubl makes CreateDublicate place the copy in the
            // key set opposite to StoreLocation.
            var extParams = new CreateContainerDublicateExtParams(createDublParams.LocalProvider)
            {
                StoreLocation = createDublParams.StoreLocation,
                ContainerName = ReenrollManagerHelper.ParseContainerName(createDublParams.ContainerName),
                Password = createDublParams.Password,
                StorageName = "REGISTRY",
                ResponderPassword = createDublParams.Password,
                CrossRegDubl = true
            };

            // Counting starts at 1, so the first candidate is "abc1". CreateDublicate returns
            // false only when the name already exists, and every other failure throws out of this
            // loop. When the loop ends, NewName holds the name that was actually created.
            int index = 1;
            while (true)
            {
                string newName = shortName + index;
                extParams.NewName = newName;
                var isCreated = CreateDublicate(extParams);
                if (isCreated)
                    break;
                index++;
            }

            return extParams.NewName;
        }

        /// <summary>
        /// Returns false without creating anything when a container named NewName already exists,
        /// and true once the key and certificate are copied. The steps run in a fixed order: create
        /// the new container, open the source, copy the provider OIDs, and run the ephemeral key
        /// agreement in both directions. Then the private key is exported wrapped under the
        /// source-side agreement key and imported with the duplicate-side one. Nested using blocks
        /// dispose every handle in reverse order of acquisition.
        /// </summary>
        public bool CreateDublicate(CreateContainerDublicateExtParams createDublParams)
        {
            // With CrossRegDubl, the new container goes to the key set opposite to StoreLocation.
            // CurrentUser gives CRYPT_NEWKEYSET | CRYPT_MACHINE_KEYSET, while LocalMachine gives
            // CRYPT_NEWKEYSET alone. CRYPT_NEWKEYSET alone is also the result whenever
            // CrossRegDubl is false.
            var flags = createDublParams.CrossRegDubl && createDublParams.StoreLocation != System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine
                ? CryptAcquireContextFlags.CRYPT_NEWKEYSET | CryptAcquireContextFlags.CRYPT_MACHINE_KEYSET
                : CryptAcquireContextFlags.CRYPT_NEWKEYSET;

            string containerName = createDublParams.NewName;
            // With StorageName "REGISTRY" and NewName "abc1" the path becomes \\.\REGISTRY\abc1.
            // An empty StorageName leaves the bare NewName.
            if (!string.IsNullOrEmpty(createDublParams.StorageName))
                containerName = String.Concat(@"\\.\", createDublParams.StorageName, @"\", createDublParams.NewName);

            var dublicate = new SafeCryptProvHandle();
            if (!_cryptoNativeApi.CryptAcquireContext(ref dublicate, containerName,
                createDublParams.ProviderName, createDublParams.ProviderType, flags, _tokenLogon))
            {
                // NTE_EXISTS means the name is taken. Returning false lets
                // CreateContainerDublicate try the next number instead of failing.
                if (_cryptoNativeApi.GetLastError == (int)TokenErrorCodes.NTE_EXISTS)
                    return false;

                throw new IxdeTroException(ErrorCodes.ReenroleCryptoContainerAcquireErr,
                    $"Не удалось создать контейнер {containerName}",
                    _cryptoNativeApi.GetLastError).LogException(_logger);
            }
            using (dublicate)
            {
                var original = new SafeCryptProvHandle();
                // The source is first opened with no flags, and a second attempt is made only if
                // that fails. The retry adds CRYPT_MACHINE_KEYSET when CrossRegDubl is set and
                // StoreLocation is LocalMachine, which is the case where the duplicate was created
                // in the user key set.
                if (!_cryptoNativeApi.CryptAcquireContext(ref original, createDublParams.ContainerName,
                    createDublParams.ProviderName, createDublParams.ProviderType, CryptAcquireContextFlags.CRYPT_NONE, _tokenLogon))
                {
                    var flagsOriginal = createDublParams.CrossRegDubl && createDublParams.StoreLocation == System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine
                        ? CryptAcquireContextFlags.CRYPT_MACHINE_KEYSET
                        : CryptAcquireContextFlags.CRYPT_NONE;
                    if (!_cryptoNativeApi.CryptAcquireContext(ref original, createDublParams.ContainerName,
                        createDublParams.ProviderName, createDublParams.ProviderType, flagsOriginal, _tokenLogon))
                        throw new IxdeTroException(ErrorCodes.ReenroleCryptoContainerAcquireErr,
                            $"Не удалось открыть контейнер {createDublParams.ContainerName}",
                            _cryptoNativeApi.GetLastError).LogException(_logger);
                }
                using (original)
                {
                    // The signature and DH parameter OIDs are copied onto the new container before
                    // any key is generated in it.
                    ReenrollManagerHelper.CopyProvParam(_cryptoNativeApi, original, dublicate, CryptProvParam.PP_SIGNATUREOID, _logger);
                    ReenrollManagerHelper.CopyProvParam(_cryptoNativeApi, original, dublicate, CryptProvParam.PP_DHOID, _logger);

                    // The source's AT_KEYEXCHANGE key is the key being copied. A source container
                    // without one stops here with an exception, after the new container has
                    // already been created.
                    if (!_cryptoNativeApi.CryptGetUserKey(original, CryptKeySpec.AT_KEYEXCHANGE, out var exchangeKey))
                        throw new IxdeTroException(ErrorCodes.ReenroleCryptoAcquireUserKeyErr,
                            "Ошибка при получении дескриптора закрытого ключа",
                            _cryptoNativeApi.GetLastError).LogException(_logger);

                    using (exchangeKey)
                    {
                        // A single algId from the provider category is used for both ephemeral
                        // keys, so the two sides of the agreement use the same algorithm.
                        int algId = ReenrollManagerHelper.KeyAlgorithmByCryptoProviderCategory(createDublParams.LocalProvider, _logger);
                        if (!_cryptoNativeApi.CryptGenKey(original, algId,
                            CryptGenKeyTypes.CRYPT_EXPORTABLE, out var ephemeralKey))
                            throw new IxdeTroException(ErrorCodes.ReenroleCryptoCreateEphemeralKeyErr,
                                "Ошибка при генерации эфемерного ключа",
                                _cryptoNativeApi.GetLastError).LogException(_logger);

                        using (ephemeralKey)
                        {
                            // The duplicate's ephemeral key is created with CRYPT_PREGEN, and its
                            // parameters are filled in afterwards from the source's ephemeral key.
                            if (!_cryptoNativeApi.CryptGenKey(dublicate, algId,
                                CryptGenKeyTypes.CRYPT_EXPORTABLE | CryptGenKeyTypes.CRYPT_PREGEN, out var dublickateEphemerealKey))
                                throw new IxdeTroException(ErrorCodes.ReenroleCryptoCreateEphemeralKeyErr,
                                    "Ошибка при генерации эфемерного ключа",
                                    _cryptoNativeApi.GetLastError).LogException(_logger);

                            using (dublickateEphemerealKey)
                            {
                                // KP_DHOID is copied first and KP_X is set with no data only
                                // afterwards, which keeps the pre-generated key on the same
                                // parameter set as the source's ephemeral key. Both agreement keys
                                // imported below rest on this pair of ephemeral keys.
                                var buffer = _cryptHelper.CryptGetKeyParamSupport(ephemeralKey,
                                    CryptGetKeyParamFlags.KP_DHOID, 0, "параметры алгоритма эфемерного ключа");

                                _cryptHelper.CryptSetKeyParamSupport(dublickateEphemerealKey,
                                    CryptGetKeyParamFlags.KP_DHOID, buffer, 0, "параметры алгоритма эфемерного ключа");

                                _cryptHelper.CryptSetKeyParamSupport(dublickateEphemerealKey,
                                    CryptGetKeyParamFlags.KP_X, null, 0, "параметры эфемерного ключа");

                                // Importing the source's ephemeral public key into the duplicate
                                // with the duplicate's ephemeral key yields pPublicKey, the
                                // duplicate-side agreement key.
                                buffer = _cryptHelper.CryptExportKeySupport(ephemeralKey, SafeKeyHandle.InvalidHandle,
                                    CryptExportKeyBlobType.PUBLICKEYBLOB, CryptExportKeyTypes.None, "ключ согласования");

                                if (!_cryptoNativeApi.CryptImportKey(dublicate, buffer, buffer.Length,
                                    dublickateEphemerealKey, 1, out var pPublicKey))
                                    throw new IxdeTroException(ErrorCodes.ReenroleCryptoCreateEphemeralKeyErr,
                                        "Не удалось получить ключ согласования",
                                        _cryptoNativeApi.GetLastError).LogException(_logger);

                                using (pPublicKey)
                                {
                                    // The reverse import, into the source with the source's
                                    // ephemeral key, yields pNewPublicKey, the source-side
                                    // agreement key.
                                    buffer = _cryptHelper.CryptExportKeySupport(dublickateEphemerealKey, SafeKeyHandle.InvalidHandle,
                                        CryptExportKeyBlobType.PUBLICKEYBLOB, CryptExportKeyTypes.None, "ключ согласования");

                                    if (!_cryptoNativeApi.CryptImportKey(original, buffer, buffer.Length,
                                        ephemeralKey, 1, out var pNewPublicKey))
                                        throw new IxdeTroException(ErrorCodes.ReenroleCryptoCreateEphemeralKeyErr,
                                            "Не удалось получить ключ согласования",
                                            _cryptoNativeApi.GetLastError).LogException(_logger);

                                    using (pNewPublicKey)
                                    {
                                        // Both agreement keys get the same KP_ALGID value. The
                                        // export below wraps with one key and the import unwraps
                                        // with the other, so the two must carry the same algorithm
                                        // setting.
                                        int dwMode = ReenrollManagerHelper.ExchangeKeyAlgorithmByCryptoProviderCategory(createDublParams.LocalProvider, _logger);

                                        _cryptHelper.CryptSetKeyParamSupport(pNewPublicKey,
                                            CryptGetKeyParamFlags.KP_ALGID, BitConverter.GetBytes(dwMode), 0U, "параметры ключа согласования");

                                        _cryptHelper.CryptSetKeyParamSupport(pPublicKey, 
                                            CryptGetKeyParamFlags.KP_ALGID, BitConverter.GetBytes(dwMode), 0U, "параметры ключа согласования");

                                        // The source PIN is set before the private key is
                                        // exported, and the duplicate PIN (ResponderPassword)
                                        // before the import.
                                        _cryptoNativeApi.CryptSetProvParam(original, CryptProvParam.PP_SIGNATURE_PIN,
                                            createDublParams.Password.EncodeToNativeAscii(), 0);

                                        // The private key leaves the source only as a
                                        // PRIVATEKEYBLOB wrapped under pNewPublicKey. It is
                                        // unwrapped in the duplicate with pPublicKey.
                                        buffer = _cryptHelper.CryptExportKeySupport(exchangeKey, pNewPublicKey,
                                            CryptExportKeyBlobType.PRIVATEKEYBLOB, CryptExportKeyTypes.None, "пользовательский ключ");
                                        
                                        _cryptoNativeApi.CryptSetProvParam(dublicate, CryptProvParam.PP_SIGNATURE_PIN,
                                            createDublParams.ResponderPassword.EncodeToNativeAscii(), 0);

                                        if (!_cryptoNativeApi.CryptImportKey(dublicate, buffer, buffer.Length, 
                                            pPublicKey, 1, out var dublicateExchangeKey))
                                            throw new IxdeTroException(ErrorCodes.ReenroleCryptoCopyKeyErr,
                                                "Не удалось получить копируемый ключ",
                                                _cryptoNativeApi.GetLastError).LogException(_logger);
                                        
                                        using (dublicateExchangeKey)
                                        {
                                            // The certificate stored on the source key is read and
                                            // written onto the copied key, so the duplicate
                                            // carries the same KP_CERTIFICATE data.
                                            buffer = _cryptHelper.CryptGetKeyParamSupport(exchangeKey,
                                                CryptGetKeyParamFlags.KP_CERTIFICATE, 0, "параметры ключа");

                                            _cryptHelper.CryptSetKeyParamSupport(dublicateExchangeKey,
                                                CryptGetKeyParamFlags.KP_CERTIFICATE, buffer, 0U, "параметры ключа");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached only after every step above succeeds, because any earlier failure has
            // thrown.
            return true;
        }

        #region Internal classes
        /// <summary>
        /// Extends the caller's parameters with the provider, naming and PIN data that
        /// CreateDublicate needs. The constructor fixes ProviderType and ProviderName from the
        /// provider category, while NewName is set again for each attempt.
        /// </summary>
        public class CreateContainerDublicateExtParams : CreateContainerDublicateParams
        {
            public int ProviderType;
            public string ProviderName;
            public string NewName;
            public string StorageName;
            public string ResponderPassword;
            public bool CrossRegDubl;

            public CreateContainerDublicateExtParams(CspType localProvider)
            {
                LocalProvider = localProvider;
                var tuple = ReenrollManagerHelper.TranslateCryptoProviderCategory(localProvider);
                ProviderType = tuple.Item1;
                ProviderName = tuple.Item2;
            }
        }

        #endregion
    }
}
