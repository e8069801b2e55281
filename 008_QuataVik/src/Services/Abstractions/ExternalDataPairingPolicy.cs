using System.Text.Json.Serialization;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;
using NullValueHandling = Newtonsoft.Json.NullValueHandling;

namespace QuataVik.Services.Abstractions;

/// <summary>Pairing policy of an external data profile (the "pairing" object of its JSON).</summary>
public sealed record ExternalDataPairingSettings
{
}

/// <summary>One pairing rule of a policy.</summary>
public sealed record ExternalDataPairingRuleSettings
{
}

/// <summary>Where a v2 rule writes the value it extracted.</summary>
public sealed record ExternalDataPairingV2TargetSettings
{
}
