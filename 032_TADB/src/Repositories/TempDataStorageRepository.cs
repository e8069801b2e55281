/*
 * Looks up a temporary stored value by exact key and returns null when no row has that key.
 */
using Microsoft.EntityFrameworkCore;
using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Repositories;

namespace TA.DB.Repositories
{
    public class TempDataStorageRepository<TContext> : Repository<TContext, TempDataStorage>,
        ITempDataStorageRepository
        where TContext : DbContext
    {
        public TempDataStorageRepository(TContext context) : base(context)
        {
        }

        public TempDataStorage? FirstOrDefaultByKey(string key)
        {
            // This goes through the no-tracking FirstOrDefault, so changes to the result need
            // Update and a save.
            return FirstOrDefault(q => q.Key == key);
        }
    }
}
