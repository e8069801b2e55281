using System;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Context for current configuration request processing.
/// Contains the required information about processing of current client configuration.
/// </summary>
/// <param name="RequestId">Unique identifier of the configuration request.</param>
/// <param name="CompleteRequestEp">Complete revised request endpoint.</param>
internal sealed record CurrentConfigurationRequestContext(Guid RequestId, string CompleteRequestEp);
