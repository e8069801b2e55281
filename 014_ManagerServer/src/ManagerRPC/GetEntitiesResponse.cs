/*
 * Protobuf reply with OK and invalid-credentials flags and an array of Item records, each an
 * entity Guid, name, IsOwner flag and SharedBy string.
 */
using System;
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetEntitiesResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public bool InvalidUsernameOrPassword;

        [ProtoMember(3)]
        public Item[] Items;

        /// <summary>
        /// Item carries its own tag numbering, separate from the outer message.
        /// </summary>
        [ProtoContract]
        public sealed class Item
        {
            [ProtoMember(1)]
            public Guid EntityID;

            [ProtoMember(2)]
            public string Name;

            [ProtoMember(3)]
            public bool IsOwner;

            [ProtoMember(4)]
            public string SharedBy;
        }
    }
}
