using System.Collections.Generic;

namespace TA.SW.Abstractions.Models.TrustedSites
{
    public class Site
    {
        public string Domain { get; set; }
        public bool AllowHttps { get; set; }
        public bool IncludeAllSubDomains { get; set; }
        public List<string> SubDomains { get; set; }
    }
}
