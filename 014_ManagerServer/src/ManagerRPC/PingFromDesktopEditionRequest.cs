/*
 * Holds the same two fields as GenerateIdentityRequest, but under tags 2 and 3, after a UUID Guid
 * at tag 1.
 */
using System;
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class PingFromDesktopEditionRequest
    {
        [ProtoMember(1)]
        public Guid UUID;

        [ProtoMember(2)]
        public decimal ProductVersion;

        [ProtoMember(3)]
        public string Platform;
    }
}
