/*
 * Protobuf message with no fields, so it serializes to an empty payload.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetMonthlyRecurringRevenueRequest
    {
    }
}
