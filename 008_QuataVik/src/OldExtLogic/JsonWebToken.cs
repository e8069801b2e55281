/*
 * Carries a bearer token and a refresh token with their expirations, plus an optional active flag.
 */
using System;

namespace QuataVik.OldExtLogic
{
    public class JsonWebToken
    {
        public string BearerToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime? RefreshExpiration { get; set; }
        public DateTime BearerExpiration { get; set; }
        public bool? Active { get; set; }
    }
}
