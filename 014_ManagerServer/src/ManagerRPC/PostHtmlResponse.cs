/*
 * Protobuf reply with an OK flag, a Key string and a TooBig flag.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class PostHtmlResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public string Key;

        [ProtoMember(3)]
        public bool TooBig;
    }
}
