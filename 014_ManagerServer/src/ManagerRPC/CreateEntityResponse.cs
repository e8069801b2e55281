/*
 * Protobuf reply with an OK flag, an EntityID Guid and an invalid-credentials flag, tags 1 to 3.
 */
using System;
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class CreateEntityResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public Guid EntityID;

        [ProtoMember(3)]
        public bool InvalidUsernameOrPassword;
    }
}
