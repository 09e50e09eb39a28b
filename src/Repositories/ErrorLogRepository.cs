/*
 * Stores and reads error log entries through an Entity Framework context, on top of a generic base
 * repository keyed by Guid. New entries go through Add. The create-or-update methods get an entry
 * from the base FindOrCreate helpers, then apply the given values through the entry's own Update
 * method; CreateDefault supplies a fresh entry keyed by the requested id. Reads are built by
 * QueryInternal, which narrows the DbSet with one equality filter per non-null argument, so
 * nothing runs against the database until a caller lists or counts the result.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Sellerix.DAL.Repositories.Core.BaseRepositories;
using Sellerix.ErrorDashboard.DAL.Models;
using Sellerix.ErrorDashboard.DAL.Repository.Base;
using Sellerix.ErrorDashboard.DAL.Repository.NpgsqlEF.DBHelpers;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Sellerix.DAL.Repositories.Core.DbHelper;

namespace Sellerix.ErrorDashboard.DAL.Repository.NpgsqlEF.Repositories;

public class ErrorLogRepository : BaseRepository<ErrorLog, Guid>, IErrorLogRepository
{
    public ErrorLogRepository(NpgsqlEFContext dbContext) : base(dbContext)
    {
    }

    public ErrorLog Create(byte operationCode, short errorCode, string message, DateTime time, byte status,
        string appName, string instanceId)
    {
        // Builds a complete entry from all seven values and returns what Add returns for it.
        return Add(new ErrorLog(operationCode, errorCode, message, time, status, appName, instanceId));
    }

    /// <summary>
    /// The new entry takes the requested id as its key.
    /// </summary>
    protected override ErrorLog CreateDefault(Guid id) => Add(new ErrorLog { Id = id });

    [Obsolete("Please use 'CreateOrUpdateAsync'")]
    public ErrorLog CreateOrUpdate(Guid id, byte? operationCode = null, short? errorCode = null,
        string message = null, DateTime? time = null, byte? status = null, string appName = null,
        string instanceId = null)
    {
        var entry = FindOrCreate(id);
        // Null arguments are passed to Update unchanged, so how a missing value affects the entry
        // is decided by ErrorLog.Update.
        entry.Update(operationCode, errorCode, message, time, status, appName, instanceId);
        return entry;
    }

    public async Task<ErrorLog> CreateOrUpdateAsync(Guid id, byte? operationCode = null, short? errorCode = null,
        string message = null, DateTime? time = null, byte? status = null, string appName = null,
        string instanceId = null,
        CancellationToken? cancellationToken = null)
    {
        // The nullable token goes to FindOrCreateAsync as it is, so a call without a token passes
        // null on.
        var entry = await FindOrCreateAsync(id, cancellationToken);
        entry.Update(operationCode, errorCode, message, time, status, appName, instanceId);
        return entry;
    }

    private IQueryable<ErrorLog> QueryInternal(Guid? id = null, byte? operationCode = null, short? errorCode = null,
        string message = null, DateTime? time = null, byte? status = null, string appName = null,
        string instanceId = null)
    {
        // Each Where below adds an AND condition, so with every argument null the query matches
        // all rows; with errorCode 5 and status 2 it keeps only rows having ErrorCode 5 and Status
        // 2.
        IQueryable<ErrorLog> query = DbSet;

        if (id != null)
        {
            query = query.Where(entry => entry.Id == id);
        }

        if (operationCode != null)
        {
            query = query.Where(entry => entry.OperationCode == operationCode.Value);
        }

        if (errorCode != null)
        {
            query = query.Where(entry => entry.ErrorCode == errorCode.Value);
        }

        if (message != null)
        {
            query = query.Where(entry => entry.Message == message);
        }

        if (time != null)
        {
            // The comparison is exact, so an entry matches only when its stored time equals the
            // given value at full precision.
            query = query.Where(entry => entry.Time == time);
        }

        if (status != null)
        {
            query = query.Where(entry => entry.Status == status.Value);
        }

        if (appName != null)
        {
            query = query.Where(entry => entry.AppName == appName);
        }

        if (instanceId != null)
        {
            query = query.Where(entry => entry.InstanceId == instanceId);
        }

        return query;
    }

    [Obsolete("Please move all query logic to partial Repository file")]
    public IQueryable<ErrorLog> Query(Guid? id = null, byte? operationCode = null, short? errorCode = null,
        string message = null, DateTime? time = null, byte? status = null, string appName = null,
        string instanceId = null)
    {
        return QueryInternal(id, operationCode, errorCode, message, time, status, appName, instanceId);
    }

    /// <summary>
    /// Key expression the base repository uses to locate an entry by its id.
    /// </summary>
    protected override Expression<Func<ErrorLog, bool>> ByPk(Guid id) => x => x.Id == id;

    public IQueryable<ErrorLog> GetAsNoTracking()
    {
        // Entries read this way are not tracked by the context, so edits to them are not picked up
        // when the context saves.
        return this.AsNoTracking();
    }

    public async Task<List<ErrorLog>> GetByMessageAsync(string message, CancellationToken cancellationToken)
    {
        // Unlike the exact Message filter in QueryInternal, this keeps entries whose message
        // contains the text anywhere, so "time" matches "Request timeout".
        return await this.Where(x => x.Message.Contains(message))
            .ToListAsync(cancellationToken);
    }

    public async Task<List<ErrorLog>> GetByErrorCodeAsync(short errorCode, CancellationToken cancellationToken)
    {
        return await QueryInternal(errorCode: errorCode).ToListAsync(cancellationToken);
    }

    public async Task<List<ErrorLog>> GetByOperationCodeAsync(byte operationCode, CancellationToken cancellationToken)
    {
        return await QueryInternal(operationCode: operationCode).ToListAsync(cancellationToken);
    }

    public async Task<int> GetErrorsCountByStatusAsync(byte status, CancellationToken cancellationToken)
    {
        // Counting runs in the database, so no entries are loaded.
        return await QueryInternal(status: status).CountAsync(cancellationToken);
    }
}
