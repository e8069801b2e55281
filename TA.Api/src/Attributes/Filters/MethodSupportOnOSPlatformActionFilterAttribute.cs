using System;
using System.Runtime.InteropServices;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using TA.Api.Abstractions.Models;

namespace TA.Api.Attributes.Filters
{
    /// <summary>
    /// Lets the action run only on the operating systems set to true; elsewhere it answers 501 with
    /// an <see cref="ErrorDescription"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class MethodSupportOnOSPlatformActionFilterAttribute : ActionFilterAttribute
    {
        public bool Windows { get; set; }
        public bool Linux { get; set; }
        public bool OSX { get; set; }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            if (Windows && RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ||
                Linux && RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ||
                OSX && RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                return;

            context.Result = new ObjectResult(new ErrorDescription
            {
                Message = $"The method is not supported on {RuntimeInformation.OSDescription}"
            }) { StatusCode = StatusCodes.Status501NotImplemented };
        }
    }
}
