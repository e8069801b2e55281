/*
 * Adds FirstOrDefaultByKey, a lookup of TempDataStorage entries by their string Key.
 */
using System;

using TA.DB.Abstractions.Models;

namespace TA.DB.Abstractions.Repositories
{
    public interface ITempDataStorageRepository : IRepository<TempDataStorage>, IDisposable
    {
        TempDataStorage FirstOrDefaultByKey(string key);
    }
}
