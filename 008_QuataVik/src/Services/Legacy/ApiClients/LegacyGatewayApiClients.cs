using QuataVik.Legacy;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Legacy.Abstractions;

namespace QuataVik.Services.Legacy.ApiClients;

// The API clients of the legacy flows: each call goes to the matching request of the legacy
// gateway (NetFunc), which sends it to the server.

internal sealed class LegacyPaymentApiClient : ILegacyPaymentApiClient
{
    public Task<bool> UpdatePaymentRequestAsync(ILegacyApiGateway netFunc, PaymentProcessInfo processInfo, UpdatePaymentTerminalRequest request, UpdatePaymentTerminalResponse response)
        => netFunc.UpdateRequest(processInfo, request, response);

    public Task<bool> UpdatePosRequestAsync(ILegacyApiGateway netFunc, PosProcessInfo processInfo, UpdatePosRequest request, UpdatePosResponse response)
        => netFunc.UpdateRequest(processInfo, request, response);

    public Task<bool> UpdateCsszRequestAsync(ILegacyApiGateway netFunc, CSSZePodaniProcessInfo processInfo, UpdateCSSZePodaniRequest request)
        => netFunc.UpdateRequest(processInfo, request);
}

internal sealed class LegacySignApiClient : ILegacySignApiClient
{
    public Task<bool> GetSignatureIdListAsync(ILegacyApiGateway netFunc, SignProcessInfo signProcInfo, List<SignatureRequest> requests)
        => netFunc.GetSignatureIdList(signProcInfo, requests);

    public async Task<(bool, byte[])> ReadDataAsync(ILegacyApiGateway netFunc, Guid idOwner, Guid idDocument, SignProcessInfo signProcInfo, byte[] data)
    {
        var result = await netFunc.ReadData(idOwner, idDocument, signProcInfo, data);
        return (result.Success, result.Data!);
    }

    public async Task<(bool, Guid)> SaveDataAsync(ILegacyApiGateway netFunc, Guid idOwner, Guid idDocument, Guid idMaster, SignProcessInfo signProcInfo, byte[] outputData, Guid idFile)
        => await netFunc.SaveData(idOwner, idDocument, idMaster, signProcInfo, outputData, idFile);

    public async Task<(bool, Guid)> SaveContractDataAsync(ILegacyApiGateway netFunc, Guid idOwner, Guid idCompany, Guid idRequest, Guid idDocument, Guid idMaster, SignProcessInfo signProcInfo, byte[] outputData, Guid idFile)
        => await netFunc.SaveContractData(idOwner, idCompany, idRequest, idDocument, idMaster, signProcInfo, outputData, idFile);

    public Task<bool> SetRequestStateAsync(ILegacyApiGateway netFunc, Guid idRequest, SignProcessInfo signProcInfo, RequestState requestState)
        => netFunc.SetRequestState(idRequest, signProcInfo, requestState);

    public Task<bool> AddTagAsync(ILegacyApiGateway netFunc, Guid idFile, string[] tagCodes, SignProcessInfo signProcInfo)
        => netFunc.AddTag(idFile, tagCodes, signProcInfo);

    public Task<bool> SaveSignatureSettingsAsync(ILegacyApiGateway netFunc, SignProcessInfo signProcInfo, SignatureSettings signSettings)
        => netFunc.SaveSignatureSettings(signProcInfo, signSettings);
}

internal sealed class LegacyPrescriptionApiClient : ILegacyPrescriptionApiClient
{
    public Task<bool> ReadDataAsync(ILegacyApiGateway netFunc, PrescriptionProcessInfo processInfo, PrescriptionReadDataResponse response)
        => netFunc.ReadData(processInfo, response);

    public Task<bool> UpdateRequestAsync(ILegacyApiGateway netFunc, PrescriptionProcessInfo processInfo, UpdatePrescriptionRequest request)
        => netFunc.UpdateRequest(processInfo, request);

    public Task<bool> SaveSignatureSettingsAsync(ILegacyApiGateway netFunc, PrescriptionProcessInfo processInfo, SignatureSettings settings)
        => netFunc.SaveSignatureSettings(processInfo, settings);
}

internal sealed class LegacyEpoukazApiClient : ILegacyEpoukazApiClient
{
    public Task<bool> ReadDataAsync(ILegacyApiGateway netFunc, EpoukazProcessInfo processInfo, EpoukazReadDataResponse response)
        => netFunc.ReadData(processInfo, response);

    public Task<bool> UpdateRequestAsync(ILegacyApiGateway netFunc, EpoukazProcessInfo processInfo, UpdateEpoukazRequest request)
        => netFunc.UpdateRequest(processInfo, request);

    public Task<bool> SaveSignatureSettingsAsync(ILegacyApiGateway netFunc, EpoukazProcessInfo processInfo, SignatureSettings settings)
        => netFunc.SaveSignatureSettings(processInfo, settings);
}

internal sealed class LegacyCsszApiClient : ILegacyCsszApiClient
{
    public Task<bool> ReadDataAsync(ILegacyApiGateway netFunc, CSSZePodaniProcessInfo processInfo, CSSZePodaniReadDataResponse response)
        => netFunc.ReadData(processInfo, response);

    public Task<bool> UpdateRequestAsync(ILegacyApiGateway netFunc, CSSZePodaniProcessInfo processInfo, UpdateCSSZePodaniRequest request)
        => netFunc.UpdateRequest(processInfo, request);

    public Task<bool> SaveSignatureSettingsAsync(ILegacyApiGateway netFunc, CSSZePodaniProcessInfo processInfo, SignatureSettings settings)
        => netFunc.SaveSignatureSettings(processInfo, settings);
}

internal sealed class LegacyPosApiClient : ILegacyPosApiClient
{
    public Task<bool> GetRequestDataAsync(ILegacyApiGateway netFunc, PosProcessInfo processInfo, GetRequestDataRequest request, GetRequestDataResponse response)
        => netFunc.GetRequestData(processInfo, request, response);
}
