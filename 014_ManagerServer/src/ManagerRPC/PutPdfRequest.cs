/*
 * Protobuf message pairing a Key string with raw Content bytes.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class PutPdfRequest
    {
        [ProtoMember(1)]
        public string Key;

        [ProtoMember(2)]
        public byte[] Content;
    }
}
