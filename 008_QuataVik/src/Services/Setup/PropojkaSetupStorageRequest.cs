using System.Security.Cryptography.X509Certificates;
using QuataVik.Services.Storage.Abstractions;

namespace QuataVik.Services.Setup;

/// <summary>
/// Everything the storage step needs in one value.
/// </summary>
public sealed record PropojkaSetupStorageRequest(
    Guid ProfileId,
    string Bucket,
    ObjectStorageConnectionOptions Connection,
    X509Certificate2 DeviceCertificate,
    string PublicCertificatePem);
