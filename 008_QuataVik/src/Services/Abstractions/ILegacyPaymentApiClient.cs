/*
 * Declares gateway calls that update payment terminal, POS and CSSZ e-submission requests. Each
 * call takes a legacy API gateway, the matching process info and a request, and returns a bool.
 */
using QuataVik.Services.Legacy.Abstractions;

namespace QuataVik.Services.Abstractions;

internal interface ILegacyPaymentApiClient
{
    Task<bool> UpdatePaymentRequestAsync(
        ILegacyApiGateway netFunc,
        QuataVik.Legacy.PaymentProcessInfo processInfo,
        QuataVik.Legacy.UpdatePaymentTerminalRequest request,
        QuataVik.Legacy.UpdatePaymentTerminalResponse response);

    Task<bool> UpdatePosRequestAsync(
        ILegacyApiGateway netFunc,
        QuataVik.Legacy.PosProcessInfo processInfo,
        QuataVik.Legacy.UpdatePosRequest request,
        QuataVik.Legacy.UpdatePosResponse response);

    /// <summary>
    /// Unlike the two calls above, the CSSZ update takes no response object.
    /// </summary>
    Task<bool> UpdateCsszRequestAsync(
        ILegacyApiGateway netFunc,
        QuataVik.Legacy.CSSZePodaniProcessInfo processInfo,
        QuataVik.Legacy.UpdateCSSZePodaniRequest request);
}
