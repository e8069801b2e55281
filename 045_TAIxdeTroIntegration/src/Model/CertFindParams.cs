using TA.IxdeTro.Abstractions;
using TA.IxdeTro.Abstractions.Enums;

namespace TA.IxdeTro.Integration.Model;

/// <inheritdoc />
public class CertFindParams : ICertFindParams
{
    /// <inheritdoc />
    public string DataToSearch { get; set; }

    /// <inheritdoc />
    public CertParams TypeToSearchBy { get; set; }
}
