/*
 * Plain outcome record holding Erro, a native-sized LoginId, message and success flag.
 */
namespace ZenbeTra.Models.Results;

public class DeviceResult
{
    public int Erro { get; set; }
    public nint LoginId { get; set; }
    public string Message { get; set; }
    public bool IsSuccess { get; set; }
}
