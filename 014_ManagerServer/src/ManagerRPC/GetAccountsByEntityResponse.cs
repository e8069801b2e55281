/*
 * Protobuf reply holding three status flags and an array of Item records with account Guid, name
 * and email.
 */
using System;
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetAccountsByEntityResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public bool InvalidUsernameOrPassword;

        [ProtoMember(3)]
        public bool AccessDenied;

        [ProtoMember(4)]
        public Item[] Items;

        /// <summary>
        /// Item is its own contract, so its tags restart at 1 independently.
        /// </summary>
        [ProtoContract]
        public sealed class Item
        {
            [ProtoMember(1)]
            public Guid AccountID;

            [ProtoMember(2)]
            public string Name;

            [ProtoMember(3)]
            public string Email;
        }
    }
}
