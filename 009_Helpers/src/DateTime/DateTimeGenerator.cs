using System;

namespace Helpers.DateTime
{
    public static class DateTimeGenerator
    {
        /// <summary>
        /// A random span between minSeconds and maxSeconds, both included; the bounds may come in
        /// either order.
        /// </summary>
        public static TimeSpan GenerateRandomTimeSpanInRange(double minSeconds, double maxSeconds)
        {
            return GenerateRandomTimeSpanInRange(TimeSpan.FromSeconds(minSeconds), TimeSpan.FromSeconds(maxSeconds));
        }

        public static TimeSpan GenerateRandomTimeSpanInRange(TimeSpan min, TimeSpan max)
        {
            if (max < min)
            {
                (min, max) = (max, min);
            }
            long ticks = Random.Shared.NextInt64(min.Ticks, max.Ticks + 1);
            return TimeSpan.FromTicks(ticks);
        }
    }
}
