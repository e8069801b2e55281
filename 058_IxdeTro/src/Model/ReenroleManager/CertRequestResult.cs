/*
 * Holds a certificate request's bytes, container name and storage details, and serves both the
 * full and the short request-result interfaces.
 */
using IxdeTro.Interface.Data.ReenroleManager;

namespace IxdeTro.Model.ReenroleManager;

internal class CertRequestResult : ICertRequestResult, IShortCertRequestResult
{
    public byte[] BdRequest { get; set; }
    public string ContainerName { get; set; }
    public int StorageType { get; set; }
    public string StorageName { get; set; }
    public string VolumeLabel { get; set; }
    public string TokenAppType { get; set; }
}
