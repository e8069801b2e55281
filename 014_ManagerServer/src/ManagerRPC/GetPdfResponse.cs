/*
 * Protobuf reply pairing an OK flag with raw Content bytes.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetPdfResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public byte[] Content;
    }
}
