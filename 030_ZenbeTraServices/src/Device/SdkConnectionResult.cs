/*
 * Carries the outcome of one SDK connection attempt: success and error code, port, player handle,
 * stream type, and recording, fisheye and PTZ flags.
 */
using System;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Services.Device;

public class SdkConnectionResult
{
    public bool Success { get; set; }
    public int ErrorCode { get; set; }
    public int SdkPort { get; set; }
    public IntPtr PlayerHandle { get; set; }
    public bool IsRecording { get; set; }
    public bool IsFisheye { get; set; }
    public bool SupportsPtz { get; set; }
    public StreamType Stream { get; set; }
}
