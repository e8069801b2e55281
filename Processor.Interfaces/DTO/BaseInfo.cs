namespace Processor.Interfaces.DTO.BaseInfo;

/// <summary>
/// What every request carries: its method name and how the certificate it names is searched and checked.
/// </summary>
public class MinimalInputUniversalObjectDto
{
    public string MethodName { get; set; }
    public bool CheckChain { get; set; }
    public bool CheckCrl { get; set; }
    public bool CheckTimeValidity { get; set; }
    /// <summary>The certificate store; "My" (personal) when the request names none.</summary>
    public string? StoreName { get; set; } = "My";
}
