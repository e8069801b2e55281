using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using TA.DB;
using TA.DB.Abstractions.Enums;
using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Models.AutoSign;
using TA.DB.Abstractions.Services;
using TA.DB.Contexts;
using TA.OS.AutoSign;
using TA.OS.AutoSign.Abstractions.Models.DB;
using TA.OS.AutoSign.Abstractions.Services;
using TA.OS.AutoSign.Abstractions.Services.DB;
using TA.SW.Services.Impls.AutoSign;

namespace AgentOperator.Tests;

using Org = TA.DB.Abstractions.Models.Org;

public sealed class DbTests : IDisposable
{
    private readonly string _dbPath;
    private readonly ServiceProvider _provider;

    public DbTests()
    {
        var services = new ServiceCollection();
        _dbPath = services.AddSqliteContext($"operator-{Guid.NewGuid():N}.db");
        services.AddSqliteRepositories();
        services.AddLogging();
        AutoSignInfrastructure.Deploy(services);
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

    [Fact]
    public void Auto_sign_starts_only_enabled_organisations_with_a_good_token_and_certificate()
    {
        var orgs = new[] { NewOrg("7700000004"), NewOrg("7700000005"), NewOrg("7700000006") };
        using (var scope = _provider.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<IDbWorker>();
            var i = 0;
            foreach (var org in orgs)
            {
                db.OrgRepository.Insert(org);
                var cert = new Cert
                {
                    Id = Guid.NewGuid(), Thumb = $"thumb{i}", ExpireDate = DateTime.Now.AddYears(1), OwnerGivenName = "I",
                    OwnerSurName = "I", CompanyName = org.ShortName, CompanyInn = org.Inn, Body = "MIIB", SearchString = "c",
                    Status = i == 2 ? CertStatus.TariffExpired : CertStatus.Normal
                };
                db.CertRepository.Insert(cert);
                db.AutoSignSettingsRepository.Insert(new AutoSignSettings
                {
                    Id = Guid.NewGuid(), OrgId = org.Id, CertId = cert.Id, IsEnabled = true, IsTokenExpired = i == 1,
                    DateOfAdd = DateTime.Now
                });
                i++;
            }
            db.Save();
        }

        using (var scope = _provider.CreateScope())
        {
            var active = scope.ServiceProvider.GetRequiredService<IAutoSignDbAdapter>().GetAllActiveOrg();

            var org = Assert.Single(active);
            Assert.Equal(orgs[0].Id, org.Id);
            Assert.Equal(orgs[0].OsAbonentId, org.OSAbonentId);
            Assert.Equal("thumb0", org.Cert.Thumb);
        }
    }

    /// <summary>Records what auto-sign is asked to do.</summary>
    private sealed class AutoSignCalls : IAutoSign
    {
        public List<string> Calls { get; } = new();
        public Task Start(CancellationToken cancellationToken) => Task.CompletedTask;
        public void StartAutoSignForOrg(AutoSignSettings autoSignSettings, string token) => Calls.Add("start");
        public void StartAutoSignForOrg(AutoSignSettings autoSignSettings) => Calls.Add("start");
        public void StartAutoSignForOrg(OrgData orgData) => Calls.Add("start");
        public Task StopAutoSignForOrg(Guid orgId) { Calls.Add("stop"); return Task.CompletedTask; }
        public Task StopAutoSignIfExist(Guid orgId) { Calls.Add("stop"); return Task.CompletedTask; }
    }

    [Fact]
    public async Task Auto_sign_of_an_organisation_is_switched_off_and_on_as_asked()
    {
        var org = NewOrg("7700000007");
        using (var scope = _provider.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<IDbWorker>();
            db.OrgRepository.Insert(org);
            var cert = new Cert
            {
                Id = Guid.NewGuid(), Thumb = "thumb7", ExpireDate = DateTime.Now.AddYears(1), OwnerGivenName = "I", OwnerSurName = "I",
                CompanyName = org.ShortName, CompanyInn = org.Inn, Body = "MIIB", SearchString = "c", Status = CertStatus.Normal
            };
            db.CertRepository.Insert(cert);
            db.AutoSignSettingsRepository.Insert(new AutoSignSettings
                { Id = Guid.NewGuid(), OrgId = org.Id, CertId = cert.Id, IsEnabled = true, DateOfAdd = DateTime.Now });
            db.Save();
        }
        var autoSign = new AutoSignCalls();

        foreach (var enable in new[] { false, true })
        {
            using var scope = _provider.CreateScope();
            var service = new AutoSignService(NullLogger<AutoSignService>.Instance, scope.ServiceProvider.GetRequiredService<IDbWorker>(), null, null, autoSign);
            Assert.Equal(enable, (await service.ChangeOrgAutoSignState(org.Id, enable)).IsEnabled);
        }

        Assert.Equal(new[] { "stop", "start" }, autoSign.Calls);
    }
}
