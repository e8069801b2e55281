namespace NorraLia.Domain
{
    /// <summary>A consignor signed in at a store; the account store keeps these as JSON.</summary>
    public class ConsignorAccount
    {
        public string Store { get; set; }
        public string AssignedId { get; set; }
        /// <summary>The token the web service gave at sign-in (sent as X-Consignor-Auth).</summary>
        public string Auth { get; set; }
    }
}
