/*
 * Protobuf reply with an OK flag and card details: email, Last4, name, expiry month and year as
 * strings, brand and currency.
 */
using System;
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class GetCustomerResponse
    {
        [ProtoMember(1)]
        public bool OK;

        [ProtoMember(2)]
        public string Email;

        [ProtoMember(3)]
        public string Last4;

        [ProtoMember(4)]
        public string Name;

        [ProtoMember(5)]
        public string ExpirationMonth;

        [ProtoMember(6)]
        public string ExpirationYear;

        /// <summary>
        /// UpcomingDate and UpcomingTotal are nullable, so either can be missing from the reply.
        /// </summary>
        [ProtoMember(7)]
        public DateTime? UpcomingDate;

        [ProtoMember(8)]
        public string Brand;

        [ProtoMember(9)]
        public int? UpcomingTotal;

        [ProtoMember(10)]
        public string Currency;
    }
}
