/*
 * Request that carries nothing beyond MinimalInputUniversalObjectDto.
 */
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.Support.TryLaunchAsAdmin;

public class InputDto : MinimalInputUniversalObjectDto
{
}
