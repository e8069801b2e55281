/*
 * Error body holding a code, an id and a text, where the Error field is written to JSON as the
 * enum member's name rather than its number.
 */
using System;
using System.Text.Json.Serialization;

namespace TxCollector.Common.Errors.Models
{
    public class GeneralInternalError
    {
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public TxCollectorErrors Error { get; set; }
        public int ErrorCode { get; set; }
        public Guid ErrorId { get; set; }
        public string ErrorText { get; set; }
    }
}
