/*
 * Protobuf message carrying a SecretToken Guid and a Name string, tags 1 and 2.
 */
using System;
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetCloudSiteRequest
    {
        [ProtoMember(1)]
        public Guid SecretToken;

        [ProtoMember(2)]
        public string Name;
    }
}
