/*
 * Protobuf reply holding a single boolean OK flag under tag 1.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class SendHtmlAsPdfResponse
    {
        [ProtoMember(1)]
        public bool OK;
    }
}
