/*
 * Protobuf message carrying the current email and password with a new password, tags 1 to 3.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class ChangeAccountPasswordRequest
    {
        [ProtoMember(1)]
        public string Email;

        [ProtoMember(2)]
        public string Password;

        [ProtoMember(3)]
        public string NewPassword;
    }
}
