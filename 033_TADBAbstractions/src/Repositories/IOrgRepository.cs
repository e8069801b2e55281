/*
 * Adds a searchString-based Org query returning IQueryable, so callers can compose further.
 */
using System;
using System.Linq;

using TA.DB.Abstractions.Models;

namespace TA.DB.Abstractions.Repositories
{
    public interface IOrgRepository : IRepository<Org>, IDisposable
    {
        IQueryable<Org> GetAll(string searchString);
    }
}
