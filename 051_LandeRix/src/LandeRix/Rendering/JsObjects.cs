/*
 * Host objects exposed to a ClearScript engine, where ScriptMember sets the exact names scripts
 * use. JsLed carries one LED's index and position to a script. JsAnimationResult collects the
 * frames a script pushes through addFrame and reports each new count through an event.
 */
using Microsoft.ClearScript;
using System.Collections.Generic;

namespace LandeRix.Rendering
{
    public class JsLed
    {
        [ScriptMember("index")] public int Index { get; set; }
        [ScriptMember("x")] public double X { get; set; }
        [ScriptMember("y")] public double Y { get; set; }
        [ScriptMember("z")] public double Z { get; set; }

        public JsLed(int index, double x, double y, double z)
        {
            Index = index;
            X = x;
            Y = y;
            Z = z;
        }
    }

    public class JsAnimationResult
    {
        [ScriptMember("frameInterval")] public int FrameInterval { get; set; }
        /// <summary>
        /// Frames keeps script values as the engine hands them over, without any conversion.
        /// </summary>
        [ScriptMember("frames")] public List<object> Frames { get; set; }
        [ScriptMember("title")] public string Title { get; set; }
        [ScriptMember("UUID")] public string UUID { get; set; }
        [ScriptMember("settings")] public object Settings { get; set; }
        [ScriptMember("PresetID")] public object PresetID { get; set; }
        [ScriptMember("isLayoutIndependent")] public bool IsLayoutIndependent { get; set; }
        [ScriptMember("incompatibleLayouts")] public object IncompatibleLayouts { get; set; }
        [ScriptMember("compatibleLayouts")] public object CompatibleLayouts { get; set; }
        [ScriptMember("compatibleProfiles")] public object CompatibleProfiles { get; set; }
        [ScriptMember("loopingStyle")] public object LoopingStyle { get; set; }
        [ScriptMember("micFiltersJSON")] public object MicFiltersJSON { get; set; }

        /// <summary>
        /// Handlers receive the count after the append, so the first frame reports 1.
        /// </summary>
        public event System.Action<int> OnFrameAdded;

        public JsAnimationResult(int interval)
        {
            FrameInterval = interval;
            // Frames starts as an empty list so AddFrame can append without a null check.
            Frames = new List<object>();
        }

        [ScriptMember("addFrame")]
        public void AddFrame(object frame)
        {
            Frames.Add(frame);
            // The null-conditional call skips the event when no handler is attached.
            OnFrameAdded?.Invoke(Frames.Count);
        }
    }
}
