/*
 * Certificate listing request with no added fields.
 */
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.Token.TokenGetCertificates;

public class InputDto : MinimalInputUniversalObjectDto
{
}
