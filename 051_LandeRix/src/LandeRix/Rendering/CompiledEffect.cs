/*
 * Maps a rendered effect to JSON: a list of frames, each a list of RGBW integer colors, plus a
 * frame count, a frame interval and an untyped mic filter value.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LandeRix.Rendering
{
    public class CompiledEffect
    {
        [JsonProperty("frames")]
        public List<List<RenderingColor>> Frames { get; set; } = new List<List<RenderingColor>>();
        [JsonProperty("frameCount")]
        public int FrameCount { get; set; }
        [JsonProperty("frameInterval")]
        public double FrameInterval { get; set; }

        /// <summary>
        /// Typed as object, so Newtonsoft.Json keeps whatever JSON shape arrives.
        /// </summary>
        [JsonProperty("micFilters")]
        public object MicFilters { get; set; }
    }
    public class RenderingColor
    {
        [JsonProperty("r")]
        public int R { get; set; }
        [JsonProperty("g")]
        public int G { get; set; }
        [JsonProperty("b")]
        public int B { get; set; }

        [JsonProperty("w")]
        public int W { get; set; }
    }
}
