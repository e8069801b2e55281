/*
 * Reuses StoredCertInfos unchanged as the certificate list result.
 */
using Processor.Interfaces.DTO.CertOperation.Common;

namespace Processor.Interfaces.DTO.Token.TokenGetCertificates;

public class OutputDto : StoredCertInfos
{
}
