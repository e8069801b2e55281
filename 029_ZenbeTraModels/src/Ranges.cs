/*
 * Turns the generic ValueContainer for TimeSpan and StreamType into named, non-generic types.
 */
using System;
using ZenbeTra.Models.Enums;

namespace ZenbeTra.Models {

    public class TimespanContainer : ValueContainer<TimeSpan> { }

    public class StreamTypeContainer : ValueContainer<StreamType> { }

}
