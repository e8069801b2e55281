namespace ZenbeTra.Services.Device;

/// <summary>The container a recording is converted to; the value is the play library's record
/// format number (ConvertFile passes it to PLAY_StartDataRecordEx).</summary>
public enum FileFormat
{
    DAV = 0,
    ASF = 1,
    AVI = 2,
    MP4 = 3
}
