/*
 * Holds an effect rendered ahead of time: a frame count, the interval between frames, and a color
 * list for each frame with one byte per RGBW channel.
 */
using System.Collections.Generic;

namespace LandeRix.Rendering
{
    public class CompiledEffectData
    {
        public int FrameCount { get; set; }
        public int FrameInterval { get; set; }
        public List<List<TempColor>> Frames { get; set; }
    }

    public class TempColor
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public byte W { get; set; }
    }
}
