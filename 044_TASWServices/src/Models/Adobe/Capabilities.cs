/*
 * Carries an application name and a string-to-string map of file associations, with no logic.
 */
using System.Collections.Generic;

namespace TA.SW.Services.Models.Adobe;

class Capabilities
{
    public string ApplicationName { get; set; }
    public Dictionary<string, string> FileAssociations { get; set; }
}
