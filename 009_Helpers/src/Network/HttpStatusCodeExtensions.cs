using System.Net;

namespace Helpers.Network
{
    public static class HttpStatusCodeExtensions
    {
        /// <summary>
        /// 401 and 403: the caller is not signed in or not allowed.
        /// </summary>
        public static bool IsAuthError(this HttpStatusCode code)
        {
            return code == HttpStatusCode.Unauthorized || code == HttpStatusCode.Forbidden;
        }

        /// <summary>
        /// 2xx.
        /// </summary>
        public static bool IsGoodHttpCode(this HttpStatusCode code)
        {
            return (int)code >= 200 && (int)code <= 299;
        }

        /// <summary>
        /// 4xx.
        /// </summary>
        public static bool IsClientError(this HttpStatusCode code)
        {
            return (int)code >= 400 && (int)code <= 499;
        }

        /// <summary>
        /// 5xx.
        /// </summary>
        public static bool IsServerError(this HttpStatusCode code)
        {
            return (int)code >= 500 && (int)code <= 599;
        }
    }
}
