/*
 * Protobuf reply with an OK flag and a nullable UUID Guid that can be absent.
 */
using System;
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GenerateIdentityResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public Guid? UUID;
    }
}
