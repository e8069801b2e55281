/*
 * Protobuf reply with OK, an Error string and a CustomerToken like the one several requests carry.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class SubscribeResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public string CustomerToken;

        [ProtoMember(3)]
        public string Error;
    }
}
