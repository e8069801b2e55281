/*
 * Protobuf reply with OK plus name, email, creation time and pin token.
 */
using System;
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetCloudSiteResponse
    {
        [ProtoMember(1)]
        public bool OK;

        /// <summary>
        /// Tag 2 is not used here; the remaining tags run 3 to 6.
        /// </summary>
        [ProtoMember(3)]
        public string Name;

        [ProtoMember(4)]
        public string Email;

        [ProtoMember(5)]
        public DateTime Created;

        [ProtoMember(6)]
        public string PinToken;
    }
}
