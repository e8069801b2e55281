/*
 * Reads and writes the current user's trusted-site entries in two registry trees, ZoneMap Domains
 * and EscDomains. Each domain is a subkey, and its value names carry the flags: '*' for all
 * subdomains, 'https' for HTTPS, and any other name for one listed subdomain. GetTrustedSites
 * turns both trees into Site objects and merges them. AddSitesToTrustedList validates a batch,
 * then writes each site identically into both trees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using TA.SW.Abstractions.Comparers.TrustedSites;
using TA.SW.Abstractions.Models.TrustedSites;
using TA.SW.Abstractions.Services.TrustedSites;

namespace TA.SW.Services.Impls.TrustedSites;

/// <inheritdoc />
public class TrustedSitesService : ITrustedSitesService
{
    private const string Domains = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\Domains";

    private const string EscDomains =
        @"Software\Microsoft\Windows\CurrentVersion\Internet Settings\ZoneMap\EscDomains";

    private const string IncludeAllSubDomainsParameterName = "*";
    private const string HttpsParameterName                = "https";

    private readonly ILogger<TrustedSitesService> _logger;

    public TrustedSitesService(ILogger<TrustedSitesService> logger)
    {
        _logger = logger;
    }

    /// <inheritdoc />
    public IEnumerable<Site> GetTrustedSites()
    {
        _logger.LogInformation("Пытаемся получить список надёжных сайтов текущего пользователя");
        // Union drops any site that SiteComparer considers equal to one already taken, so the
        // Domains entry wins over its EscDomains duplicate.
        return GetTrustedSites(Domains).Union(GetTrustedSites(EscDomains), new SiteComparer());
    }

    private IEnumerable<Site> GetTrustedSites(string registryPath)
    {
        _logger.LogInformation("Получаем надёжные сайты по пути [" + registryPath + "]");
        List<Site> sites = new List<Site>();
        // CreateSubKey opens the tree or creates it when missing, so a user without entries gets
        // an empty list.
        using (RegistryKey rootKey = Registry.CurrentUser.CreateSubKey(registryPath))
        {
            foreach (var subKeyName in rootKey.GetSubKeyNames())
            {
                using (RegistryKey key = rootKey.OpenSubKey(subKeyName))
                {
                    var site = new Site
                    {
                        Domain = subKeyName
                    };

                    // Example: a key with values '*' and 'https' gives AllowHttps true and no
                    // SubDomains, while values 'www' and 'https' give SubDomains ['www'].
                    foreach (var parameterName in key.GetValueNames())
                    {
                        if(parameterName == IncludeAllSubDomainsParameterName)
                            continue;
                        if(parameterName == HttpsParameterName)
                            site.AllowHttps = true;
                        else
                            (site.SubDomains ??= new List<string>()).Add(parameterName);
                    }

                    // Derived rather than read: a key with no listed subdomain values, even one
                    // holding only 'https' or nothing, reads back as covering all subdomains.
                    site.IncludeAllSubDomains = site.SubDomains == null;

                    sites.Add(site);
                }
            }

            return sites;
        }
    }

    /// <inheritdoc />
    public void AddSitesToTrustedList(IEnumerable<Site> sites)
    {
        _logger.LogInformation("Пытаемся добавить сайты в список надёжных");
        if (sites == null)
            throw new ArgumentNullException(nameof(sites));
        // Each check enumerates sites again, so a lazily produced sequence is evaluated several
        // times.
        if(!sites.Any())
            throw new ArgumentException("Не найдены данные для добавления");
        if(sites.Any(q => q == null))
            throw new ArgumentException("Неверные данные сайта. Передано нулевое значение");
        if(sites.Any(q => string.IsNullOrWhiteSpace(q.Domain)))
            throw new ArgumentException("Неверный домен");
        // Exactly one mode must be given: all subdomains with no list, or a non-empty list without
        // that flag.
        if(sites.Any(q => (q.IncludeAllSubDomains && q.SubDomains?.Count > 0) 
                          || (!q.IncludeAllSubDomains && (q.SubDomains == null || q.SubDomains.Count == 0))))
            throw new ArgumentException("Найдены взаимоисключающие данные");
        if(sites.Where(q => q.SubDomains != null).SelectMany(q => q.SubDomains).Any(string.IsNullOrWhiteSpace))
            throw new ArgumentException("Неверный поддомен");

        // Both trees are opened once for the whole batch, and sites are written one by one, so a
        // failure partway leaves the earlier sites written.
        using (RegistryKey domainsRegistryKey = Registry.CurrentUser.CreateSubKey(Domains))
        using (RegistryKey escDomainsRegistryKey = Registry.CurrentUser.CreateSubKey(EscDomains))
        {
            foreach (Site site in sites)
            {
                _logger.LogInformation($"Добавляем сайт [" + site.Domain + "]");
                AddSiteToTrustedList(domainsRegistryKey, site);
                AddSiteToTrustedList(escDomainsRegistryKey, site);
            }
        }
    }

    private void AddSiteToTrustedList(RegistryKey registryKey, Site site)
    {
        using (RegistryKey key = registryKey.CreateSubKey(site.Domain))
        {
            if (site.IncludeAllSubDomains)
            {
                // Clears every value, including any old 'https', so the key ends up holding '*'
                // and, if requested, 'https' again.
                foreach (string parameterName in key.GetValueNames())
                {
                    key.DeleteValue(parameterName, true);
                }

                // Each flag is stored as the DWORD value 2.
                key.SetValue(IncludeAllSubDomainsParameterName,2,RegistryValueKind.DWord);
            }
            else
            {
                // Subdomain names already on the key but absent from the site are kept; only '*'
                // is removed.
                if (key.GetValue(IncludeAllSubDomainsParameterName) != null)
                {
                    key.DeleteValue(IncludeAllSubDomainsParameterName);
                }

                foreach (string parameterName in site.SubDomains)
                {
                    key.SetValue(parameterName,2,RegistryValueKind.DWord);
                }
            }

            if (site.AllowHttps)
            {
                key.SetValue(HttpsParameterName,2,RegistryValueKind.DWord);
            }
            else
            {
                // Https is removed when not allowed, so the key mirrors the site's flag.
                if (key.GetValue(HttpsParameterName) != null)
                {
                    key.DeleteValue(HttpsParameterName);
                }
            }
        }
    }
}
