/*
 * Response model that adds an optional ImportStatusApiResponse payload to the status and raw
 * server text that CommonResponse keeps.
 */
using TA.OS.AutoImport.Abstractions.Enums;
using TA.OS.AutoImport.Abstractions.Models.Responses;

namespace TA.OS.AutoImport.Abstractions.Models.Responses
{
    public class ImportStatusResponse : CommonResponse
    {
        public ImportStatusResponse(
            ImportStatusApiResponse statusInfo, 
            ResponseStatus status,
            string serverResponse) : base (status, serverResponse)
        {
            StatusInfo = statusInfo;
        }
       
        /// <summary>
        /// Used when no status details are available; StatusInfo then keeps its default value.
        /// </summary>
        public ImportStatusResponse(ResponseStatus status, string serverResponse) : 
            base(status, serverResponse)
        {}

        /// <summary>
        /// Get-only, so it can be set only through the first constructor.
        /// </summary>
        public ImportStatusApiResponse StatusInfo { get; }
    }
}
