/*
 * Session state as reported in a snapshot: user, API URL, authentication, and bearer expiry flags
 * that are stored here, not computed.
 */
using System;

namespace API_Shared.DTO.Propojka
{
    public class GetCurrentConfigurationSessionDto
    {
        public Guid? IdUser { get; set; }
        public string ApiCoreUrl { get; set; }
        public bool IsAuthenticated { get; set; }
        public DateTime? BearerExpiresAtUtc { get; set; }
        public bool IsBearerNearExpiry { get; set; }
        public bool IsBearerExpired { get; set; }
    }
}
