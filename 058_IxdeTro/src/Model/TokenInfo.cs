/*
 * Settable data holder that describes a token: its slot id, numeric token type, format type,
 * version string, name and serial number. The class itself performs no checks or conversions on
 * these values.
 */
using IxdeTro.Interface.Data.InternalAbstract;

namespace IxdeTro.Model;

internal class TokenInfo : ITokenInfo
{
    /// <inheritdoc cref="ITokenInfo.SlotId" />
    public ulong SlotId { get; set; }

    /// <inheritdoc cref="ITokenInfo.TokenType" />
    public uint TokenType { get; set; }

    /// <inheritdoc cref="ITokenInfo.FormatType" />
    public TokenFormatType FormatType { get; set; }

    /// <inheritdoc cref="ITokenInfo.Version" />
    public string Version { get; set; }

    /// <inheritdoc cref="ITokenInfo.TokenName" />
    public string TokenName { get; set; }

    /// <inheritdoc cref="ITokenInfo.SerialNumber" />
    public string SerialNumber { get; set; }
}
