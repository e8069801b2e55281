using System.Text.Json.Serialization;

namespace Processor.Interfaces.DTO.Encrypt.EncryptXml;

public class InputDto : EncryptInputDto
{
}

public class OutputDto : EncryptOutputDto
{
}
