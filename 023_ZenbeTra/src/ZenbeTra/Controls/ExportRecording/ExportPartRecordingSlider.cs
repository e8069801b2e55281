using Avalonia.Controls;

namespace ZenbeTra.Controls.ExportRecording;

/// <summary>
/// The export period's range slider (its style is ExportPartRecordingSlider.axaml);
/// ExportRecordingControl registers its pointer and button flags on it.
/// </summary>
public class ExportPartRecordingSlider : RangeSlider.Avalonia.Controls.RangeSlider
{
}

/// <summary>State of the preview frame shown over a thumb of the export slider.</summary>
public enum ExportRecordPreviewStatus
{
    None,
    Loading,
    Loaded,
    Failed
}
