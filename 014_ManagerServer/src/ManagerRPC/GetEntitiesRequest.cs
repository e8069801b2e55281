/*
 * Carries email and password credentials plus an IsExport boolean as protobuf tags 1 to 3.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetEntitiesRequest
    {
        [ProtoMember(1)]
        public string Email;

        [ProtoMember(2)]
        public string Password;

        [ProtoMember(3)]
        public bool IsExport;
    }
}
