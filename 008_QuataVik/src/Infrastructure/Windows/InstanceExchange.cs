/*
 * Pairs an optional reply with a probe result; acknowledged means the probe reached.
 */
namespace QuataVik.Infrastructure.Windows;

public sealed record InstanceExchange(string? Reply, InstanceProbe Probe)
{
    internal bool Acknowledged => Probe == InstanceProbe.Reached;
}
