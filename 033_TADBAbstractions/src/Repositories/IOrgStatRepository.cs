/*
 * Adds IncrementSuccess by orgId and ResetAll to the generic OrgStat repository.
 */
using System;

using TA.DB.Abstractions.Models;

namespace TA.DB.Abstractions.Repositories
{
    public interface IOrgStatRepository : IRepository<OrgStat>, IDisposable
    {
        void IncrementSuccess(Guid orgId);

        void ResetAll();
    }
}
