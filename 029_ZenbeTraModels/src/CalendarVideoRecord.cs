using System;
using System.Collections.Generic;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Models
{
    /// <summary>
    /// The days of a period (a month) on which a channel has recordings of a stream type.
    /// </summary>
    public class CalendarVideoRecord
    {
        public Channel Channel { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public StreamType StreamType { get; set; }
        public List<DateTime> Dates { get; set; } = new();
    }
}
