/*
 * Loads the adapter options from the IxdeTroAdapterSettings configuration section once, in the
 * constructor, into read-only properties. If the issuer INN list is absent, three built-in values
 * are used instead, and the two flags fall back to their defaults.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using TA.IxdeTro.Abstractions;

namespace TA.IxdeTro.Integration
{
    /// <summary>
    /// Reads the adapter options from the "IxdeTroAdapterSettings" configuration section
    /// once, at construction.
    /// </summary>
    public class IxdeTroAdapterSettings : IIxdeTroAdapterSettings
    {
        public IxdeTroAdapterSettings(IConfiguration configuration)
        {
            var section = configuration.GetSection("IxdeTroAdapterSettings");
            
            AllowCertIssuerInn = section.GetSection("AllowCertIssuerInn").Get<List<string>>();
            // Если в конфигурах не указано ничего
            if (AllowCertIssuerInn == null)
            {
                // This runs only when the key is missing altogether and Get returns null.
                AllowCertIssuerInn = new List<string>
                {
                    "7707329152",
                    "7702235133",
                    "7710568760"
                };
            }

            // Filtration stays on unless the configuration sets it to false.
            EnableFiltration = section.GetValue("EnableFiltration", true);
            // Defaults to false when the key is missing.
            IsAllCertFirstPeron = section.GetValue<bool>("IsAllCertFirstPeron", false);
        }

        public List<string> AllowCertIssuerInn { get; }
        public bool EnableFiltration { get; }
        public bool IsAllCertFirstPeron { get; }
    }
}
