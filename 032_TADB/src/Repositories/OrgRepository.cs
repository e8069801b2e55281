/*
 * Returns a deferred LIKE query for organisations whose search string contains the lower-cased
 * input.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Repositories;

namespace TA.DB.Repositories
{
    public class OrgRepository<TContext> : Repository<TContext, Org>, IOrgRepository where TContext : DbContext
    {
        public OrgRepository(TContext context) : base(context)
        {
        }

        public IQueryable<Org> GetAll(string searchString)
        {
            // Null is rejected. An empty string gives the pattern "%%", which matches every
            // organisation whose SearchString is not null.
            if (searchString == null)
            {
                throw new ArgumentNullException(nameof(searchString));
            }

            var searchPattern = searchString.ToLower();

            return Context
                .Set<Org>()
                .Where(q => EF.Functions.Like(q.SearchString, $"%{searchPattern}%"));
        }
    }
}
