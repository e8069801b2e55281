/*
 * Protobuf reply of four independent boolean flags, OK plus three named outcomes, each under its
 * own tag from 1 to 4.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class ChangeAccountEmailResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public bool InvalidUsernameOrPassword;

        [ProtoMember(3)]
        public bool EmailAddressInUse;

        [ProtoMember(4)]
        public bool EmailAddressNotValid;
    }
}
