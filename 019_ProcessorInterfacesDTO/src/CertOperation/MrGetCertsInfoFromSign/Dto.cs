using System.Text.Json.Serialization;
using System;
using System.IO;
using Processor.Interfaces.DTO.BaseInfo;
using Processor.Interfaces.DTO.CertOperation.Common;
using Telbenix.Optimization.JsonToStreamOperations.Abstractions.JsonPropertyConverter;

namespace Processor.Interfaces.DTO.CertOperation.MrGetCertsInfoFromSign;

public class InputDto : MinimalInputUniversalObjectDto, IDisposable
{
    [StreamConverter]
    [JsonPropertyName("signDataB64")]
    public Stream SignDataB64 { get; set; }
    public void Dispose() => SignDataB64?.Dispose();
}

public class OutputDto : StoredCertInfos
{
    public OutputDto() { }
    public OutputDto(StoredCertInfos infos) { Certificates = infos?.Certificates; }
}
