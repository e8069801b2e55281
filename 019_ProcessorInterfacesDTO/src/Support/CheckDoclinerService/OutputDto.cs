/*
 * Service status: installed and working flags, a WorkType value, another user's login and an
 * elevation flag.
 */
using System.Text.Json.Serialization;

namespace Processor.Interfaces.DTO.Support.CheckDoclinerService;

public class OutputDto
{
    [JsonPropertyName("serviceInstalled")]
    public bool ServiceInstalled { get; set; }

    [JsonPropertyName("isWorked")]
    public bool IsWorked { get; set; }

    /// <summary>
    /// Nullable, so it stays null when workedBy is absent; the enum is converted by
    /// JsonStringEnumMemberConverter.
    /// </summary>
    [JsonPropertyName("workedBy")]
    [JsonConverter(typeof(JsonStringEnumMemberConverter))]
    public Enums.WorkType? WorkedBy { get; set; }

    [JsonPropertyName("otherUserLogin")]
    public string OtherUserLogin { get; set; }

    [JsonPropertyName("isElevated")]
    public bool IsElevated { get; set; }
}
