using System.Text.Json.Serialization;
using System.Collections.Generic;
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.CertOperation.Common;

namespace Processor.Interfaces.DTO.CertOperation.GetCertificatesFromStore;

public class InputDto : MinimalInputUniversalObjectDto
{
    [JsonPropertyName("gostOnly")]
    public bool GostOnly { get; set; }
    [JsonPropertyName("validatePrivateKey")]
    public bool ValidatePrivateKey { get; set; }
}

public class OutputDto : StoredCertExtInfos
{
    public OutputDto() { }
    public OutputDto(StoredCertExtInfos infos) { Certificates = infos?.Certificates; }
}
