/*
 * Protobuf reply pairing an OK flag with an int Count.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetSubscribersResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public int Count;
    }
}
