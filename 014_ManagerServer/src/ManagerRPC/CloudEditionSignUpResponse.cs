/*
 * Protobuf reply pairing an OK flag with an Error string.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class CloudEditionSignUpResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public string Error;
    }
}
