using Microsoft.EntityFrameworkCore;
using TA.DB.Helpers;

namespace TA.DB.Contexts
{
    /// <summary>
    /// The agent's database; the tables are mapped by SchemeCreator and the migrations in
    /// TA.DB.Migrations are applied once per database file when the first context is made.
    /// </summary>
    public class SqliteContext : DbContext
    {
        private static readonly HashSet<string> MigratedDatabases = new();

        public SqliteContext(DbContextOptions<SqliteContext> options) : base(options)
        {
            lock (MigratedDatabases)
            {
                if (MigratedDatabases.Add(Database.GetConnectionString() ?? string.Empty))
                {
                    Database.Migrate();
                }
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Create();
        }
    }
}
