/*
 * Classifies one parsed payment response by the value of its single "T" field and reports which of
 * three outcomes it stands for. TryObserve first requires three things: the protocol service must
 * evaluate the response, the intent must be one of four supported codes, and the packet must hold
 * exactly one "T" field equal to that intent. A "60" intent also sets HasIsolatedTotalObservation.
 * Only this class can set that flag and nothing clears it, so it stays true for the rest of the
 * instance's life. An "82" intent counts only if the response succeeded and its "B", "S" and "F"
 * fields equal the expected observation given at construction.
 */
using System.Collections.Generic;
using QuataVik.Services.Legacy.Protocol;

#nullable enable
namespace QuataVik.Legacy.Payment;

/// <summary>
/// On a true return from TryObserve exactly one of the three flags is true; on a false return all
/// three are false.
/// </summary>
internal readonly record struct LegacyPaymentBProtocolOfflineObservation(
    bool IsObservation,
    bool IsIsolated,
    bool IsRecovered);

internal sealed class LegacyPaymentBProtocolOfflineStateModel
{
    private readonly LegacyPaymentBProtocolRedactedObservation _expectedObservation;
    private readonly LegacyPaymentProtocolService _protocolService;

    internal LegacyPaymentBProtocolOfflineStateModel(
        LegacyPaymentBProtocolRedactedObservation expectedObservation,
        LegacyPaymentProtocolService? protocolService = null)
    {
        _expectedObservation = expectedObservation;
        // When no service is passed, the model builds its own default
        // LegacyPaymentProtocolService.
        _protocolService = protocolService ?? new LegacyPaymentProtocolService();
    }

    /// <summary>
    /// Set by the first accepted "60" observation and never reset, so callers can ask afterwards
    /// whether any such response was seen.
    /// </summary>
    internal bool HasIsolatedTotalObservation { get; private set; }

    internal bool TryObserve(
        string intent,
        PaymentPacketInfo packetInfo,
        out LegacyPaymentBProtocolOfflineObservation observation)
    {
        // Every false return leaves observation at its default, with all flags false.
        observation = default;

        // The response is evaluated before the other checks because it produces isSuccess, which
        // only the "82" case reads; "00", "10" and "60" are accepted whatever isSuccess is.
        if (!_protocolService.TryEvaluateResponse(packetInfo, out bool isSuccess) ||
            !IsSupportedIntent(intent) ||
            !HasExactlyOneMatchingIntent(packetInfo, intent))
        {
            return false;
        }

        switch (intent)
        {
            case "00":
            case "10":
                observation = new LegacyPaymentBProtocolOfflineObservation(
                    IsObservation: true,
                    IsIsolated: false,
                    IsRecovered: false);
                return true;
            case "60":
                HasIsolatedTotalObservation = true;
                observation = new LegacyPaymentBProtocolOfflineObservation(
                    IsObservation: false,
                    IsIsolated: true,
                    IsRecovered: false);
                return true;
            case "82":
                // An "82" packet missing any of B, S or F, or repeating one of them, fails here as
                // well as one whose values differ from _expectedObservation.
                if (!isSuccess ||
                    !TryGetRedactedObservation(packetInfo, out LegacyPaymentBProtocolRedactedObservation observedSubset) ||
                    observedSubset != _expectedObservation)
                {
                    return false;
                }

                observation = new LegacyPaymentBProtocolOfflineObservation(
                    IsObservation: false,
                    IsIsolated: false,
                    IsRecovered: true);
                return true;
            default:
                return false;
        }
    }

    private static bool IsSupportedIntent(string intent) =>
        intent is "00" or "10" or "60" or "82";

    /// <summary>
    /// Null Data is treated as empty, giving a count of 0 and false. Any "T" field with another
    /// value fails at once. For example, T=60 followed by T=60 gives a count of 2 and false, while
    /// a single T=60 gives true.
    /// </summary>
    private static bool HasExactlyOneMatchingIntent(PaymentPacketInfo packetInfo, string intent)
    {
        int intentCount = 0;
        foreach (PaymentMsgData item in packetInfo.Data ?? new List<PaymentMsgData>())
        {
            if (item.Identifier != "T")
            {
                continue;
            }

            if (item.Value != intent)
            {
                return false;
            }

            intentCount++;
        }

        return intentCount == 1;
    }

    private static bool TryGetRedactedObservation(
        PaymentPacketInfo packetInfo,
        out LegacyPaymentBProtocolRedactedObservation observation)
    {
        // Empty placeholders are returned when any field is missing or repeated.
        observation = new LegacyPaymentBProtocolRedactedObservation(string.Empty, string.Empty, string.Empty);
        if (!TryGetExactlyOneFieldValue(packetInfo, "B", out string amount) ||
            !TryGetExactlyOneFieldValue(packetInfo, "S", out string additionalAmount) ||
            !TryGetExactlyOneFieldValue(packetInfo, "F", out string taxableAmount))
        {
            return false;
        }

        observation = new LegacyPaymentBProtocolRedactedObservation(amount, additionalAmount, taxableAmount);
        return true;
    }

    /// <summary>
    /// Counts fields with the given identifier and keeps the last value seen. With two "B" fields
    /// the method returns false, but value still holds the second one, so callers must check the
    /// result before using value.
    /// </summary>
    private static bool TryGetExactlyOneFieldValue(
        PaymentPacketInfo packetInfo,
        string identifier,
        out string value)
    {
        value = string.Empty;

        int count = 0;
        foreach (PaymentMsgData item in packetInfo.Data ?? new List<PaymentMsgData>())
        {
            if (item.Identifier != identifier)
            {
                continue;
            }

            count++;
            value = item.Value;
        }

        return count == 1;
    }
}
