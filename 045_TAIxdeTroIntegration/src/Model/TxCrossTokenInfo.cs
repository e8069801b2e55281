/*
 * Token info type that implements the library's ITokenInfo, with static converters to and from the
 * service's TokenInfoExtended.
 */
using Processor.Interfaces.DTO.Storage.Common;
using IxdeTro.Interface.Data.InternalAbstract;

namespace TA.IxdeTro.Integration.Model;

public class TxCrossTokenInfo : ITokenInfo
{
        
    public ulong SlotId { get; set; }

    
    public uint TokenType { get; set; }

    
    public TokenFormatType FormatType { get; set; }

        
    public string Version { get; set; }

        
    public string TokenName { get; set; }

        
    public string SerialNumber { get; set; }

    /// <summary>
    /// Both converters map null to null and copy only SlotId and TokenType. Version, TokenName,
    /// SerialNumber and FormatType stay at their defaults, so a round trip keeps only those two
    /// fields.
    /// </summary>
    public static ITokenInfo ConvertTokenInfo(TokenInfoExtended taTokenInfo)
    {
        if (taTokenInfo == null)
        {
            return null;
        }

        return new TxCrossTokenInfo()
        {
            SlotId = taTokenInfo.SlotId,
            TokenType = taTokenInfo.TokenType,
        };
    }

    public static TokenInfoExtended ConvertTokenInfo(ITokenInfo txTokenInfo)
    {
        if (txTokenInfo == null)
        {
            return null;
        }

        return new TokenInfoExtended()
        {
            SlotId = txTokenInfo.SlotId,
            TokenType = txTokenInfo.TokenType,
        };
    }
}
