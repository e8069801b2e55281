using System;
using IxdeTro.Interface.Data.CheckSignDto;

namespace IxdeTro.Model;

/// <summary>
/// Result of one signature check. SignOk is computed and is true only when both the certificate and
/// the signature are valid. ErrorMsg does not affect it.
/// </summary>
internal class SngInfo : ISignInfo
{
    /// <inheritdoc cref="ISignInfo.CertValid" />
    public bool CertValid { get; set; }

    /// <inheritdoc cref="ISignInfo.SgnValid" />
    public bool SgnValid { get; set; }

    /// <inheritdoc cref="ISignInfo.SgnCn" />
    public string SgnCn { get; set; }

    /// <inheritdoc cref="ISignInfo.SgnDt" />
    public DateTime SgnDt { get; set; }

    /// <inheritdoc cref="ISignInfo.SgnCertThumb" />
    public string SgnCertThumb { get; set; }

    /// <inheritdoc cref="ISignInfo.ErrorMsg" />
    public string ErrorMsg { get; set; }

    /// <inheritdoc cref="ISignInfo.PublicKeyBodyInBase64" />
    public string PublicKeyBodyInBase64 { get; set; }

    /// <inheritdoc cref="ISignInfo.SignOk" />
    public bool SignOk => CertValid && SgnValid;
}
