/*
 * Protobuf reply pairing an OK flag with an Error string, tags 1 and 2.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class UpdateCreditCardDetailsResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public string Error;
    }
}
