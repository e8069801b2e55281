/*
 * Registers the SQLite Entity Framework Core context in a dependency-injection container, along
 * with the repositories and the DbWorker unit of work that read and write through it.
 * AddSqliteContext places the database file and returns its path. AddSqliteRepositories registers
 * every repository and DbWorker as scoped, so within one scope they all receive the same
 * SqliteContext instance. Both calls are needed before any repository can be resolved.
 */
using System.IO;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Models.AutoSign;
using TA.DB.Abstractions.Repositories;
using TA.DB.Abstractions.Services;
using TA.DB.Contexts;
using TA.DB.Repositories;
using TA.DB.Services;

namespace TA.DB
{
    public static class DbInitialization
    {
        public static string AddSqliteContext(this IServiceCollection services, string dbName)
        {
            // The file sits one folder above the assembly's folder: with the assembly in /app/bin
            // and dbName "ta.db", GetDirectoryName gives /app/bin, its parent is /app, and the
            // path is /app/ta.db.
            var dbPath =
                Path.Combine(
                    Directory.GetParent(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!)?.FullName!,
                    dbName);

            // Both the context and its options are scoped, so each scope gets its own connection
            // and change tracker, which that scope's repositories and DbWorker share.
            services.AddDbContext<SqliteContext>(q => q.UseSqlite($"Data Source={dbPath}"), ServiceLifetime.Scoped,
                ServiceLifetime.Scoped);

            // The full path is returned so the caller learns where the file lives.
            return dbPath;
        }

        public static IServiceCollection AddSqliteRepositories(this IServiceCollection services)
        {
            return services
                .AddScoped<IDbWorker, DbWorker>()
                .AddScoped<IRepository<AutoImportSettings>, Repository<SqliteContext, AutoImportSettings>>()
                .AddScoped<IRepository<OrgAuthInfo>, Repository<SqliteContext, OrgAuthInfo>>()
                .AddScoped<IOrgRepository, OrgRepository<SqliteContext>>()
                .AddScoped<IOrgStatRepository, OrgStatRepository<SqliteContext>>()
                .AddScoped<ITempDataStorageRepository, TempDataStorageRepository<SqliteContext>>()
                .AddScoped<IAutoSignRepository, AutoSignRepository<SqliteContext>>()
                .AddScoped<IRepository<ProxyParams>, Repository<SqliteContext, ProxyParams>>()
                .AddScoped<IRepository<Cert>, Repository<SqliteContext, Cert>>();
        }
    }
}
