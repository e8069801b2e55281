/*
 * Protobuf message carrying Site and CustomerToken strings under tags 1 and 2.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetSubscriberRequest
    {
        [ProtoMember(1)]
        public string Site;

        [ProtoMember(2)]
        public string CustomerToken;
    }
}
