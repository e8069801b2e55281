/*
 * Holds only a certificate request's bytes and its container name.
 */
using IxdeTro.Interface.Data.ReenroleManager;

namespace IxdeTro.Model.ReenroleManager;

internal class ShortCertRequestResult : IShortCertRequestResult
{
    public byte[] BdRequest { get; set; }
    public string ContainerName { get; set; }
}
