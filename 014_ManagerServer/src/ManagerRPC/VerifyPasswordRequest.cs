/*
 * Protobuf message carrying a single Password string under tag 1.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class VerifyPasswordRequest
    {
        [ProtoMember(1)]
        public string Password;
    }
}
