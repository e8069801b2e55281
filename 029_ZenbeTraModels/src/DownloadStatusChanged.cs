using System.Collections.Generic;

namespace ZenbeTra.Models
{
    /// <summary>Types of the lists the controls receive (PTZControl's speed list).</summary>
    public class DownloadStatusChanged
    {
        /// <summary>The items a query gave back, as a list a ComboBox shows.</summary>
        public class DownloadResult<T> : List<T>
        {
        }

        /// <summary>One PTZ speed the device offers.</summary>
        public class SpeedItemList
        {
            public int Speed { get; set; }

            public override string ToString() => Speed.ToString();
        }
    }
}
