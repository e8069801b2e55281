/*
 * Protobuf message carrying a single Html string under tag 1.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class PostHtmlRequest
    {
        [ProtoMember(1)]
        public string Html;
    }
}
