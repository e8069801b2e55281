namespace QuataVik.Services.Abstractions;

/// <summary>Arguments of one S3 watch run.</summary>
public sealed record S3WatchRuntimeRequest
{
}

/// <summary>Arguments of the transport of one S3 watch.</summary>
public sealed record S3WatchTransportRequest
{
}
