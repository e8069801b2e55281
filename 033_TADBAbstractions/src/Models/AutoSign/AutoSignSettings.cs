/*
 * Joins one Org to one Cert via OrgId and CertId; both Org and Cert point back to a single
 * AutoSignSettings.
 */
using System;

namespace TA.DB.Abstractions.Models.AutoSign
{
    public class AutoSignSettings
    {
        public Guid Id { get; set; }

        public Guid CertId { get; set; }

        public Guid OrgId { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsTokenExpired { get; set; }

        public DateTime DateOfAdd { get; set; }

        public virtual Org Org { get; set; }

        public virtual Cert Cert { get; set; }
    }
}
