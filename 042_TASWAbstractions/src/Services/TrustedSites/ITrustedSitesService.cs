/*
 * Reads the trusted site list and adds several sites in one call.
 */
using System.Collections.Generic;
using TA.SW.Abstractions.Models.TrustedSites;

namespace TA.SW.Abstractions.Services.TrustedSites
{
    public interface ITrustedSitesService
    {
        IEnumerable<Site> GetTrustedSites();
        void AddSitesToTrustedList(IEnumerable<Site> sites);
    }
}
