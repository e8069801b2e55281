/*
 * Protobuf reply with an OK flag and an array of Item records, each with a title, post, view and
 * like counts, an int ID and a Slug.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetLatestForumActivityResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public Item[] Items;

        /// <summary>
        /// Item has its own tag numbering, separate from the outer message.
        /// </summary>
        [ProtoContract]
        public sealed class Item
        {
            [ProtoMember(1)]
            public string Title;

            [ProtoMember(2)]
            public int Posts;

            [ProtoMember(3)]
            public int Views;

            [ProtoMember(4)]
            public int Likes;

            [ProtoMember(5)]
            public int ID;

            [ProtoMember(6)]
            public string Slug;
        }
    }
}
