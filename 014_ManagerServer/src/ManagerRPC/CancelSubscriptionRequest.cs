/*
 * Protobuf message carrying one customer token string under wire tag 2.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class CancelSubscriptionRequest
    {
        [ProtoMember(2)]
        public string CustomerToken;
    }
}
