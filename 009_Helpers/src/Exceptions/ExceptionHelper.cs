using System;
using System.Collections.Generic;

namespace Helpers.Exceptions
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// The message of the exception followed by those of its inner exceptions, outermost first,
        /// joined by " ---> ".
        /// </summary>
        public static string GetAllInnerExceptionMessage(this Exception ex)
        {
            var messages = new List<string>();
            for (Exception current = ex; current != null; current = current.InnerException)
            {
                messages.Add(current.Message);
            }
            return string.Join(" ---> ", messages);
        }
    }
}
