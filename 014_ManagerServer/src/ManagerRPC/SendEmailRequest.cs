/*
 * Protobuf message for one email: sender, To, Cc and Bcc arrays, subject, body, a named byte
 * attachment and an IsBodyHtml flag.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class SendEmailRequest
    {
        [ProtoMember(1)]
        public string From;

        /// <summary>
        /// These are repeated fields, so an empty array and null encode identically.
        /// </summary>
        [ProtoMember(2)]
        public string[] To;

        [ProtoMember(3)]
        public string[] Cc;

        [ProtoMember(4)]
        public string[] Bcc;

        [ProtoMember(5)]
        public string Subject;

        [ProtoMember(6)]
        public string Body;

        [ProtoMember(7)]
        public string Filename;

        [ProtoMember(8)]
        public byte[] Attachment;

        [ProtoMember(9)]
        public bool IsBodyHtml;
    }
}
