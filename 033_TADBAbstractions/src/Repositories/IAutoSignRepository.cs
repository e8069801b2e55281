/*
 * Extends the generic AutoSignSettings repository with list queries, a search filter, an org
 * filter, and an existence check by abonentId and thumb.
 */
using System;
using System.Linq;

using TA.DB.Abstractions.Models.AutoSign;

namespace TA.DB.Abstractions.Repositories
{
    public interface IAutoSignRepository : IRepository<AutoSignSettings>, IDisposable
    {
        IQueryable<AutoSignSettings> LoadAllSettings();

        IQueryable<AutoSignSettings> LoadAllSettings(string searchString);

        IQueryable<AutoSignSettings> LoadSettingsByOrgId(Guid orgId);

        bool IsAnySettingsForParamsExist(Guid abonentId, string thumb);
    }
}
