using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using TA.DB;
using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Services;
using TA.DB.Contexts;

namespace AgentOperator.Tests;

public sealed class DbTests : IDisposable
{
    private readonly string _dbPath;
    private readonly ServiceProvider _provider;

    public DbTests()
    {
        var services = new ServiceCollection();
        _dbPath = services.AddSqliteContext($"operator-{Guid.NewGuid():N}.db");
        services.AddSqliteRepositories();
        _provider = services.BuildServiceProvider();
    }

    public void Dispose()
    {
        _provider.Dispose();
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        File.Delete(_dbPath);
    }

    private static Org NewOrg(string inn) => new()
    {
        Id = Guid.NewGuid(), OsAbonentId = Guid.NewGuid(), Inn = inn, ShortName = "Org " + inn,
        SearchString = "org " + inn, DateOfAdd = DateTime.Now
    };

    [Fact]
    public void Database_is_created_migrated_and_keeps_a_bad_directory_flag()
    {
        var org = NewOrg("7700000001");
        using (var scope = _provider.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<SqliteContext>();
            Assert.Empty(context.Database.GetPendingMigrations());
            var db = scope.ServiceProvider.GetRequiredService<IDbWorker>();
            db.OrgRepository.Insert(org);
            db.AutoImportSettingsRepository.Insert(new AutoImportSettings
            {
                Id = Guid.NewGuid(), OrgId = org.Id, DirectoryPath = "/tmp/in", IsDirectoryBad = true,
                DateOfAdd = DateTime.Now
            });
            db.Save();
        }

        Assert.True(File.Exists(_dbPath));
        using (var scope = _provider.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<IDbWorker>();
            var settings = db.AutoImportSettingsRepository.FirstOrDefault(q => q.OrgId == org.Id);
            Assert.True(settings.IsDirectoryBad);
        }
    }

    [Fact]
    public void Org_stat_counts_successes_per_org_and_resets_all()
    {
        var first = NewOrg("7700000002");
        var second = NewOrg("7700000003");
        using (var scope = _provider.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<IDbWorker>();
            db.OrgRepository.Insert(first);
            db.OrgRepository.Insert(second);
            db.Save();
        }

        for (var i = 0; i < 3; i++)
        {
            using var scope = _provider.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<IDbWorker>();
            db.OrgStatRepository.IncrementSuccess(first.Id);
            db.Save();
        }

        using (var scope = _provider.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<IDbWorker>();
            db.OrgStatRepository.IncrementSuccess(second.Id);
            db.Save();
            Assert.Equal(3, db.OrgStatRepository.FirstOrDefault(q => q.OrgId == first.Id).SuccessCount);
            Assert.Equal(1, db.OrgStatRepository.FirstOrDefault(q => q.OrgId == second.Id).SuccessCount);
            db.OrgStatRepository.ResetAll();
            db.Save();
            Assert.All(db.OrgStatRepository.All().AsNoTracking().ToList(), q => Assert.Equal(0, q.SuccessCount));
        }
    }
}
