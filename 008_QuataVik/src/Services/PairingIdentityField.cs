using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace QuataVik.Services;

/// <summary>
/// One entry of the v2 pairing <c>identityFieldSelection</c> request area. It names the specific
/// candidate the remote data service should key on: the signal, the candidate's key, the target kind,
/// the signal tier, the selector object and an optional reason.
/// </summary>
public sealed record PairingIdentityField(
    string SignalKey,
    string CandidateKey,
    string TargetKind,
    PairingSignalTier Tier,
    JObject Selector,
    string? Reason)
{
    /// <summary>The request area's <c>targetKind</c> value a normal identity promotion keys on.</summary>
    public const string PersonalIdTarget = "PersonalId";

    /// <summary>The request area's <c>targetKind</c> value an external-identifier promotion keys on.</summary>
    public const string ExternalIdTarget = "IdExternal";

}
