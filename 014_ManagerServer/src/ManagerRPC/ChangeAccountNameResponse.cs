/*
 * Protobuf reply with two separate booleans: OK and an invalid-credentials flag.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class ChangeAccountNameResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public bool InvalidUsernameOrPassword;
    }
}
