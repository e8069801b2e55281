using System;
using Microsoft.AspNetCore.Http;
using Sentry.Extensibility;

namespace ManagerServer; 

/// <summary>
/// Returning true drops the exception from reporting; only this exact message is dropped, others
/// report.
/// </summary>
public sealed class SentryExceptionFilter : IExceptionFilter {
    public bool Filter(Exception ex) {
        switch (ex) {
            // Matching is by exact message text, so reworded messages will be reported again.
            case BadHttpRequestException bhre when bhre.Message == "Unexpected end of request content.":
                // Stream was probably interrupted by a client, no real server error
                return true;
        }

        return false;
    }
}
