using Microsoft.EntityFrameworkCore;
using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Repositories;

namespace TA.DB.Repositories
{
    /// <summary>
    /// Adds no members of its own; it exists so IOrgStatRepository resolves to the generic
    /// repository.
    /// </summary>
    public class OrgStatRepository<TContext> : Repository<TContext, OrgStat>, IOrgStatRepository
        where TContext : DbContext
    {
        public OrgStatRepository(TContext context) : base(context)
        {
        }
    }
}
