/*
 * Defines the request and response shapes of a pairing dry run, mapped with Newtonsoft camelCase
 * names. A request carries an optional device, optional pairing settings and a list of files, each
 * with a display name and a metadata envelope. The response holds a list of results, each with an
 * outcome, client id, rule id, priority, per-rule reports and a diagnostic object, plus summary
 * counts.
 */
namespace QuataVik.DTO.Propojka;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using QuataVik.Services.Abstractions;

public class PairingDryRunRequestDto
{
    [JsonProperty("idDevice")]
    public Guid? IdDevice { get; set; }

    [JsonProperty("pairing")]
    public ExternalDataPairingSettings? Pairing { get; set; }

    /// <summary>
    /// This starts as an empty list, so a request without "files" gives an empty list instead of
    /// null.
    /// </summary>
    [JsonProperty("files")]
    public List<DryRunPairingFileDto> Files { get; set; } = new();
}

public class DryRunPairingFileDto
{
    [JsonProperty("displayName")]
    public string DisplayName { get; set; }

    [JsonProperty("fileMetadataEnvelope")]
    public JsonNode FileMetadataEnvelope { get; set; }
}

public class PairingDryRunResponseDto
{
    [JsonProperty("results")]
    public List<DryRunPairingResultDto> Results { get; set; } = new();

    /// <summary>
    /// This starts as a new summary with every count zero, so a freshly built response never has a
    /// null summary.
    /// </summary>
    [JsonProperty("summary")]
    public DryRunPairingSummaryDto Summary { get; set; } = new();
}

public class DryRunPairingResultDto
{
    [JsonProperty("displayName")]
    public string? DisplayName { get; set; }

    [JsonProperty("outcome")]
    public string Outcome { get; set; }

    [JsonProperty("idClient")]
    public Guid? IdClient { get; set; }

    [JsonProperty("ruleId")]
    public string? RuleId { get; set; }

    [JsonProperty("priority")]
    public int? Priority { get; set; }

    [JsonProperty("rules")]
    public List<DryRunPairingRuleReportDto>? Rules { get; set; }

    [JsonProperty("diagnostic")]
    public JObject? Diagnostic { get; set; }
}

public class DryRunPairingRuleReportDto
{
    [JsonProperty("ruleId")]
    public string RuleId { get; set; }

    [JsonProperty("priority")]
    public int? Priority { get; set; }

    [JsonProperty("value")]
    public string? Value { get; set; }

    [JsonProperty("values")]
    public List<string>? Values { get; set; }

    [JsonProperty("state")]
    public string State { get; set; }

    [JsonProperty("whenSatisfied")]
    public bool? WhenSatisfied { get; set; }

    [JsonProperty("matched")]
    public bool Matched { get; set; }
}

public class DryRunPairingSummaryDto
{
    [JsonProperty("total")]
    public int Total { get; set; }

    [JsonProperty("paired")]
    public int Paired { get; set; }

    [JsonProperty("notFound")]
    public int NotFound { get; set; }

    [JsonProperty("ambiguous")]
    public int Ambiguous { get; set; }
}
