namespace QuataVik.Services.Legacy.Protocol;

/// <summary>A key and value of a fiscal terminal packet.</summary>
internal readonly record struct LegacyFiskalPacketField(string Key, string Value);
