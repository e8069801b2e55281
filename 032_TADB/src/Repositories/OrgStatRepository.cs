/*
 * Keeps per-organisation success counters. Changes are only tracked here and are written when
 * SaveChanges runs on the shared context.
 */
using Microsoft.EntityFrameworkCore;
using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Repositories;

namespace TA.DB.Repositories
{
    public class OrgStatRepository<TContext> : Repository<TContext, OrgStat>, IOrgStatRepository
        where TContext : DbContext
    {
        public OrgStatRepository(TContext context) : base(context)
        {
        }

        /// <summary>
        /// Adds one to the organisation's counter, making its row on the first success.
        /// </summary>
        public void IncrementSuccess(Guid orgId)
        {
            // The query is tracked, so the increment below is recorded by the change tracker and
            // written on save.
            var stat = DbSet.FirstOrDefault(q => q.OrgId == orgId);
            if (stat == null)
            {
                // The new row starts at one because it counts this first success.
                DbSet.Add(new OrgStat { Id = Guid.NewGuid(), OrgId = orgId, SuccessCount = 1 });
                return;
            }

            stat.SuccessCount++;
        }

        public void ResetAll()
        {
            // Loads every stat row into tracking and zeroes it; nothing reaches the database until
            // the context is saved.
            foreach (var stat in DbSet)
            {
                stat.SuccessCount = 0;
            }
        }
    }
}
