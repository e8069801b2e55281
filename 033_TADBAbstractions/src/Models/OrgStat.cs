/*
 * Per-organization counter row; SuccessCount is a plain int starting at zero.
 */
using System;

namespace TA.DB.Abstractions.Models
{
    public class OrgStat
    {
        public Guid Id { get; set; }

        public Guid OrgId { get; set; }

        public int SuccessCount { get; set; }

        public virtual Org Org { get; set; }
    }
}
