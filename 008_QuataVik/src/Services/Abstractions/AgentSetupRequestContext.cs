using System;

namespace QuataVik.Services.Abstractions;

/// <summary>
/// Context for agent setup request processing.
/// Contains the required information about setup request and processing.
/// </summary>
/// <param name="RequestId">Unique identifier of the setup request.</param>
/// <param name="CompleteRequestEp">Complete revised request endpoint.</param>
internal sealed record AgentSetupRequestContext(Guid RequestId, string CompleteRequestEp);
