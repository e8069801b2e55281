/*
 * Protobuf message of five strings (first and last name, email, subdomain and business name) under
 * tags 1 to 5 in that order.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class CloudEditionSignUpRequest
    {
        [ProtoMember(1)]
        public string FirstName;

        [ProtoMember(2)]
        public string LastName;

        [ProtoMember(3)]
        public string EmailAddress;

        [ProtoMember(4)]
        public string Subdomain;

        [ProtoMember(5)]
        public string BusinessName;
    }
}
