using System;

namespace Manager.Model
{
    /// <summary>The licence of this server, in the application's store (Guid.Empty) under
    /// Serialization.License: a free trial from Timestamp until billing marks it paid.</summary>
    public sealed class License : Object
    {
        public bool IsTrial;
        public bool IsDelinquent;
        public DateTime Timestamp;
        public string CustomerToken;
        /// <summary>A delinquent licence whose card was just updated is let through until then.</summary>
        public DateTime? SuppressDelinquentUntil;
    }
}
