/*
 * Plain property bags that carry event data between video grid controls: stream changes, PTZ
 * commands, drag and drop, playback time, digital zoom and fisheye toggling. They hold no logic.
 * The port properties start at 0 and the flag properties start at false, so a receiver sees these
 * defaults for anything the sender leaves unset.
 */
using System;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Component;

namespace ZenbeTra.Controls;

public class StreamChangeEventParameters
{
    public int SDKPort { get; set; } = 0;
    public StreamType Type { get; set; }
}

public class PTZCommandEventParameters
{
    public Channel? Channel { get; set; }
    public PTZCommand Command { get; set; }
    public PTZCommand PreviousCommand { get; set; }
    public int Param1 { get; set; }
    public int Param2 { get; set; }
    public bool OneShot { get; set; } = false;
}

public class DragDropEventParameters
{
    public int Index { get; set; }
    public object? Data { get; set; } = null;
}

public class PlaybackTimeChangeEventParameters
{
    public int Index { get; set; }
    public int SdkPort { get; set; } = 0;
    /// <summary>
    /// Component and Channel default to null, so a handler must cope with either one being absent.
    /// </summary>
    public IVideoGridItem? Component { get; set; } = null;
    public Channel? Channel { get; set; }
    public DateTime Time { get; set; }
}

public class DigitalZoomEventParameters
{
    public int SdkPort { get; set; } = 0;
    public DigitalZoomEventType Type { get; set; }
    public double X { get; set; }
    public double DeltaX { get; set; }
    public double Y { get; set; }
    public double DeltaY { get; set; }
}

public class FisheyeEventParameters
{
    public int SdkPort { get; set; } = 0;
    public bool Activated { get; set; } = false;
}
