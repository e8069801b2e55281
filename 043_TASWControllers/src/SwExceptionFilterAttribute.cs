using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using TA.Api.Abstractions.Models;
using TA.SW.Abstractions.Exceptions.Crypto;

namespace TA.SW.Controllers;

/// <summary>
/// The layer above the actions that answers their services' exceptions with the codes the routes
/// document: no crypto provider 409, no check library 410, no rights 403, anything else 500; each
/// with an <see cref="ErrorDescription"/>.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class SwExceptionFilterAttribute : ExceptionFilterAttribute
{
    public override void OnException(ExceptionContext context)
    {
        var statusCode = context.Exception switch
        {
            CryptoProviderNotFoundException => StatusCodes.Status409Conflict,
            CpCheckDllNotFoundException => StatusCodes.Status410Gone,
            UnauthorizedAccessException => StatusCodes.Status403Forbidden,
            _ => StatusCodes.Status500InternalServerError
        };
        context.Result = new ObjectResult(new ErrorDescription { Message = context.Exception.Message }) { StatusCode = statusCode };
        context.ExceptionHandled = true;
    }
}
