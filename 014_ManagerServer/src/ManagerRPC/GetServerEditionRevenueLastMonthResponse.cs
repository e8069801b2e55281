/*
 * Protobuf reply pairing an OK flag with an int Value, tags 1 and 2.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetServerEditionRevenueLastMonthResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public int Value;
    }
}
