/*
 * Immutable record holding a width, height and baud rate, compared by value.
 */
namespace ZenbeTra.Services.Device
{
    public record NetworkStats(int Width, int Height, long BaudRate);
}
