/*
 * Access and refresh tokens for one Org, each with its own expiry time, plus a stored IsExpired
 * flag not derived from them.
 */
using System;

namespace TA.DB.Abstractions.Models
{
    public class OrgAuthInfo
    {
        public Guid Id { get; set; }

        public Guid OrgId { get; set; }

        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public DateTime AccessTokenExpTime { get; set; }

        public DateTime RefreshTokenExpTime { get; set; }

        public bool IsExpired { get; set; }

        public virtual Org Org { get; set; }
    }
}
