/*
 * Initialization request with no fields of its own.
 */
using Processor.Interfaces.DTO.BaseInfo;

namespace Processor.Interfaces.DTO.Token.TokenInitialize;

public class InputDto : MinimalInputUniversalObjectDto
{
    
}
