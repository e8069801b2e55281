/*
 * Declares immutable settings records that describe how external data is paired. They serialize
 * with either System.Text.Json or Newtonsoft.Json using the same fixed camelCase keys. A selector
 * says where a value comes from and may carry an extract step that applies a pattern and typed
 * named groups. A condition wraps a selector with a comparison value and an operator. A separate
 * legacy record keeps the older flat pairing fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;
using NullValueHandling = Newtonsoft.Json.NullValueHandling;

namespace QuataVik.Services.Abstractions;

public sealed record ExternalDataPairingV2SelectorSettings
{
    /// <summary>
    /// Kind defaults to an empty string, so it is written even when unset. Newtonsoft's
    /// NullValueHandling.Ignore only drops it if a caller explicitly sets it to null.
    /// </summary>
    [JsonPropertyName("kind")]
    [JsonProperty("kind", NullValueHandling = NullValueHandling.Ignore)]
    public string Kind { get; init; } = string.Empty;

    /// <summary>
    /// Each nullable member carries both Newtonsoft's NullValueHandling.Ignore and
    /// System.Text.Json's WhenWritingNull condition, so both serializers omit it when it is null.
    /// </summary>
    [JsonPropertyName("keyword")]
    [JsonProperty("keyword", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Keyword { get; init; }

    [JsonPropertyName("field")]
    [JsonProperty("field", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Field { get; init; }

    [JsonPropertyName("tag")]
    [JsonProperty("tag", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? Tag { get; init; }

    [JsonPropertyName("ifdIndex")]
    [JsonProperty("ifdIndex", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? IfdIndex { get; init; }

    [JsonPropertyName("type")]
    [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? Type { get; init; }

    [JsonPropertyName("format")]
    [JsonProperty("format", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Format { get; init; }

    [JsonPropertyName("extension")]
    [JsonProperty("extension", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Extension { get; init; }

    [JsonPropertyName("parser")]
    [JsonProperty("parser", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Parser { get; init; }

    [JsonPropertyName("jsonPointer")]
    [JsonProperty("jsonPointer", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? JsonPointer { get; init; }

    [JsonPropertyName("extract")]
    [JsonProperty("extract", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ExternalDataPairingV2ExtractSettings? Extract { get; init; }
}

public sealed record ExternalDataPairingV2ExtractSettings
{
    /// <summary>
    /// Pattern defaults to an empty string, while Groups and Value stay null unless supplied.
    /// </summary>
    [JsonPropertyName("pattern")]
    [JsonProperty("pattern", NullValueHandling = NullValueHandling.Ignore)]
    public string Pattern { get; init; } = string.Empty;

    [JsonPropertyName("groups")]
    [JsonProperty("groups", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public List<ExternalDataPairingV2CaptureGroupSettings>? Groups { get; init; }

    [JsonPropertyName("value")]
    [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Value { get; init; }

    /// <summary>
    /// Searches Groups for the first entry whose Name matches exactly, ordinal and case-sensitive,
    /// and returns that entry's Type. It returns null when Groups is null or nothing matches. For
    /// example, with groups [{a,int},{a,text}], GroupType("a") returns "int" and GroupType("A")
    /// returns null.
    /// </summary>
    public string? GroupType(string name)
    {
        return Groups?
            .FirstOrDefault(group => string.Equals(group.Name, name, StringComparison.Ordinal))?
            .Type;
    }
}

public sealed record ExternalDataPairingV2CaptureGroupSettings
{
    [JsonPropertyName("name")]
    [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
    public string Name { get; init; } = string.Empty;

    /// <summary>
    /// Name and Type both default to empty strings. So GroupType can return an empty string for a
    /// matched group with no type, which differs from the null it returns when no group matches.
    /// </summary>
    [JsonPropertyName("type")]
    [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
    public string Type { get; init; } = string.Empty;
}

public sealed record ExternalDataPairingV2ConditionSettings
{
    [JsonPropertyName("selector")]
    [JsonProperty("selector", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public ExternalDataPairingV2SelectorSettings? Selector { get; init; }

    /// <summary>
    /// This property serializes under the key "equals" while the C# member is named EqualsValue, so
    /// code that refers to it by name must use EqualsValue.
    /// </summary>
    [JsonPropertyName("equals")]
    [JsonProperty("equals", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? EqualsValue { get; init; }

    [JsonPropertyName("operator")]
    [JsonProperty("operator", NullValueHandling = NullValueHandling.Ignore)]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? Operator { get; init; }
}

/// <summary>
/// These members have no serializer attributes, so their JSON names follow each serializer's own
/// naming policy instead of the fixed keys used by the records above.
/// </summary>
public sealed record ExternalDataLegacyPairingSettings
{
    public string? PersonalId { get; init; }
    public string? IdExternal { get; init; }
    /// <summary>
    /// Fuzzy is a plain bool, so it reads as false when the input leaves it out.
    /// </summary>
    public bool Fuzzy { get; init; }
    public List<string>? CandidateLocationPrecedence { get; init; }
}
