using IxdeTro.Interface.Data.InternalAbstract;
using Processor.Interfaces.DTO.Storage.Common;

namespace TA.IxdeTro.Integration.Model;

public static class TokenInfoExtensions
{
    /// <summary>The client's token description to the crypto library's (slot and type).</summary>
    public static ITokenInfo ConvertTokenInfo(this TokenInfoExtended tokenInfo)
        => TxCrossTokenInfo.ConvertTokenInfo(tokenInfo);
}
