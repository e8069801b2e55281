/*
 * Carries email and password credentials plus an EntityID Guid as protobuf tags 1 to 3.
 */
using System;
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetCurrentEntitySnapshotRequest
    {
        [ProtoMember(1)]
        public string Email;

        [ProtoMember(2)]
        public string Password;

        [ProtoMember(3)]
        public Guid EntityID;
    }
}
