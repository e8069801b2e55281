/*
 * A unit of work that groups the repositories under one SqliteContext. Callers stage inserts,
 * updates and deletes through the repository properties, then call Save once. Under the scoped
 * registrations, the injected context is the same instance the repositories hold, so that one
 * SaveChanges commits everything they staged. Dispose releases the context first and then several
 * of the repositories.
 */
using System;
using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Models.AutoSign;
using TA.DB.Abstractions.Repositories;
using TA.DB.Abstractions.Services;
using TA.DB.Contexts;

namespace TA.DB.Services
{
    public class DbWorker : IDbWorker
    {
        /// <summary>
        /// Kept only for Save and Dispose; the repositories reach the same context through their
        /// own fields.
        /// </summary>
        private readonly SqliteContext _context;

        public DbWorker(SqliteContext context, IOrgRepository orgRepository, IOrgStatRepository orgStatRepository,
            IRepository<AutoImportSettings> autoImportSettingsRepository, IRepository<OrgAuthInfo> orgAuthInfoRepository,
            IRepository<ProxyParams> proxyParamsRepository, IRepository<Cert> certRepository,
            IAutoSignRepository autoSignSettingsRepository,
            ITempDataStorageRepository tempDataStorageRepository)
        {
            _context = context;
            OrgRepository = orgRepository;
            OrgStatRepository = orgStatRepository;
            AutoImportSettingsRepository = autoImportSettingsRepository;
            OrgAuthInfoRepository = orgAuthInfoRepository;
            ProxyParamsRepository = proxyParamsRepository;
            CertRepository = certRepository;
            AutoSignSettingsRepository = autoSignSettingsRepository;
            TempDataStorageRepository = tempDataStorageRepository;
        }

        /// <summary>
        /// The repository properties are get-only and set once by the constructor.
        /// </summary>
        public IRepository<AutoImportSettings> AutoImportSettingsRepository { get; }

        public IOrgRepository OrgRepository { get; }

        public IOrgStatRepository OrgStatRepository { get; }

        public IRepository<OrgAuthInfo> OrgAuthInfoRepository { get; }


        public IRepository<ProxyParams> ProxyParamsRepository { get; }

        public IAutoSignRepository AutoSignSettingsRepository { get; }

        public IRepository<Cert> CertRepository { get; }

        public ITempDataStorageRepository TempDataStorageRepository { get; }

        public void Save()
        {
            // A single SaveChanges writes all staged changes from every repository sharing this
            // context, and by default EF Core wraps them in one transaction.
            _context.SaveChanges();
        }

        public void Dispose()
        {
            // The repositories disposed below hold this same context and dispose it again, which a
            // DbContext tolerates.
            _context?.Dispose();
            AutoImportSettingsRepository?.Dispose();
            OrgRepository?.Dispose();
            OrgStatRepository?.Dispose();
            OrgAuthInfoRepository?.Dispose();
            ProxyParamsRepository?.Dispose();
            TempDataStorageRepository?.Dispose();
            // Stops the garbage collector from running a finalizer for this object, since its
            // cleanup has already been done here.
            GC.SuppressFinalize(this);
        }
    }
}
