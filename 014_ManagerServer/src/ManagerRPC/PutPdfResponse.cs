/*
 * Protobuf reply with separate OK and Timeout boolean flags.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class PutPdfResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public bool Timeout;
    }
}
