/*
 * Protobuf reply with two status flags, a LastIndex long and an array of Item records, each an
 * object Guid, a content-type Guid and raw content bytes.
 */
using System;
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetCurrentEntitySnapshotResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public Item[] Items;

        [ProtoMember(3)]
        public long LastIndex;

        [ProtoMember(4)]
        public bool InvalidUsernameOrPassword;

        [ProtoMember(5)]
        public bool EntityAccessDenied;

        /// <summary>
        /// Item is a separate contract with its own tag numbering starting from 1.
        /// </summary>
        [ProtoContract]
        public sealed class Item
        {
            [ProtoMember(1)]
            public Guid ObjectID;

            [ProtoMember(2)]
            public Guid ContentType;

            [ProtoMember(3)]
            public byte[] Content;
        }
    }
}
