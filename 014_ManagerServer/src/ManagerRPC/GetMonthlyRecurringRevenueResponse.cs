/*
 * Protobuf reply pairing an OK flag with an int MRR value.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetMonthlyRecurringRevenueResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public int MRR;
    }
}
