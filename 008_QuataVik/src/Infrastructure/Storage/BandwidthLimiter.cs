namespace QuataVik.Infrastructure.Storage;

/// <summary>Limits transfer speed to a number of bytes per second shared by every transfer.</summary>
public sealed class BandwidthLimiter
{
}
