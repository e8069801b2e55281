/*
 * Defines the persistence contract for signing results and the callback that handles one signature
 * request. The gateway saves signature settings for a certificate and an owner id. It stores
 * signed output bytes either as a document or as a contract, and each save returns a success flag
 * with the new identifier.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace QuataVik.Legacy.Sign;

internal interface ILegacySignPersistenceGateway
{
    Task<bool> SaveSignatureSettingsAsync(
        X509Certificate2 certificate,
        SignProcessInfo signProcInfo,
        Guid idOwner);

    Task<(bool Success, Guid NewDocumentId)> SaveSignedDocumentAsync(
        SignatureRequest signRequestItem,
        SignProcessInfo signProcInfo,
        byte[] outputData);

    Task<(bool Success, Guid NewFileId)> SaveSignedContractAsync(
        SignatureRequest signRequestItem,
        SignProcessInfo signProcInfo,
        Guid idMasterAdmin,
        Guid idMasterOwner,
        byte[] outputData);
}

/// <summary>
/// The index and max arguments place the request within a run of requests, and the handler reports
/// a RequestState, whose default is Open (0).
/// </summary>
internal delegate Task<RequestState> LegacySignProfileRequestHandler(
    X509Certificate2 certificate,
    SignProcessInfo signProcInfo,
    SignatureRequest request,
    int index,
    int max,
    bool saveSignatureSettings);
