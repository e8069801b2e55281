/*
 * Protobuf message carrying a single Key string under tag 1.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetHtmlRequest
    {
        [ProtoMember(1)]
        public string Key;
    }
}
