/*
 * Attached-signing result; all of its members, including Dispose, come from SignResultDto.
 */
using Processor.Interfaces.DTO.Sign.Common;

namespace Processor.Interfaces.DTO.Sign.MrSignAttach;

public class OutputDto : SignResultDto
{
}
