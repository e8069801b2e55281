namespace QuataVik.Services.Abstractions;

/// <summary>What to start through <see cref="IProcessRunner"/>.</summary>
public sealed record ProcessStartRequest
{
}

/// <summary>How a start through <see cref="IProcessRunner"/> ended.</summary>
public sealed record ProcessStartResult
{
}
