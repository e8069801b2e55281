/*
 * Carries the Guid of the organization that was not found in OrgId, alongside the message.
 */
using System;

namespace TA.SW.Abstractions.Exceptions.Base
{
    public class OrgNotFoundException : Exception
    {
        public Guid OrgId { get; set; }

        public OrgNotFoundException(string message, Guid orgId) : base(message)
        {
            OrgId = orgId;
        }
    }
}
