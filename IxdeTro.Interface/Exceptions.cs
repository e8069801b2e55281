using System;
using System.Collections.Generic;
using IxdeTro.Interface.Data;

namespace IxdeTro.Interface.Exceptions
{
    /// <summary>Error kinds of the library.</summary>
    public enum ErrorCodes
    {
        CAPI_AccessDenied = 1,
        CAPI_CertNotFound = 2,
        CMSG_LengthError = 3,
        CRYPTOPRO_ERROR_CERT_EXPIRED = 4,
        CRYPTOPRO_ERROR_CERT_NOT_FOUND = 5,
        CRYPTOPRO_ERROR_CERT_SIGNATURE_FAIL = 6,
        CRYPTOPRO_ERROR_CONTAINERS_DAMAGED = 7,
        CRYPTOPRO_ERROR_PIN_INCORRECT = 8,
        CRYPT_BadData = 9,
        CanNotGetKeyParameter = 10,
        CanNotGetMessageParameter = 11,
        CanNotGetUsingAlgorith = 12,
        CanNotSetParameter = 13,
        CantAddCertToStore = 14,
        CantEncryptDataBadEncodingData = 15,
        CantFindPrivateKeyOrInitProvider = 16,
        CantGetCert = 17,
        CantGetContextProperty = 18,
        CantGetKeyExchangeKey = 19,
        CantGetSessionKey = 20,
        CantImportPublicRecipientKey = 21,
        CertChainInvalid = 22,
        CertExpired = 23,
        CertNoPrivateKey = 24,
        CertRequestCreatorError = 25,
        CertRevoked = 26,
        CertificateNotFound = 27,
        CertificatePrivateKeyExpired = 28,
        ChipperAlgorithmNotSupportedExceprion = 29,
        ConvertPublicKeyError = 30,
        CopyCspObjectError = 31,
        CreateCertificateContextFailed = 32,
        CreateHashFailed = 33,
        CrlSource = 34,
        CryptCreateHashError = 35,
        CryptCsiCryptEncodeObjectFail = 36,
        CryptCsiGetProvParamFail = 37,
        CryptCsiGetPublicKeyFail = 38,
        CryptCsiInvalidCertificateSign = 39,
        CryptCsiSetProvParamFail = 40,
        CryptCsiThumbprintFormatError = 41,
        CryptHashDataError = 42,
        CryptImportPublicKeyInfoError = 43,
        CryptoGenKeys = 44,
        CryptoSdkCannotEncode = 45,
        CryptokeyExist = 46,
        CryptosetKeyparamError = 47,
        CspException = 48,
        DataCryptographicError = 49,
        DataDecodingError = 50,
        DataEncodingError = 51,
        DecryptCantGetEncryptionAlgorithm = 52,
        DecryptError = 53,
        DefaultDecryptError = 54,
        DeleteCspObjectError = 55,
        ERROR_CHECK_CRL = 56,
        ERROR_HASH = 57,
        ERROR_INIT_HASH = 58,
        ERROR_PROCESS_SIGN = 59,
        ERROR_WORK_WITH_DATA = 60,
        EncryptStreamSizeNotSameToReadData = 61,
        Error = 62,
        ExportKeyError = 63,
        General = 64,
        GetEmptyCertificateError = 65,
        GetRecipientCertError = 66,
        GetRecipientError = 67,
        GostR3412XNotSupported = 68,
        HashCalculatingError = 69,
        HashObjectCannotBeRetrieved = 70,
        HashObjectCreationError = 71,
        InstallCertAddToStoreErr = 72,
        InstallCertKeyPropertyErr = 73,
        InstallTokenDeleteExceptForErr = 74,
        InvalidArgument = 75,
        InvalidRecipientsCountParamSize = 76,
        InvalidXmlDocument = 77,
        LogListBuilder = 78,
        MssKeyNotFindCryptprov = 79,
        NoCanDecryptData = 80,
        NoTspServerAddress = 81,
        NotSupportMethod = 82,
        NowNeedImplement = 83,
        ObsoleteCryptoProVersion = 84,
        PKCS_BadCheck = 85,
        PRIVATE_KEY_NOT_FOUNT = 86,
        RecipientCertKeyPublicError = 87,
        ReenroleCryptoAcquireUserKeyErr = 88,
        ReenroleCryptoContainerAcquireErr = 89,
        ReenroleCryptoCopyKeyErr = 90,
        ReenroleCryptoCreateEphemeralKeyErr = 91,
        SCErrorCryptHashData = 92,
        SErrorCreateCryptObject = 93,
        SErrorCryptSetHashParam = 94,
        SNoPrivateKeyFoundForSigning = 95,
        SenderCertKeyExchangeError = 96,
        SenderSessionKeyError = 97,
        SetCryptParamError = 98,
        SignVerificationError = 99,
        StorageDllError = 100,
        TX_E_FAILED_CHECK_SIGN = 101,
        TX_E_GET_INFO_ABOUT_SIGNED_FILE = 102,
        TimeoutRA = 103,
        TransformDecryptError = 104,
        TspCreateTimeStampInvalidResponse = 105,
        Unknow = 106,
        UserCanceledWorkException = 107,
        UserCancelledOperation = 108,
        Xml = 109,
        XmlReadError = 110,
        XmlSignError = 111,
        XmlVerificationError = 112
    }

