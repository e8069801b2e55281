/*
 * Protobuf reply with OK and NotFound flags plus a Ticks long, tags 1 to 3.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetEmailTrackingBeaconResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public bool NotFound;

        [ProtoMember(3)]
        public long Ticks;
    }
}
