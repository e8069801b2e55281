/*
 * Reactive state of one video tile: each [Reactive] property raises ReactiveUI change
 * notifications through the Fody weaver, so bound views update whenever it is set. The zoom offset
 * and size properties are plain and notify nothing. The constructor gives stream, aspect, PTZ
 * speed, menu items and fisheye their start values, and ResetZoomDigital clears the digital zoom
 * state.
 */
using System.Reactive;
using System.Runtime.CompilerServices;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Models;

public class Visualization : ReactiveObject
{
    [Reactive] public string HeaderText { get; set; }
    [Reactive] public bool HeaderTextVisible { get; set; }
    [Reactive] public ComponentStatus Status { get; set; }
    [Reactive] public StreamType StreamType { get; set; }
    [Reactive] public double NativeAspectRatio { get; set; }
    [Reactive] public bool IsRecording { get; set; }
    [Reactive] public bool IsPTZ { get; set; }
    [Reactive] public bool IsPTZActive { get; set; }
    [Reactive] public int PTZMovementSpeedValue { get; set; }
    [Reactive] public bool IsPlayingAudio { get; set; }
    [Reactive] public bool IsAudioOn { get; set; }
    [Reactive] public bool IsPlayingBidirectional { get; set; }
    [Reactive] public AspectRatio AspectRatio { get; set; }
    [Reactive] public ViewType ViewType { get; set; }
    [Reactive] public bool Active { get; set; }
    [Reactive] public bool IsExpandable { get; set; }
    [Reactive] public bool IsExpanded { get; set; }
    [Reactive] public bool IsOnGroup { get; set; }
    [Reactive] public bool IsDigitalZoom { get; set; }
    [Reactive] public bool IsDAV { get; set; }
    [Reactive] public bool EnableAudioMenuItem { get; set; }
    [Reactive] public bool EnableBidirectionalMenuItem { get; set; }
    [Reactive] public int CurrentZoomLevel { get; set; }
    /// <summary>
    /// Not [Reactive], unlike CurrentZoomLevel, so setting these four zoom values raises no change
    /// notification.
    /// </summary>
    public int CurrentZoomOffsetX { get; set; }
    public int CurrentZoomOffsetY { get; set; }
    public int CurrentZoomWidth { get; set; }
    public int CurrentZoomHeight { get; set; }
    [Reactive] public bool IsIVSEnable { get; set; }
    [Reactive] public bool IsIVSRuleEnable { get; set; }
    [Reactive] public bool IsIVSAlarmEventEnable { get; set; }
    [Reactive] public bool IsIVSMotionDetectionEnable { get; set; }
    [Reactive] public double NoiseReductionValue { get; set; }
    [Reactive] public bool IsNoiseReduction { get; set; }
    [Reactive] public bool IsFisheye { get; set; }
    [Reactive] public bool IsFisheyeActive { get; set; }
    [Reactive] public bool IsExpanderFisheye { get; set; }
    [Reactive] public FisheyePosition FisheyePosition { get; set; }
    /// <summary>
    /// Read with FisheyePosition and IsFisheyeActive into a new FisheyeSettings on each read of
    /// Fisheye, which itself raises no notification when they change.
    /// </summary>
    [Reactive] public FisheyeVisualization FisheyeVisualization { get; set; }

    /// <summary>The fisheye settings above as one value.</summary>
    public FisheyeSettings Fisheye => new(FisheyePosition, FisheyeVisualization, IsFisheyeActive);

    /// <summary>Into how many parts the tile's view is split (null: not split).</summary>
    [Reactive] public int? Split { get; set; }

    /// <summary>What the tile plays: the main window, a recording, a video (null: none of them).</summary>
    [Reactive] public bool? IsPlayingMainWindow { get; set; }
    [Reactive] public bool? IsPlayingRecord { get; set; }
    [Reactive] public bool? IsPlayingVideo { get; set; }
    /// <summary>
    /// Plain bool, unlike the three nullable flags above, so it reads false rather than null until
    /// set.
    /// </summary>
    [Reactive] public bool IsPlaying { get; set; }

    /// <summary>The stream's login and data.</summary>
    public VisualizationData Data { get; set; } = new();

    /// <summary>The selected part of a split view.</summary>
    [Reactive] public int CurrentIndex { get; set; }
    
    /// <summary>
    /// Turns digital zoom off and sets the level back to 0; the zoom offset and size values keep
    /// whatever they held.
    /// </summary>
    public void ResetZoomDigital()
    {
        IsDigitalZoom = false;
        CurrentZoomLevel = 0;
    }

    /// <summary>
    /// Start values: Extra stream, native ratio 1.0, PTZ speed 3, Fullscreen aspect, both menu
    /// items on, Ceil position with Original view; the rest keep their defaults (false, 0 or null).
    /// </summary>
    public Visualization()
    {
        StreamType = StreamType.Extra;
        NativeAspectRatio = 1.0;
        PTZMovementSpeedValue = 3;
        AspectRatio = AspectRatio.Fullscreen;
        EnableAudioMenuItem = true;
        EnableBidirectionalMenuItem = true;
        FisheyePosition = FisheyePosition.Ceil;
        FisheyeVisualization = FisheyeVisualization.Original;
    }
}
