/*
 * Signing result that returns the signature as a string, unlike the Stream-based SignResultDto.
 */
using System.Text.Json.Serialization;

namespace Processor.Interfaces.DTO.Sign.MrSign;

public class OutputDto
{
    [JsonPropertyName("sign_content")]
    public string SignContent { get; set; }
}
