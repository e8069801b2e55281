using IxdeTro.Interface.Data;
using IxdeTro.Interface.Enums;

namespace TA.IxdeTro.Integration.Model;

/// <inheritdoc />
public class TxCertFindParam : ICertFindParam
{
    /// <inheritdoc />
    public string DataToSearch { get; set; }
        
    /// <inheritdoc />
    public CertParams TypeToSearchBy { get; set; }
}
