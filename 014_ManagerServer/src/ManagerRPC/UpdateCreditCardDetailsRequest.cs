/*
 * Protobuf message with a CustomerToken, an email and the eleven card fields of OrderThemeRequest,
 * here under tags 3 to 13.
 */
using ProtoBuf;

namespace ManagerRPC
{
    [ProtoContract]
    public sealed class UpdateCreditCardDetailsRequest
    {
        [ProtoMember(1)]
        public string CustomerToken;

        [ProtoMember(2)]
        public string Email;

        /// <summary>
        /// Tags 3 to 13 match SubscribeRequest's card tags, though the first two fields differ.
        /// </summary>
        [ProtoMember(3)]
        public string CardNumber;

        [ProtoMember(4)]
        public string CardExpiryMonth;

        [ProtoMember(5)]
        public string CardExpiryYear;

        [ProtoMember(6)]
        public string CardCVC;

        [ProtoMember(7)]
        public string CardName;

        [ProtoMember(8)]
        public string CardAddressLine1;

        [ProtoMember(9)]
        public string CardAddressLine2;

        [ProtoMember(10)]
        public string CardAddressCity;

        [ProtoMember(11)]
        public string CardAddressState;

        [ProtoMember(12)]
        public string CardAddressPostcode;

        [ProtoMember(13)]
        public string CardAddressCountry;
    }
}
