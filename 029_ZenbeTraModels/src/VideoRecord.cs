using System;
using System.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Models
{
    /// <summary>
    /// A recording played in a tile (from the device, or a file): its time span, the recorded
    /// parts inside it and the playback state. Speed is an index, 3 being normal speed.
    /// </summary>
    public class VideoRecord : ReactiveObject
    {
        public Channel Channel { get; set; }

        [Reactive] public DateTime StartTime { get; set; }
        [Reactive] public DateTime EndTime { get; set; }
        [Reactive] public DateTime CurrentTime { get; set; }
        [Reactive] public DateTime LabelStartTime { get; set; }
        public DateTime LastResumeTime { get; set; }
        public DateTime? EndLastEvent { get; set; }
        public DateTime? NextStartTime { get; set; }

        /// <summary>Seconds from StartTime to CurrentTime.</summary>
        [Reactive] public double CurrentPosition { get; set; }
        [Reactive] public double CurrentTrackPosition { get; set; }

        /// <summary>The recorded parts, in time order.</summary>
        public RecordPart[] Parts { get; set; } = Array.Empty<RecordPart>();

        public string FilePath { get; set; }
        public bool IsFile { get; set; }

        [Reactive] public int Speed { get; set; } = 3;
        public int LastSpeed { get; set; } = 3;

        [Reactive] public bool IsPlaying { get; set; }
        [Reactive] public bool IsPaused { get; set; }
        [Reactive] public bool IsPlayBackReverse { get; set; }
        [Reactive] public bool IsPlayLoop { get; set; }
        [Reactive] public bool IsPlaybackTimeChanging { get; set; }
        [Reactive] public bool IsDownloading { get; set; }
        [Reactive] public double DownloadProgress { get; set; }
        public bool IsVideoOver { get; set; }
        public bool IsEndFile { get; set; }

        /// <summary>
        /// The time itself when a part of the stream type holds it; else the start of the next part
        /// of that stream type; else the time unchanged (no parts, or none after it).
        /// </summary>
        public DateTime GetNextTimeClosestTo(DateTime time, StreamType streamType)
        {
            var parts = (Parts ?? Array.Empty<RecordPart>())
                .Where(p => p.StreamType == (int)streamType)
                .OrderBy(p => p.StartTime)
                .ToList();

            if (parts.Any(p => p.StartTime <= time && time <= p.EndTime))
                return time;

            var next = parts.FirstOrDefault(p => p.StartTime > time);
            return next?.StartTime ?? time;
        }
    }
}
