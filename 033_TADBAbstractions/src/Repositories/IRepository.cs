/*
 * Generic data-access contract shared by the repositories here: queries return IQueryable, Find
 * takes one or more key values, and Insert, Update and Delete are separate from Save.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace TA.DB.Abstractions.Repositories
{
    public interface IRepository<TEntity> : IDisposable where TEntity : class
    {
        TEntity FirstOrDefault();

        TEntity FirstOrDefault(Expression<Func<TEntity, bool>> match);

        IQueryable<TEntity> All();

        TEntity Find(params object[] keyValues);

        void Insert(TEntity entity);

        void Delete(TEntity entity);

        void DeleteAll();

        void Save();

        void Update(TEntity entity);
    }
}
