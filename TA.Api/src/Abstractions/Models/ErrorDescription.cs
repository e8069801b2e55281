namespace TA.Api.Abstractions.Models
{
    /// <summary>
    /// Body of an error answer of the agent's HTTP API.
    /// </summary>
    public class ErrorDescription
    {
        public string Message { get; set; }
    }
}
