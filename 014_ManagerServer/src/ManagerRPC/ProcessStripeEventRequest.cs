/*
 * Protobuf message carrying a single Json string under tag 1.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class ProcessStripeEventRequest
    {
        [ProtoMember(1)]
        public string Json;
    }
}
