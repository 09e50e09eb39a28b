/*
 * Integration tests for ErrorLogRepository against a live PostgreSQL database. xUnit builds a new
 * instance per test, so the constructor wipes and reseeds the table before each one. Writes go
 * through a context that is then disposed, and assertions read through a fresh context, so they
 * check what reached the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Sellerix.ErrorDashboard.DAL.Models;
using Sellerix.ErrorDashboard.DAL.Repository.NpgsqlEF.DBHelpers;
using Sellerix.ErrorDashboard.DAL.Repository.NpgsqlEF.Repositories;
using Xunit;

namespace Sellerix.ErrorDashboard.DAL.Tests;

// Each test starts from the same three saved entries; .ci/run sets ERROR_DASHBOARD_DB.
public class ErrorLogRepositoryTests
{
    /// <summary>
    /// A fixed UTC instant lets seeded rows and expected objects share one Time, so equivalence
    /// checks compare it exactly.
    /// </summary>
    private static readonly DateTime Time = new(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);

    /// <summary>
    /// Key of the seeded "disk full" row, read from Create's result before SaveChanges runs.
    /// </summary>
    private readonly Guid diskFullId;

    public ErrorLogRepositoryTests()
    {
        using var context = NewContext();
        context.Database.EnsureCreated();
        // ExecuteDelete issues a DELETE in the database without loading or tracking rows, clearing
        // whatever earlier tests saved.
        context.ErrorLogs.ExecuteDelete();
        var repository = new ErrorLogRepository(context);
        diskFullId = repository.Create(1, 10, "disk full", Time, 0, "app", "i-1").Id;
        repository.Create(1, 20, "disk slow", Time, 1, "app", "i-1");
        repository.Create(2, 10, "crash", Time, 0, "app", "i-2");
        context.SaveChanges();
    }

    /// <summary>
    /// Each call makes a separate context, so its reads cannot come from entities another context
    /// still tracks.
    /// </summary>
    private static NpgsqlEFContext NewContext() => new(Environment.GetEnvironmentVariable("ERROR_DASHBOARD_DB"));

    private static ErrorLogRepository NewRepository() => new(NewContext());

    private static string[] Messages(IEnumerable<ErrorLog> entries) => entries.Select(x => x.Message).Order().ToArray();

    [Fact]
    public void CreateRecordsEveryValue()
    {
        Guid id;
        // Disposing this context before the check sends the read below through a new one.
        using (var context = NewContext())
        {
            id = new ErrorLogRepository(context).Create(3, 30, "quota", Time, 2, "billing", "i-3").Id;
            context.SaveChanges();
        }

        Assert.NotEqual(Guid.Empty, id);
        // Assert.Equivalent compares public properties, so every constructor argument and the
        // generated Id must round-trip.
        Assert.Equivalent(new ErrorLog(3, 30, "quota", Time, 2, "billing", "i-3") { Id = id },
            NewRepository().Query(id).Single());
    }

    [Fact]
    public async Task CreateOrUpdateChangesGivenFieldsAndAddsUnknownIds()
    {
        var newId = Guid.NewGuid();
        using (var context = NewContext())
        {
            var repository = new ErrorLogRepository(context);
            // Both partial updates hit the same entry before one save; the expected result keeps
            // the seeded OperationCode, Time, AppName and InstanceId, so omitted arguments must
            // leave fields untouched.
            await repository.CreateOrUpdateAsync(diskFullId, message: "disk full again", status: 9);
            repository.CreateOrUpdate(diskFullId, errorCode: 11);
            await repository.CreateOrUpdateAsync(newId, 4, 40, "async new", Time, 0, "app", "i-4");
            // An unknown key given only a message still adds an entry, so five messages are
            // expected: three seeded, one renamed, two new.
            repository.CreateOrUpdate(Guid.NewGuid(), message: "sync new");
            context.SaveChanges();
        }

        var repositoryAfter = NewRepository();
        Assert.Equivalent(new ErrorLog(1, 11, "disk full again", Time, 9, "app", "i-1") { Id = diskFullId },
            repositoryAfter.Query(diskFullId).Single());
        Assert.Equal("async new", repositoryAfter.Query(newId).Single().Message);
        Assert.Equal(["async new", "crash", "disk full again", "disk slow", "sync new"], Messages(repositoryAfter));
    }

    [Fact]
    public void QueryCombinesFiltersWithAnd()
    {
        var repository = NewRepository();
        // Only "disk full" has both values: "disk slow" shares operation 1 but has code 20, and
        // "crash" shares code 10 but has operation 2.
        Assert.Equal(["disk full"], Messages(repository.Query(operationCode: 1, errorCode: 10)));
        Assert.Equal(["disk full"], Messages(repository.Query(diskFullId, 1, 10, "disk full", Time, 0, "app", "i-1")));
        Assert.Equal(3, repository.Query().Count());
    }

    [Fact]
    public async Task GetByMessageMatchesPartOfMessage()
    {
        var repository = NewRepository();
        Assert.Equal(2, (await repository.GetByMessageAsync("disk", default)).Count);
        Assert.Equal(3, (await repository.GetByMessageAsync("", default)).Count);
    }

    [Fact]
    public async Task GetByCodeReturnsOnlyThatCode()
    {
        var repository = NewRepository();
        Assert.Equal(["crash", "disk full"], Messages(await repository.GetByErrorCodeAsync(10, default)));
        Assert.Equal(["crash"], Messages(await repository.GetByOperationCodeAsync(2, default)));
    }

    [Fact]
    public async Task CountByStatusCountsOnlyThatStatus()
    {
        var repository = NewRepository();
        // Status 0 is on "disk full" and "crash"; a status no entry has gives 0 rather than an
        // error.
        Assert.Equal(2, await repository.GetErrorsCountByStatusAsync(0, default));
        Assert.Equal(0, await repository.GetErrorsCountByStatusAsync(5, default));
    }

    [Fact]
    public void ChangesToUntrackedEntriesAreNotSaved()
    {
        using (var context = NewContext())
        {
            // Changing an entity from GetAsNoTracking and then saving must leave the stored
            // message unchanged, as the fresh read below checks.
            new ErrorLogRepository(context).GetAsNoTracking().Single(x => x.Id == diskFullId).Message = "changed";
            context.SaveChanges();
        }

        Assert.Equal("disk full", NewRepository().Query(diskFullId).Single().Message);
    }
}
