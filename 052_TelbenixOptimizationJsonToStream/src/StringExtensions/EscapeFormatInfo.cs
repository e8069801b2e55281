/*
 * Result of unescaping one chunk: the cleaned text plus any escape cut off at its end.
 */
namespace Telbenix.Optimization.JsonToStreamOperations.StringExtensions;

public class EscapeFormatInfo
{
    public bool TornEscapedCharDetected { get; set; }
    public string CleanStr { get; set; } = string.Empty;
    public string Cut { get; set; } = string.Empty;
}
