/*
 * Version request that adds nothing to MinimalInputUniversalObjectDto.
 */
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.Support.GetCspVersion;

public class InputDto : MinimalInputUniversalObjectDto
{
}
