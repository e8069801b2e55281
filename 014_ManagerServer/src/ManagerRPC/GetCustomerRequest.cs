/*
 * Protobuf message carrying a single customer token string under tag 1.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetCustomerRequest
    {
        [ProtoMember(1)]
        public string CustomerToken;
    }
}
