/*
 * Protobuf message of twelve strings: an email, card number, expiry month and year, CardCVC, card
 * name and a six-part card address.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class OrderThemeRequest
    {
        [ProtoMember(1)]
        public string Email;

        [ProtoMember(2)]
        public string CardNumber;

        /// <summary>
        /// Expiry month and year are strings, so this type enforces no numeric range on them.
        /// </summary>
        [ProtoMember(3)]
        public string CardExpiryMonth;

        [ProtoMember(4)]
        public string CardExpiryYear;

        [ProtoMember(5)]
        public string CardCVC;

        [ProtoMember(6)]
        public string CardName;

        [ProtoMember(7)]
        public string CardAddressLine1;

        [ProtoMember(8)]
        public string CardAddressLine2;

        [ProtoMember(9)]
        public string CardAddressCity;

        [ProtoMember(10)]
        public string CardAddressState;

        [ProtoMember(11)]
        public string CardAddressPostcode;

        [ProtoMember(12)]
        public string CardAddressCountry;
    }
}
