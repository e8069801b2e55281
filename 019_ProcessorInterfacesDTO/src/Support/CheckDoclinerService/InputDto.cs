/*
 * Status request with no fields beyond MinimalInputUniversalObjectDto.
 */
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.Support.CheckDoclinerService;

public class InputDto : MinimalInputUniversalObjectDto
{
}
