/*
 * Internal helper extensions used by the collectors. PropertyList gives a reflection-based text
 * dump, used for certificate token info. GenerateActualValidatorForMy builds the validator for the
 * personal store, and ConvertToOut maps library storage info to the outgoing CryptoStorage model.
 * RunBashCommand runs a command through IProcessRunner.
 */
using IxdeTro.Interface;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Models.Validators;
using Telbenix.SystemData.Abstractions.Hardware;
using Telbenix.SystemData.Abstractions.Support;
using Telbenix.SystemData.Models;
using Telbenix.SystemData.InternalAbstractions;
using Telbenix.SystemData.InternalAbstractions.Models;
using System.Reflection;
using System.Text;
using IxdeTro.Interface.Data.ReenroleManager;



namespace Telbenix.SystemData.Support
{
    internal static class ExtensionMethods
    {
        /// <summary>
        /// Простая конвертация свойств класса в "читабельную" форму с переносом строк
        /// </summary>
        /// <param name="obj">Любой класс, структура</param>
        /// <returns></returns>
        internal static string PropertyList(this object obj)
        {
            // Each public property becomes one line of the form "Name: value", and a null value
            // leaves just "Name: ". A null obj throws at GetType.
            PropertyInfo[] properties = obj.GetType().GetProperties();
            StringBuilder sb = new StringBuilder();
            foreach (PropertyInfo info in properties)
                sb.AppendLine(info.Name + @": " + info.GetValue(obj, null)?.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Создание валидатора, который проверяет хранилища Current User, My
        /// </summary>
        /// <param name="lib">Библиотека</param>
        /// <returns></returns>
        internal static IX509CertificateTx2Validator GenerateActualValidatorForMy(this IIxdeTro lib)
        {
            var certOp = lib.IxdeTroCertificateOperations;

            // Self-signature and private-key checks are on; revocation, chain and validity-period
            // checks are off, so the certificate dates are not checked by this validator.
            var config = new CommonValidatorParams
            {
                // true - коробит
                CheckCrl = false,
                CheckSelfSign = true,
                // true - коробит
                CheckChain = false,
                ValidatePrivateKey = true,
                CheckTimeValidity =  false,
            }; 
            return certOp.CreateValidator(config);
        }

        /// <summary>
        /// Конвертация объекта хранилища из кросса в актуальный для отправки
        /// </summary>
        /// <param name="storageInfo">Хранилище из кросс-крипто</param>
        /// <returns></returns>
        internal static ICryptoStorage ConvertToOut(this IStorageInfo storageInfo)
        {
            // The base fields are copied as they are. ShortName is then chosen from the token
            // data, if there is any.
            var defaultStorage = new CryptoStorage
            {
                HasSpace = storageInfo.HasSpace,
                Name = storageInfo.Name,
                VolumeLabel = storageInfo.VolumeLabel,
                Type = storageInfo.Type,
                SerialNumber = storageInfo.SerialNumber
            };

            if (storageInfo.TokenInfo != null)
            {   
                defaultStorage.TokenInfo = new TokenInfo
                {
                    TokenType = storageInfo.TokenInfo.TokenType,
                    SlotId = storageInfo.TokenInfo.SlotId
                };

                // For example, token name "A" with serial "12" gives "A 12". A non-empty Version
                // replaces this with the version plus the storage's own SerialNumber, not the
                // token's.
                defaultStorage.ShortName = storageInfo.TokenInfo.TokenName + @" " + storageInfo.TokenInfo.SerialNumber;

                // Старый токен - отображаем только версию и серийник
                if (!string.IsNullOrEmpty(storageInfo.TokenInfo.Version))
                {
                    defaultStorage.ShortName = storageInfo.TokenInfo.Version + @" " + defaultStorage.SerialNumber;
                    defaultStorage.TokenInfo.Version = storageInfo.TokenInfo.Version;
                }

                // Формат токена - добавляем если не кросс
                if (storageInfo.TokenInfo.FormatType != default) // формат не кросс
                {
                    // FormatType is copied as text only when it differs from its enum's default
                    // value. Otherwise it stays unset.
                    defaultStorage.TokenInfo.FormatType = storageInfo.TokenInfo.FormatType.ToString();
                }
            }
            else
            {
                    // Without token info, the storage name also serves as the short name.
                    defaultStorage.ShortName = storageInfo.Name;
            }
            
            return defaultStorage;
        }
        internal static ProcessResultInfo RunBashCommand(this IProcessRunner processRunner, string command)
        {
            // The command is placed between double quotes after -c, so bash parses it as a single
            // script string. The result is whatever RunProcess returns.
            var processRunArgs = new ProcessRunArgs
            {
                Name = @"/bin/bash",
                Arguments = @"-c " + '"' + command + '"'
            };
            return processRunner.RunProcess(processRunArgs);
        }
    }
}
