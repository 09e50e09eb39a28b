// Stand-in for the maker's repository core library, which no registry serves: only what
// ErrorLogRepository calls. The repository is a query over the context's set; nothing here saves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace Sellerix.DAL.Repositories.Core.DbHelper
{
}

namespace Sellerix.DAL.Repositories.Core.BaseRepositories
{
    public abstract class BaseRepository<TEntity, TKey> : IQueryable<TEntity> where TEntity : class
    {
        protected BaseRepository(DbContext dbContext)
        {
            DbSet = dbContext.Set<TEntity>();
        }

        protected DbSet<TEntity> DbSet { get; }

        public Type ElementType => ((IQueryable)DbSet).ElementType;

        public Expression Expression => ((IQueryable)DbSet).Expression;

        public IQueryProvider Provider => ((IQueryable)DbSet).Provider;

        public IEnumerator<TEntity> GetEnumerator() => ((IEnumerable<TEntity>)DbSet).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        protected TEntity Add(TEntity entity) => DbSet.Add(entity).Entity;

        protected abstract TEntity CreateDefault(TKey id);

        protected abstract Expression<Func<TEntity, bool>> ByPk(TKey id);

        protected TEntity FindOrCreate(TKey id) => DbSet.FirstOrDefault(ByPk(id)) ?? CreateDefault(id);

        protected async Task<TEntity> FindOrCreateAsync(TKey id, CancellationToken? cancellationToken) =>
            await DbSet.FirstOrDefaultAsync(ByPk(id), cancellationToken ?? CancellationToken.None) ?? CreateDefault(id);
    }
}
