/*
 * Protobuf message carrying a decimal ProductVersion and a Platform string.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GenerateIdentityRequest
    {
        [ProtoMember(1)]
        public decimal ProductVersion;

        [ProtoMember(2)]
        public string Platform;
    }
}
