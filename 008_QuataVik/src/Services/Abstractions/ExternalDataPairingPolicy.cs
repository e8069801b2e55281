using System.Text.Json.Serialization;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;
using NullValueHandling = Newtonsoft.Json.NullValueHandling;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Pairing policy of an external data profile (its "pairing" JSON object): which targets values
/// may go to, how values are normalized and resolved, and the rules that extract them.
/// </summary>
public sealed record ExternalDataPairingSettings
{
    [JsonPropertyName("version")]
    [JsonProperty("version")]
    public int Version { get; init; }

    [JsonPropertyName("targetAllowlist")]
    [JsonProperty("targetAllowlist", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public IReadOnlyList<ExternalDataPairingV2TargetSettings>? TargetAllowlist { get; init; }

    [JsonPropertyName("normalization")]
    [JsonProperty("normalization", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ExternalDataPairingV2NormalizationSettings? Normalization { get; init; }

    [JsonPropertyName("resolution")]
    [JsonProperty("resolution", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ExternalDataPairingV2ResolutionSettings? Resolution { get; init; }

    [JsonPropertyName("rules")]
    [JsonProperty("rules", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public IReadOnlyList<ExternalDataPairingRuleSettings>? Rules { get; init; }
}

/// <summary>
/// One rule of a policy: a candidate rule reads a value through its selector into its target, a
/// filter rule ("kind": "filter") only decides by its conditions whether a file takes part.
/// </summary>
public sealed record ExternalDataPairingRuleSettings
{
    [JsonPropertyName("ruleId")]
    [JsonProperty("ruleId", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? RuleId { get; init; }

    [JsonPropertyName("kind")]
    [JsonProperty("kind", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Kind { get; init; }

    [JsonPropertyName("priority")]
    [JsonProperty("priority", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? Priority { get; init; }

    [JsonPropertyName("selector")]
    [JsonProperty("selector", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ExternalDataPairingV2SelectorSettings? Selector { get; init; }

    [JsonPropertyName("when")]
    [JsonProperty("when", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public IReadOnlyList<ExternalDataPairingV2ConditionSettings>? When { get; init; }

    [JsonPropertyName("target")]
    [JsonProperty("target", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ExternalDataPairingV2TargetSettings? Target { get; init; }

    /// <summary>Version 1 rules: the section and key of the extracted metadata the value is read from.</summary>
    [JsonPropertyName("sourceSection")]
    [JsonProperty("sourceSection", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? SourceSection { get; init; }

    [JsonPropertyName("sourceKey")]
    [JsonProperty("sourceKey", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? SourceKey { get; init; }

    /// <summary>Version 1 rules: the field the value is written to.</summary>
    [JsonPropertyName("targetField")]
    [JsonProperty("targetField", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? TargetField { get; init; }

    [System.Text.Json.Serialization.JsonIgnore]
    [Newtonsoft.Json.JsonIgnore]
    public bool IsFilter => string.Equals(Kind, "filter", StringComparison.Ordinal);
}

/// <summary>Where a rule's value goes (a client identifier, optionally of one type code).</summary>
public sealed record ExternalDataPairingV2TargetSettings
{
    [JsonPropertyName("kind")]
    [JsonProperty("kind")]
    public string Kind { get; init; } = string.Empty;

    [JsonPropertyName("typeCode")]
    [JsonProperty("typeCode", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? TypeCode { get; init; }
}

/// <summary>How extracted values are normalized before they are compared.</summary>
public sealed record ExternalDataPairingV2NormalizationSettings
{
    [JsonPropertyName("mode")]
    [JsonProperty("mode", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Mode { get; init; }
}

/// <summary>How competing candidate values are resolved.</summary>
public sealed record ExternalDataPairingV2ResolutionSettings
{
    [JsonPropertyName("mode")]
    [JsonProperty("mode", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Mode { get; init; }
}
