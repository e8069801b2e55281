/*
 * Describes one key storage location and its optional token. Equals and GetHashCode use the same
 * members, and the token counts only through its SlotId and TokenType.
 */
using System;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Data.ReenroleManager;

namespace IxdeTro.Model.ReenroleManager;

internal class StorageInfo : IStorageInfo
{
    public string Name { get; set; }
    public int Type { get; set; }
    public bool HasSpace { get; set; }
    public string VolumeLabel { get; set; }
    public string SerialNumber { get; set; }
    public ITokenInfo TokenInfo { get; set; }

    public override bool Equals(object obj)
    {
        // The null-conditional access lets both TokenInfo values be null, so two storages without
        // a token are equal when the other five members match.
        return obj is StorageInfo storageInfo &&
                    Name == storageInfo.Name &&
                    Type == storageInfo.Type &&
                    HasSpace == storageInfo.HasSpace &&
                    VolumeLabel == storageInfo.VolumeLabel &&
                    SerialNumber == storageInfo.SerialNumber &&
                    TokenInfo?.SlotId == storageInfo.TokenInfo?.SlotId &&
                    TokenInfo?.TokenType == storageInfo.TokenInfo?.TokenType;
    }

    public override int GetHashCode()
    {
        HashCode hashCode = new HashCode();
        hashCode.Add(Name);
        hashCode.Add(Type);
        hashCode.Add(HasSpace);
        hashCode.Add(VolumeLabel);
        hashCode.Add(SerialNumber);

        // Token fields are hashed only when a token is present, which keeps the hash consistent
        // with Equals treating two absent tokens as equal.
        if (TokenInfo is not null)
        {
            hashCode.Add(TokenInfo.SlotId);
            hashCode.Add(TokenInfo.TokenType);
        }

        return hashCode.ToHashCode();
    }
}
