/*
 * Plain settable holder for a crypto provider's name and its major, minor and build version
 * numbers, exposed through ICspVersion.
 */
using IxdeTro.Interface.Support;

namespace IxdeTro.Model;

internal class CspVersion : ICspVersion
{
    /// <inheritdoc cref="ICspVersion.ProvName" />
    public string ProvName { get; set; }

    /// <inheritdoc cref="ICspVersion.MajorVer" />
    public uint MajorVer { get; set; }

    /// <inheritdoc cref="ICspVersion.MinorVer" />
    public uint MinorVer { get; set; }

    /// <inheritdoc cref="ICspVersion.BuildVer" />
    public uint BuildVer { get; set; }
}
