/*
 * Carries email and password credentials plus a Name string as protobuf tags 1 to 3.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class CreateEntityRequest
    {
        [ProtoMember(1)]
        public string Email;

        [ProtoMember(2)]
        public string Password;

        [ProtoMember(3)]
        public string Name;
    }
}
