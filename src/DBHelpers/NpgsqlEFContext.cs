using Microsoft.EntityFrameworkCore;
using Sellerix.ErrorDashboard.DAL.Models;

namespace Sellerix.ErrorDashboard.DAL.Repository.NpgsqlEF.DBHelpers;

/// <summary>
/// The error log's database on PostgreSQL. Its model is the schema: Database.EnsureCreated() creates the table.
/// </summary>
public class NpgsqlEFContext : DbContext
{
    private readonly string connectionString;

    public NpgsqlEFContext(string connectionString)
    {
        this.connectionString = connectionString;
    }

    public DbSet<ErrorLog> ErrorLogs { get; set; }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) =>
        optionsBuilder.UseNpgsql(connectionString);
}
