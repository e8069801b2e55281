using System.Text.Json.Serialization;

namespace Processor.Interfaces.DTO.Decrypt.DecryptSoapMy;

public class InputDto : DecryptInputDto
{
}

public class OutputDto : DecryptOutputDto
{
}
