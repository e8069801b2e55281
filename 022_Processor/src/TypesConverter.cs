using Helpers.Strings;
using IxdeTro.Interface.Data.ReenroleManager;
using IxdeTro.Interface.Enums;
using Processor.Interfaces.DTO.Storage.GetStoragesInfo;
using TA.IxdeTro.Integration.Extensions;

namespace Processor;

/// <summary>The crypto library's types to the processor's answers.</summary>
internal static class TypesConverter
{
    /// <summary>A token storage is named by its token; others by their own name.</summary>
    public static StorageInfo Convert(IStorageInfo storage) =>
        new()
        {
            Name = storage.Name,
            ShortName = storage.Type == CspStorageTypes.Token && storage.TokenInfo?.TokenName != null
                ? storage.TokenInfo.TokenName
                : storage.Name,
            NameBase64 = storage.Name.ConvertToBase64(),
            Type = storage.Type,
            HasSpace = storage.HasSpace,
            VolumeLabel = storage.VolumeLabel,
            TokenInfo = storage.TokenInfo?.ConvertTokenInfoExtended(),
            SerialNumber = storage.SerialNumber
        };
}
