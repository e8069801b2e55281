/*
 * Reads the retry count and the delay settings, each with a default. It then derives the largest
 * delay of an evenly growing delay series.
 */
using Microsoft.Extensions.Configuration;
using System;
using TA.OS.Abstractions.Interfaces.Configs;

namespace TA.OS.Configs
{
    /// <summary>
    /// Retry api operations configuration.
    /// </summary>
    public class RetryOSApiOperation : IRetryOSApiOperation
    {
        public RetryOSApiOperation(IConfigurationSection configurationSection)
        {
            var config = configurationSection.GetSection("RetryOSApiOperation");
            Count = config.GetValue("Count", 10);

            FirstDelay = config.GetValue("FirstDelay", TimeSpan.FromSeconds(2));
            CommonDifferenceOfDelays = config.GetValue("CommonDifferenceOfDelays", TimeSpan.FromSeconds(2));
            // MaxDelay is the last term of the series FirstDelay, FirstDelay + step, and so on;
            // with the defaults it is (10 - 1) * 2s + 2s = 20s. The cast selects TimeSpan's
            // multiply-by-double operator.
            MaxDelay = ((double)Count - 1) * CommonDifferenceOfDelays + FirstDelay;
        }

        public int Count { get; private set; }

        public TimeSpan FirstDelay { get; private set; }

        public TimeSpan CommonDifferenceOfDelays { get; private set; }

        public TimeSpan MaxDelay { get; private set; }
    }
}
