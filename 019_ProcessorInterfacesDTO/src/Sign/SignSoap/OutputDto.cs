/*
 * SOAP signing result; SignContent and Dispose are inherited from SignResultDto.
 */
using Processor.Interfaces.DTO.Sign.Common;

namespace Processor.Interfaces.DTO.Sign.SignSoap;

public class OutputDto : SignResultDto
{
}
