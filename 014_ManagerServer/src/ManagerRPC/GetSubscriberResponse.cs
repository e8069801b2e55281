/*
 * Protobuf reply with an OK flag and five strings (email, plan, first name, last name and business
 * name) under tags 2 to 6.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetSubscriberResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public string Email;

        [ProtoMember(3)]
        public string Plan;

        [ProtoMember(4)]
        public string FirstName;

        [ProtoMember(5)]
        public string LastName;

        [ProtoMember(6)]
        public string BusinessName;
    }
}
