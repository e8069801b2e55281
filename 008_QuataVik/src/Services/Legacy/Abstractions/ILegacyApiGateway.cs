/*
 * Async calls to the remote API for the signing, prescription, payment, POS and CSSZ flows. Each
 * call takes that flow's process info and reports success as a bool. Some calls return data or a
 * file id in a tuple, while others fill a list or response object supplied by the caller.
 */
using QuataVik.Legacy;

namespace QuataVik.Services.Legacy.Abstractions;

internal interface ILegacyApiGateway
{
    /// <summary>
    /// Fills the caller's requests list instead of returning one; check the bool before using it.
    /// </summary>
    Task<bool> GetSignatureIdList(SignProcessInfo signProcInfo, List<SignatureRequest> requests);
    /// <summary>
    /// The downloaded bytes come back in the tuple, and Data is nullable.
    /// </summary>
    Task<(bool Success, byte[]? Data)> ReadData(Guid idOwner, Guid idDocument, SignProcessInfo signProcInfo, byte[]? data);
    /// <summary>
    /// SaveData and SaveContractData return the file id next to the success flag; the contract
    /// variant also takes company and request ids.
    /// </summary>
    Task<(bool Success, Guid IdFile)> SaveData(Guid idOwner, Guid idDocument, Guid idMaster, SignProcessInfo signProcInfo, byte[]? data, Guid idFile);
    Task<(bool Success, Guid IdFile)> SaveContractData(Guid idOwner, Guid idCompany, Guid idRequest, Guid idDocument, Guid idMaster, SignProcessInfo signProcInfo, byte[]? data, Guid idFile);
    Task<bool> SetRequestState(Guid idRequest, SignProcessInfo signProcInfo, RequestState reqState);
    Task<bool> AddTag(Guid idFile, string[] tagCodeList, SignProcessInfo signProcInfo);

    /// <summary>
    /// There is one overload per flow's process info type, and the compiler picks one by the static
    /// type of the first argument.
    /// </summary>
    Task<bool> SaveSignatureSettings(SignProcessInfo signProcInfo, SignatureSettings signSettings);
    Task<bool> SaveSignatureSettings(PrescriptionProcessInfo prescriptionProcInfo, SignatureSettings signSettings);
    Task<bool> SaveSignatureSettings(EpoukazProcessInfo epoukazProcInfo, SignatureSettings signSettings);
    Task<bool> SaveSignatureSettings(CSSZePodaniProcessInfo csszepodaniProcInfo, SignatureSettings signSettings);
    /// <summary>
    /// These overloads fill the supplied response object rather than returning one.
    /// </summary>
    Task<bool> ReadData(PrescriptionProcessInfo prescriptionProcInfo, PrescriptionReadDataResponse prescriptionResponseItem);
    Task<bool> ReadData(EpoukazProcessInfo epoukazProcInfo, EpoukazReadDataResponse epoukazResponseItem);
    Task<bool> ReadData(CSSZePodaniProcessInfo csszepodaniProcInfo, CSSZePodaniReadDataResponse csszepodaniResponseItem);
    /// <summary>
    /// Payment and POS updates take both a request and a response object; prescription, Epoukaz and
    /// CSSZ updates take only a request.
    /// </summary>
    Task<bool> UpdateRequest(PaymentProcessInfo paymentProcInfo, UpdatePaymentTerminalRequest paymentTerminalRequestItem, UpdatePaymentTerminalResponse paymentTerminalResponseItem);
    Task<bool> UpdateRequest(PrescriptionProcessInfo prescriptionProcInfo, UpdatePrescriptionRequest prescriptionRequestItem);
    Task<bool> UpdateRequest(EpoukazProcessInfo epoukazProcInfo, UpdateEpoukazRequest epoukazRequestItem);
    Task<bool> UpdateRequest(PosProcessInfo posProcessInfo, UpdatePosRequest updatePosRequestItem, UpdatePosResponse paymentTerminalResponseItem);
    Task<bool> UpdateRequest(CSSZePodaniProcessInfo csszepodaniProcInfo, UpdateCSSZePodaniRequest csszeopdaniRequestItem);
    Task<bool> GetRequestData(PosProcessInfo posProcessInfo, GetRequestDataRequest getRequestDataRequestItem, GetRequestDataResponse getRequestDataResponseItem);
}
