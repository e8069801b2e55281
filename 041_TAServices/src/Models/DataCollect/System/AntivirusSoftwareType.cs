/*
 * A set of boolean flags, one for each protection category a product covers, nested under typeOf
 * in AntivirusInfo. Several flags can be true at once.
 */
using System.Text.Json.Serialization;

namespace TA.Services.Models.DataCollect.System
{
    public class AntivirusSoftwareType
    {
        [JsonPropertyName("firewall")] 
        public bool Firewall { get; set; }

        [JsonPropertyName("antivirus")]
        public bool Antivirus { get; set; }

        [JsonPropertyName("antispyware")]
        public bool Antispyware { get; set; }

        [JsonPropertyName("internetSettings")]
        public bool InternetSettings { get; set; }

        /// <summary>
        /// Контроль учетных записей пользователей.
        /// </summary>
        [JsonPropertyName("userAccountControl")]
        public bool UserAccountControl { get; set; }
    }
}
