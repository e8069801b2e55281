/*
 * Treats two Site objects as equal when they have the same runtime type and the same Domain, so
 * duplicates collapse in sets or dictionaries.
 */
using System;
using System.Collections.Generic;
using TA.SW.Abstractions.Models.TrustedSites;

namespace TA.SW.Abstractions.Comparers.TrustedSites
{
    public class SiteComparer : IEqualityComparer<Site>
    {
        public bool Equals(Site x, Site y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            if (x.GetType() != y.GetType()) return false;
            return x.Domain == y.Domain;
        }

        /// <summary>
        /// Hashes only Domain, which keeps it consistent with Equals; a null obj throws on the
        /// Domain access.
        /// </summary>
        public int GetHashCode(Site obj) => HashCode.Combine(obj.Domain);
    }
}
