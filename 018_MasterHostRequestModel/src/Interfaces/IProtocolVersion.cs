/*
 * Lets callers read a request's protocol version without knowing its concrete request type.
 */
namespace MasterHost.RequestModel.Interfaces
{
    public interface IProtocolVersion
    {
        int ProtocolVersion { get; }
    }
}
