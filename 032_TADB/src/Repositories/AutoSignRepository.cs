/*
 * Builds deferred queries over auto-sign settings that always eager-load the linked certificate
 * and organisation. Each search and filter method starts from LoadAllSettings and stays
 * IQueryable, so its conditions run in the database when the result is enumerated.
 */
using System;
using System.Linq;
using Helpers;
using Microsoft.EntityFrameworkCore;
using TA.DB.Abstractions.Models.AutoSign;
using TA.DB.Abstractions.Repositories;

namespace TA.DB.Repositories
{
    public class AutoSignRepository<TContext> : Repository<TContext, AutoSignSettings>, IAutoSignRepository
        where TContext : DbContext
    {
        public AutoSignRepository(TContext context) : base(context)
        {
        }

        public IQueryable<AutoSignSettings> LoadAllSettings()
        {
            // Where(_ => true) filters nothing, so every setting row is returned.
            return DbSet.Include(b => b.Cert).Include(q => q.Org).Where(_ => true);
        }

        public IQueryable<AutoSignSettings> LoadAllSettings(string searchString)
        {
            var settings = LoadAllSettings();
            // A null or empty search string returns all settings unfiltered.
            if (string.IsNullOrEmpty(searchString))
            {
                return settings;
            }

            // For "Abc" the pattern is "%abc%", which matches rows whose certificate or
            // organisation search string contains that text.
            var searchPattern = $"%{searchString.ToLower()}%";
            return settings.Where(q => EF.Functions.Like(q.Cert.SearchString, searchPattern) ||
                                       EF.Functions.Like(q.Org.SearchString, searchPattern));
        }

        public IQueryable<AutoSignSettings> LoadSettingsByOrgId(Guid orgId)
        {
            return LoadAllSettings().Where(q => q.OrgId == orgId);
        }

        public bool IsAnySettingsForParamsExist(Guid abonentId, string thumb)
        {
            // The thumb is lower-cased before comparing, so only stored thumbs in lower case can
            // match; a null thumb throws here.
            return LoadAllSettings().Any(q => q.Cert.Thumb == thumb.ToLower() && q.Org.OsAbonentId == abonentId);
        }
    }
}
