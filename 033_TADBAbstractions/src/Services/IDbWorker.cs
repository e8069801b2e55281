/*
 * Groups one repository per model behind a single disposable object with its own Save; four models
 * use the generic IRepository, while Org, OrgStat, AutoSignSettings and TempDataStorage get
 * extended interfaces.
 */
using System;

using TA.DB.Abstractions.Models;
using TA.DB.Abstractions.Models.AutoSign;
using TA.DB.Abstractions.Repositories;

namespace TA.DB.Abstractions.Services
{
    public interface IDbWorker : IDisposable
    {
        IRepository<AutoImportSettings> AutoImportSettingsRepository { get; }

        IOrgRepository OrgRepository { get; }

        IOrgStatRepository OrgStatRepository { get; }

        IRepository<OrgAuthInfo> OrgAuthInfoRepository { get; }

        IRepository<ProxyParams> ProxyParamsRepository { get; }

        IAutoSignRepository AutoSignSettingsRepository { get; }

        IRepository<Cert> CertRepository { get; }

        ITempDataStorageRepository TempDataStorageRepository { get; }

        /// <summary>
        /// This Save is separate from each repository's own Save.
        /// </summary>
        void Save();
    }
}
