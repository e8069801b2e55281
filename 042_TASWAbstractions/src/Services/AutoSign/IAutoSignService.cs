/*
 * A contract for per-organization auto-sign settings that return AutoSignInfo. Certificate
 * updates, status changes, deletion and enabling or disabling are asynchronous, while listing,
 * adding and re-authorization run synchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TA.DB.Abstractions.Enums;
using TA.SW.Abstractions.Models.AutoSign.Input;
using TA.SW.Abstractions.Models.AutoSign.Output;
using TA.SW.Abstractions.Models.Base;

namespace TA.SW.Abstractions.Services.AutoSign
{
    public interface IAutoSignService
    {
        IEnumerable<AutoSignInfo> GetAllOrgs(string searchString);
        AutoSignInfo AddNewSettings(AutoSignSettingsDto autoSignSettingsDto);
        Task<AutoSignInfo> UpdateCertInfo(Guid orgId, AutoSignSettingsDto autoSignSettingsDto);
        Task<AutoSignInfo> UpdateCertStatus(Guid orgId, CertStatus newCertStatus);
        AutoSignInfo ReAuthOrg(Guid orgId, AuthDataBase authData);
        Task DeleteOrgById(Guid orgId);
        Task<AutoSignInfo> ChangeOrgAutoSignState(Guid orgId, bool isEnabled);
        /// <summary>
        /// Returns nothing, so a caller learns of any failure only through an exception.
        /// </summary>
        void SignTestString(string certThumbprint);
    }
}
