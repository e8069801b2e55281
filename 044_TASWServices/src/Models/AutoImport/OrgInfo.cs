/*
 * Bundles an organization, its authorization info and its auto-import settings so they travel
 * together.
 */
using TA.DB.Abstractions.Models;

namespace TA.SW.Services.Models.AutoImport;

internal class OrgInfo
{
    public Org Org { get; set; }
    public OrgAuthInfo OrgAuthInfo { get; set; }
    public AutoImportSettings AutoImportSettings { get; set; }
}
