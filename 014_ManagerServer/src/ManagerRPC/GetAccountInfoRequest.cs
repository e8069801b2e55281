/*
 * Protobuf message carrying only email and password credentials, tags 1 and 2.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetAccountInfoRequest
    {
        [ProtoMember(1)]
        public string Email;

        [ProtoMember(2)]
        public string Password;
    }
}
