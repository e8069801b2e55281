/*
 * Holds one nullable zoom value in a single shared static instance, so any code can store it with
 * SetZoom and read it back with GetZoom.
 */
using Avalonia.Controls;
namespace ZenbeTra.Controls.ExportRecording
{
    internal sealed class ExportRecordingControlService
    {
        private double? _zoom;

        internal void SetZoom(double? zoom)
        {
            _zoom = zoom;
        }

        internal double? GetZoom()
        {
            return _zoom;
        }

        public static ExportRecordingControlService Instance { get; } = new ExportRecordingControlService();
    }
}
