using System;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace ZenbeTra.Models
{
    /// <summary>
    /// The channel a grid tile shows and the SDK ports of its stream.
    /// </summary>
    public class ComponentConnection : ReactiveObject
    {
        [Reactive] public Channel Channel { get; set; }

        /// <summary>Port of the play SDK that renders the stream.</summary>
        [Reactive] public int SDKPort { get; set; }

        /// <summary>Port of the player window, when the stream is shown in one.</summary>
        public int PlayerPort { get; set; }

        [Reactive] public bool IsConnected { get; set; }

        /// <summary>True while the tile is kept for a connection that is being opened.</summary>
        public bool Reserved { get; set; }

        /// <summary>When the channel was placed; DateTime.MaxValue while no channel is.</summary>
        public DateTime ConnectionTime { get; set; } = DateTime.MaxValue;
    }
}
