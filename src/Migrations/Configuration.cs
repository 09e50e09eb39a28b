/*
 * Configures Entity Framework code-first migrations for NpgsqlEFContext so that only explicitly
 * written migrations change the schema, and the seed step adds nothing.
 */
using System.Data.Entity.Migrations;

using Sellerix.ErrorDashboard.DAL.Repository.NpgsqlEF.DBHelpers;

namespace Sellerix.ErrorDashboard.DAL.Repository.NpgsqlEF.Migrations
{
    internal sealed class Configuration : DbMigrationsConfiguration<NpgsqlEFContext>
    {
        public Configuration()
        {
            // With this off, any model change must be captured in a written migration before the
            // database can be updated to match it.
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(NpgsqlEFContext context)
        {
            //  This method will be called after migrating to the latest version.

            //  You can use the DbSet<T>.AddOrUpdate() helper extension method
            //  to avoid creating duplicate seed data.
        }
    }
}
