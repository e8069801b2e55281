/*
 * Protobuf message carrying one SecretToken Guid under tag 1.
 */
using System;
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetSubscribersRequest
    {
        [ProtoMember(1)]
        public Guid SecretToken;
    }
}
