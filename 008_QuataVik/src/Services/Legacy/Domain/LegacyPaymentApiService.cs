/*
 * Forwards payment-terminal and POS update calls unchanged to one injected
 * ILegacyPaymentApiClient. Each returns the client's task without awaiting it.
 */
using System.Threading.Tasks;
using QuataVik.Legacy;
using QuataVik.Services.Abstractions;
using QuataVik.Services.Legacy.Abstractions;

namespace QuataVik.Services.Legacy.Domain;

internal sealed class LegacyPaymentApiService : ILegacyPaymentApiService
{
    private readonly ILegacyPaymentApiClient _client;

    public LegacyPaymentApiService(ILegacyPaymentApiClient client)
    {
        _client = client;
    }

    /// <summary>
    /// Both the request and the response object go to the client. Any data the client writes into
    /// the response is what the caller sees.
    /// </summary>
    public Task<bool> UpdatePaymentRequestAsync(ILegacyApiGateway netFunc, PaymentProcessInfo processInfo, global::QuataVik.Legacy.UpdatePaymentTerminalRequest request, global::QuataVik.Legacy.UpdatePaymentTerminalResponse response)
        => _client.UpdatePaymentRequestAsync(netFunc, processInfo, request, response);

    public Task<bool> UpdatePosRequestAsync(ILegacyApiGateway netFunc, PosProcessInfo processInfo, global::QuataVik.Legacy.UpdatePosRequest request, global::QuataVik.Legacy.UpdatePosResponse response)
        => _client.UpdatePosRequestAsync(netFunc, processInfo, request, response);
}
