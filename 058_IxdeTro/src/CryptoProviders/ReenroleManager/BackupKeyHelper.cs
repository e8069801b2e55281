/*
 * Makes a backup copy of a key container under a new name through ContainerDublicateCreator.
 * BackupKey builds the copy's name from the source container name and a zero-padded backup
 * counter, then picks the target store and the cross-registry flag. It then loops: it offers the
 * name to the container-name enquirer, treats an empty answer as cancellation by the user, and
 * tries to create the duplicate until one attempt succeeds. One specific native error leads to a
 * single retry with the container name parsed again from the original input.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using NativeLibs.Interfaces;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Helper.ReenroleManager;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.ReenroleManager;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;

namespace IxdeTro.CryptoProviders.ReenroleManager;

internal class BackupKeyHelper
{
    private readonly IElraVo _cryptoNativeApi;
    private readonly IVellaTecTokenLogon _tokenLogon;
    private readonly ICryptHelper _cryptHelper;
    private readonly ICrossCryptoContainerNameEnquirer _crossCryptoContainerNameEnquirer;
    private readonly ICryptoLoggerAdapter _logger;

    public BackupKeyHelper(IElraVo cryptoNativeApi, IVellaTecTokenLogon tokenLogon,
        ICryptHelper cryptHelper, ICrossCryptoContainerNameEnquirer nameEnquirer, ICryptoLoggerAdapter logger)
    {
        _cryptoNativeApi = cryptoNativeApi;
        _tokenLogon = tokenLogon;
        _cryptHelper = cryptHelper;
        _crossCryptoContainerNameEnquirer = nameEnquirer;
        _logger = logger;
    }

    /// <summary>
    /// Паблик метод резервного копировнаия ключа
    /// </summary> 
    public void BackupKey(BackupKeyParams backupKeyParams)
    {
        if (string.IsNullOrEmpty(backupKeyParams.ContainerName))
        {
            throw new TxArgumentException(nameof(backupKeyParams.ContainerName)).LogException(_logger);
        }

        string newName = backupKeyParams.ContainerName;
        // The copy's name is the source name cut at the first "||", then stripped up to its last
        // backslash, plus a dot and the counter padded to three digits: "store\key||x" with
        // BackupCount 7 becomes "store\key", then "key", then "key.007"; counts of 1000 or more
        // keep all their digits.
        int clientDiv = newName.IndexOf("||", StringComparison.Ordinal);
        if (clientDiv != -1)
        {
            newName = newName.Substring(0, clientDiv);
        }

        int lastSlashEl = newName.LastIndexOf('\\');
        // A backslash at index 0 is kept, since only a position greater than zero strips the
        // prefix.
        if (lastSlashEl > 0)
        {
            newName = newName.Substring(lastSlashEl + 1);
        }

        newName = string.Format("{0}.{1:D3}", newName, backupKeyParams.BackupCount);
        bool secondContainer = backupKeyParams.BothStores;
        bool crossRegDubl = false;

        var containerDublicateParams = new ContainerDublicateCreator.CreateContainerDublicateExtParams(backupKeyParams.LocalProvider)
        {
            StoreLocation = backupKeyParams.StoreLocation,
            Password = backupKeyParams.SenderPassword,
            StorageName = backupKeyParams.StorageName,
            ResponderPassword = backupKeyParams.ResponderPassword,
            ContainerName = ReenrollManagerHelper.ParseContainerName(backupKeyParams.ContainerName),
            NewName = newName
        };

        // With BothStores set, a parsed name containing "REGISTRY" gets "1" appended and the store
        // is forced to CurrentUser, so CrossRegDubl is true only when BothStores is off and the
        // caller asked for LocalMachine.
        if (secondContainer && containerDublicateParams.ContainerName.Contains("REGISTRY"))
        {
            containerDublicateParams.ContainerName += "1";
        }

        if (secondContainer)
        {
            containerDublicateParams.StoreLocation = StoreLocation.CurrentUser;
        }

        if (containerDublicateParams.StoreLocation == StoreLocation.LocalMachine)
        {
            crossRegDubl = true;
        }

        containerDublicateParams.CrossRegDubl = crossRegDubl;

        var dublicateCreator = new ContainerDublicateCreator(_cryptoNativeApi, _tokenLogon, _cryptHelper, _logger);

        do
        {
            // Each pass hands the current NewName back to the enquirer, so a retry starts from the
            // name last offered rather than the derived one.
            containerDublicateParams.NewName = _crossCryptoContainerNameEnquirer.EnquireContainerName(containerDublicateParams.NewName);

            if (string.IsNullOrEmpty(containerDublicateParams.NewName))
            {
                throw new IxdeTroException(ErrorCodes.UserCancelledOperation,
                    "Создание резервной копии отменено пользователем").LogException(_logger);
            }

            try
            {
                // A false result loops back to ask for a name again; only a successful duplicate
                // reaches the break.
                if (!dublicateCreator.CreateDublicate(containerDublicateParams))
                {
                    continue;
                }
            }
            catch (Exception)
            {
                // On this one native error code the container name is rebuilt from the original
                // input, which drops any "1" suffix added above, and creation is retried once; an
                // exception from that retry is not caught here, and any other error is rethrown
                // unchanged.
                if (_cryptoNativeApi.GetLastError == -2146893802)
                {
                    containerDublicateParams.ContainerName = ReenrollManagerHelper.ParseContainerName(backupKeyParams.ContainerName);
                    if (!dublicateCreator.CreateDublicate(containerDublicateParams))
                    {
                        continue;
                    }
                }
                else
                {
                    throw;
                }
            }

            break;
        } while (true);
    }
}
