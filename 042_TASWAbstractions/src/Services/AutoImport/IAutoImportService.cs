/*
 * A contract for managing auto-import organizations: listing by search string, adding, and
 * toggling state for one organization or for every search match. It also changes directories,
 * deletes, checks a directory or an OS organization id, and re-authorizes.
 */
using System;
using TA.SW.Abstractions.Models.AutoImport;
using System.Collections.Generic;

namespace TA.SW.Abstractions.Services.AutoImport
{
    public interface IAutoImportService
    {
        IEnumerable<OutputOrg> GetAllOrgs(string searchString);

        OutputOrg AddOrg(InputOrg org);

        IEnumerable<OutputOrg> ChangeAllOrgsAutoImportState(string searchString, bool isEnabled);

        OutputOrg ChangeOrgAutoImportState(Guid orgId, bool isEnabled);
        OutputOrg ChangeOrgDirectory(Guid orgId, string dirPath);
        void DeleteOrgById(Guid orgId);
        CheckDirectoryResult CheckDirectory(string directoryPath);
        OrgExistStatus CheckOrgExist(Guid osOrgId);
        OutputOrg MakeReAuthOrg(Guid orgId, AuthData authData);
    }
}