    /// <summary>
    /// Error of a crypto operation: its kind, and the provider's own error code when a native call
    /// failed (0 otherwise).
    /// </summary>
    public class IxdeTroException : Exception
    {
        public IxdeTroException(ErrorCodes errorCode) : this(errorCode, errorCode.ToString(), 0) { }
        public IxdeTroException(ErrorCodes errorCode, int cryptoErrorCode) : this(errorCode, $"{errorCode} (0x{cryptoErrorCode:X})", cryptoErrorCode) { }
        public IxdeTroException(ErrorCodes errorCode, string message) : this(errorCode, message, 0) { }
        public IxdeTroException(ErrorCodes errorCode, string message, int cryptoErrorCode) : base(message)
        {
            ErrorCode = errorCode;
            CryptoErrorCode = cryptoErrorCode;
        }
        public IxdeTroException(ErrorCodes errorCode, string message, Exception innerException) : base(message, innerException)
        {
            ErrorCode = errorCode;
        }
        public IxdeTroException(Exception innerException, ErrorCodes errorCode) : this(innerException, errorCode, innerException?.Message, 0) { }
        public IxdeTroException(Exception innerException, ErrorCodes errorCode, string message) : this(innerException, errorCode, message, 0) { }
        public IxdeTroException(Exception innerException, ErrorCodes errorCode, string message, int cryptoErrorCode) : base(message, innerException)
        {
            ErrorCode = errorCode;
            CryptoErrorCode = cryptoErrorCode;
        }

        public ErrorCodes ErrorCode { get; }
        public int CryptoErrorCode { get; }
    }

    /// <summary>A wrong argument of a library call.</summary>
    public class TxArgumentException : IxdeTroException
    {
        public TxArgumentException(string message) : base(ErrorCodes.InvalidArgument, message) { }
    }

    /// <summary>The operation was cancelled by its caller.</summary>
    public class CancellationException : IxdeTroException
    {
        public CancellationException() : base(ErrorCodes.UserCancelledOperation, "Операция отменена") { }
    }

    public class CryptoProviderNotFoundException : IxdeTroException
    {
        public CryptoProviderNotFoundException(int cryptoErrorCode) : base(ErrorCodes.CspException, "Не удалось получить контекст криптопровайдера", cryptoErrorCode) { }
    }

    public class PrivateKeyNotFoundException : IxdeTroException
    {
        public PrivateKeyNotFoundException(int cryptoErrorCode) : base(ErrorCodes.PRIVATE_KEY_NOT_FOUNT, "Закрытый ключ не найден", cryptoErrorCode) { }
    }

    /// <summary>No private key of the message's recipients is here; Recipients names them.</summary>
    public class PrivateKeysNotFoundException : IxdeTroException
    {
        public PrivateKeysNotFoundException(int cryptoErrorCode, IEnumerable<IRecipientInfo> recipients)
            : this(cryptoErrorCode, recipients, "Не найден закрытый ключ ни одного получателя сообщения") { }
        protected PrivateKeysNotFoundException(int cryptoErrorCode, IEnumerable<IRecipientInfo> recipients, string message)
            : base(ErrorCodes.PRIVATE_KEY_NOT_FOUNT, message, cryptoErrorCode)
        {
            Recipients = recipients;
        }

