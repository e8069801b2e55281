/*
 * Carries a certificate search criterion: the certificate parameter to match on (TypeToSearchBy)
 * and the text to look for (DataToSearch).
 */
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Enums;

namespace IxdeTro.Model;

internal class CertFindParam : ICertFindParam
{
    internal CertFindParam()
    {
    }

    /// <inheritdoc cref="ICertFindParam.DataToSearch" />
    public string DataToSearch { get; set; }

    /// <inheritdoc cref="ICertFindParam.TypeToSearchBy" />
    public CertParams TypeToSearchBy { get; set; }

    /// <summary>
    /// Sets both properties in one step. The parameterless constructor leaves them at null and the
    /// enum default.
    /// </summary>
    internal CertFindParam(CertParams typeToSearchBy, string dataToSearch)
    {
        TypeToSearchBy = typeToSearchBy;
        DataToSearch = dataToSearch;
    }
}
