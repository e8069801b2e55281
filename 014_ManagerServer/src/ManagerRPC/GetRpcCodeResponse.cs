/*
 * Protobuf reply pairing an OK flag with a Code string.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetRpcCodeResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public string Code;
    }
}