        public IEnumerable<IRecipientInfo> Recipients { get; }
    }

    public class CertsNotFoundException : PrivateKeysNotFoundException
    {
        public CertsNotFoundException(int cryptoErrorCode, IEnumerable<IRecipientInfo> recipients)
            : base(cryptoErrorCode, recipients, "Сертификаты получателей сообщения не найдены") { }
    }

    public class MessageDoesntContainsCertException : PrivateKeysNotFoundException
    {
        public MessageDoesntContainsCertException(int cryptoErrorCode, IEnumerable<IRecipientInfo> recipients)
            : base(cryptoErrorCode, recipients, "Сообщение зашифровано не на указанный сертификат") { }
    }

    public class OpenMessageException : IxdeTroException
    {
        public enum Direction { Open, Coding, Decoding, ForEncrypt, Decrypting, Decrypt }

        public OpenMessageException(Direction direction, int cryptoErrorCode)
            : base(ErrorCodes.CspException, $"Не удалось открыть криптосообщение ({direction})", cryptoErrorCode)
        {
            MessageDirection = direction;
        }

        public Direction MessageDirection { get; }
    }

    public class OpenCertStoreException : IxdeTroException
    {
        public OpenCertStoreException(int cryptoErrorCode) : base(ErrorCodes.CAPI_AccessDenied, "Не удалось открыть хранилище сертификатов", cryptoErrorCode) { }
    }

    public class HandleInvalidException : IxdeTroException
    {
        public HandleInvalidException(string objectName) : base(ErrorCodes.InvalidArgument, $"Недействительный дескриптор {objectName}") { }
    }

    public class RevocationCheckException : IxdeTroException
    {
        public RevocationCheckException(string message) : base(ErrorCodes.ERROR_CHECK_CRL, message) { }
    }

    public class TspAccessException : IxdeTroException
    {
        public TspAccessException(Exception innerException, string message) : base(innerException, ErrorCodes.TspCreateTimeStampInvalidResponse, message) { }
    }

    public class KeyNotSupportedAlghorithmException : IxdeTroException
    {
        public KeyNotSupportedAlghorithmException(int cryptoErrorCode, IRecipientInfo recipient)
            : base(ErrorCodes.GostR3412XNotSupported, $"Ключ получателя {recipient?.SerialNumber} не поддерживает алгоритм шифрования", cryptoErrorCode)
        {
            Recipient = recipient;
        }

        public IRecipientInfo Recipient { get; }
    }

    public class InvalidMessageTypeException : IxdeTroException
    {
        public InvalidMessageTypeException(int cryptoErrorCode) : base(ErrorCodes.CMSG_LengthError, "Неверный тип криптосообщения", cryptoErrorCode) { }
    }

    public class ObsoleteCryptoVersionException : IxdeTroException
    {
        public ObsoleteCryptoVersionException(object algorithm) : base(ErrorCodes.ObsoleteCryptoProVersion, $"Версия криптопровайдера не поддерживает алгоритм {algorithm}") { }
    }

    public class DublicateNotNeedException : IxdeTroException
    {
        public DublicateNotNeedException() : base(ErrorCodes.CopyCspObjectError, "Копия контейнера не нужна") { }
    }

    public class XmlDecryptException : IxdeTroException
    {
        public XmlDecryptException(ErrorCodes errorCode, string message, Exception innerException) : base(errorCode, message, innerException) { }
        public XmlDecryptException(ErrorCodes errorCode, string message, int cryptoErrorCode) : base(errorCode, message, cryptoErrorCode) { }
    }

    /// <summary>Decryption failed for the recipient found, with the message's algorithm.</summary>
    public class DecryptException : IxdeTroException
    {
        public DecryptException(Exception innerException, IRecipientInfo recipient, Enums.CryptAlgorithm algorithm)
            : base(innerException, ErrorCodes.DecryptError, $"Ошибка расшифрования ({algorithm}): {innerException?.Message}")
        {
            Recipient = recipient;
            CryptAlgorithm = algorithm;
        }

        public IRecipientInfo Recipient { get; }

        public Enums.CryptAlgorithm CryptAlgorithm { get; }
    }
}
