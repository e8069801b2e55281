/*
 * Uses the first seven fields and tags of SendEmailRequest, with an Html string at tag 8 in place
 * of the attachment bytes, followed by UseCustomSmtpServer and host, port, SSL and credential
 * fields.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class SendHtmlAsPdfRequest
    {
        [ProtoMember(1)]
        public string From;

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
        public string Html;

        [ProtoMember(9)]
        public bool UseCustomSmtpServer;

        [ProtoMember(10)]
        public string Host;

        /// <summary>
        /// Port is nullable, so it can be left unset while the other server fields are sent.
        /// </summary>
        [ProtoMember(11)]
        public int? Port;

        [ProtoMember(12)]
        public bool UseSSL;

        [ProtoMember(13)]
        public bool RequiresCustomAuthentication;

        [ProtoMember(14)]
        public string Username;

        [ProtoMember(15)]
        public string Password;
    }
}
