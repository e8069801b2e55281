/*
 * Groups a version string with Capabilities and Installer data, and has no behavior.
 */
using System;

namespace TA.SW.Services.Models.Adobe;

class ProgramDescription
{
    public string Version { get; set; }
    public Capabilities Capabilities { get; set; }
    public Installer Installer { get; set; }
}
