namespace Processor.Interfaces.DTO.Const;

/// <summary>
/// Wire names of the request methods (the request's MethodName; matched ignoring case).
/// </summary>
public static class MethodNames
{
    public const string AddCertToStore = "AddCertToStore";
    public const string BackupKey = "BackupKey";
    public const string CheckDoclinerService = "CheckDoclinerService";
    public const string CheckSignature = "CheckSignature";
    public const string ClientSidePinInputSupport = "ClientSidePinInputSupport";
    public const string CreateCertificateRequest = "CreateCertificateRequest";
    public const string DecryptData = "DecryptData";
    public const string DecryptData2 = "DecryptData2";
    public const string DecryptSoap = "DecryptSoap";
    public const string DecryptSoapMy = "DecryptSoapMy";
    public const string DeleteContainerFromCsp = "DeleteContainerFromCsp";
    public const string EncryptData = "EncryptData";
    public const string EncryptData2 = "EncryptData2";
    public const string EncryptSoap = "EncryptSoap";
    public const string EncryptXml = "EncryptXml";
    public const string FindExistingCertificateInToken = "FindExistingCertificateInToken";
    public const string GetCertificateByThumb = "GetCertificateByThumb";
    public const string GetCertificateType = "GetCertificateType";
    public const string GetCertificatesFromStore = "GetCertificatesFromStore";
    public const string GetCspVersion = "GetCspVersion";
    public const string GetExtVersion = "GetExtVersion";
    public const string GetHash = "GetHash";
    public const string GetHashObject = "GetHashObject";
    public const string GetHashObjectByHash = "GetHashObjectByHash";
    public const string GetHashTyped = "GetHashTyped";
    public const string GetRecipientInfo = "GetRecipientInfo";
    public const string GetStoragesInfo = "GetStoragesInfo";
    public const string GetUninstalledTokenCertificates = "GetUninstalledTokenCertificates";
    public const string GetVersion = "GetVersion";
    public const string Gost3411GetHash = "Gost3411GetHash";
    public const string HashData = "HashData";
    public const string InstallCertificate = "InstallCertificate";
    public const string InstallTokenCertificates = "InstallTokenCertificates";
    public const string LoadAllCerts = "LoadAllCerts";
    public const string MrCalcHash = "MrCalcHash";
    public const string MrCalcHashCert = "MrCalcHashCert";
    public const string MrCalcHashThumb = "MrCalcHashThumb";
    public const string MrCheckSign = "MrCheckSign";
    public const string MrCheckSignByHash = "MrCheckSignByHash";
    public const string MrCheckSignWithCert = "MrCheckSignWithCert";
    public const string MrDecrypt = "MrDecrypt";
    public const string MrEncrypt = "MrEncrypt";
    public const string MrGetCertificate = "MrGetCertificate";
    public const string MrGetCertsInfoFromSign = "MrGetCertsInfoFromSign";
    public const string MrSign = "MrSign";
    public const string MrSignAttach = "MrSignAttach";
    public const string MrSignByHash = "MrSignByHash";
    public const string MrUnpackSignedFile = "MrUnpackSignedFile";
    public const string ReleaseHash = "ReleaseHash";
    public const string SignAttach = "SignAttach";
    public const string SignData = "SignData";
    public const string SignSoap = "SignSoap";
    public const string SignXades = "SignXades";
    public const string SignXml = "SignXml";
    public const string TestMethod = "TestMethod";
    public const string TokenDecrypt = "TokenDecrypt";
    public const string TokenGetCertificates = "TokenGetCertificates";
    public const string TokenInitialize = "TokenInitialize";
    public const string TokenSign = "TokenSign";
    public const string TokenSignAttach = "TokenSignAttach";
    public const string TokenSignByHash = "TokenSignByHash";
    public const string TryLaunchAsAdmin = "TryLaunchAsAdmin";
    public const string VerifySignatureAttachedPkcs7 = "VerifySignatureAttachedPkcs7";
    public const string VerifySignatureSoap = "VerifySignatureSoap";
    public const string VerifySignatureXml = "VerifySignatureXml";
}
