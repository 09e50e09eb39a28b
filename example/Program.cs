/*
 * Runs the repository end to end against PostgreSQL: schema setup, two entries saved by one
 * SaveChanges call, then a partial-message search and a count by status.
 */
using System;
using Sellerix.ErrorDashboard.DAL.Repository.NpgsqlEF.DBHelpers;
using Sellerix.ErrorDashboard.DAL.Repository.NpgsqlEF.Repositories;

// Records two errors in the database that ERROR_DASHBOARD_DB names, then reads them back.
using var context = new NpgsqlEFContext(Environment.GetEnvironmentVariable("ERROR_DASHBOARD_DB"));
// EnsureCreated builds the table from the context's model when it is missing and leaves an
// existing one as it is.
context.Database.EnsureCreated();
var repository = new ErrorLogRepository(context);
repository.Create(1, 404, "Order not found", DateTime.UtcNow, 0, "shop", "web-1");
repository.Create(2, 504, "Order service timed out", DateTime.UtcNow, 0, "shop", "web-2");
context.SaveChanges();

foreach (var entry in await repository.GetByMessageAsync("Order", default))
{
    Console.WriteLine($"{entry.Time:u} {entry.AppName}/{entry.InstanceId} error {entry.ErrorCode}: {entry.Message}");
}

Console.WriteLine($"Errors with status 0: {await repository.GetErrorsCountByStatusAsync(0, default)}");
