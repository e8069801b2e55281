/*
 * Declares the payment terminal and POS update calls over a legacy API gateway, with the same
 * signatures as the first two methods of ILegacyPaymentApiClient. Each call takes process info, a
 * request and a response object, and returns only a bool.
 */
using QuataVik.Services.Legacy.Abstractions;

namespace QuataVik.Services.Abstractions;

internal interface ILegacyPaymentApiService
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
}
