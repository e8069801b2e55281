/*
 * Plain outcome record for a channel: channel and grid index, Erro code, message and success flag.
 */
namespace ZenbeTra.Models.Results;

public class ChannelResult
{
    public int Erro { get; set; }
    public int ChannelId { get; set; }
    public int GridIndex { get; set; }
    public string Message { get; set; }
    public bool IsSuccess { get; set; }
}
