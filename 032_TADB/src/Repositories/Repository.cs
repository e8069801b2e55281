/*
 * A generic EF Core repository over one entity type in a given context. FirstOrDefault reads are
 * no-tracking, while All, Find and DbSet give tracked results. Insert, Update and the Delete
 * methods only stage changes until Save calls SaveChanges. Because repositories in one scope share
 * a context, Save on any of them also commits changes staged through the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using TA.DB.Abstractions.Repositories;

namespace TA.DB.Repositories
{
    public class Repository<TContext, TEntity> : IRepository<TEntity>
        where TContext : DbContext where TEntity : class
    {
        /// <summary>
        /// Shared with derived repositories, which build their own queries on it.
        /// </summary>
        protected readonly TContext Context;

        public Repository(TContext context)
        {
            Context = context;
        }

        /// <summary>
        /// Exposes the tracked set so subclasses can edit loaded entities directly.
        /// </summary>
        public DbSet<TEntity> DbSet => Context.Set<TEntity>();

        public TEntity? FirstOrDefault()
        {
            // The result is not tracked, so edits to it are lost unless it is passed to Update and
            // then saved. No order is applied, so which row comes first is not fixed by this
            // query.
            return Context
                .Set<TEntity>()
                .AsNoTracking()
                .FirstOrDefault();
        }

        public TEntity? FirstOrDefault(Expression<Func<TEntity, bool>> match)
        {
            return Context
                .Set<TEntity>()
                .AsNoTracking()
                .FirstOrDefault(match);
        }

        public IQueryable<TEntity> All()
        {
            return Context.Set<TEntity>();
        }

        /// <summary>
        /// Find returns an entity the context already tracks without querying, and otherwise loads
        /// and tracks it.
        /// </summary>
        public TEntity? Find(params object?[]? keyValues)
        {
            return Context.Set<TEntity>().Find(keyValues);
        }

        public void Insert(TEntity entity)
        {
            Context.Set<TEntity>().Add(entity);
        }

        public void Delete(TEntity entity)
        {
            Context.Set<TEntity>().Remove(entity);
        }

        public void DeleteAll()
        {
            // Every row is loaded and marked deleted, and the rows are removed on the next save.
            Context.Set<TEntity>().RemoveRange(Context.Set<TEntity>());
        }

        public void Save()
        {
            Context.SaveChanges();
        }

        public void Update(TEntity entity)
        {
            // Update marks the entity as modified so all of its columns are written. This suits
            // entities read through the no-tracking FirstOrDefault methods.
            Context.Set<TEntity>().Update(entity);
        }

        public void Dispose()
        {
            // This disposes the context shared with the other repositories and DbWorker in the
            // same scope.
            Context?.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
