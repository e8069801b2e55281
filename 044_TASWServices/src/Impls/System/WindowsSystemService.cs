/*
 * Inspects and changes per-user file associations on Windows through the registry, and restarts
 * the machine via shutdown.exe. The existence check reads the user's FileExts entry for the
 * extension, preferring its UserChoice ProgId and falling back to its OpenWithList. Writing an
 * association replaces the UserChoice subkey and then notifies the shell. Both the write and
 * CanChangeFileAssociation are gated by CanExecuteOnOS, which compares the OS build reported by
 * the injected data collector.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Helpers.ProcessSup;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Telbenix.SystemData.Abstractions;
using Telbenix.SystemData.Abstractions.Enums;
using Telbenix.SystemData.Enums;
using TA.Services.Interfaces.ServiceProviderAdapter;
using TA.SW.Abstractions.Exceptions;
using TA.SW.Abstractions.Exceptions.System;
using TA.SW.Abstractions.Services.System;
using TA.SW.Services.Helpers;
using TA.SW.Services.Impls.System.Base;
namespace TA.SW.Services.Impls.System;

/// <inheritdoc />
public class WindowsSystemService : SystemService
{
    private readonly IDataCollector _dataCollector;

    /// <summary>
    /// Relative to HKEY_CURRENT_USER; the extension string is appended as given to form the subkey.
    /// </summary>
    private const string FileExtensionsPath = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts";
    
    public WindowsSystemService(ILogger<WindowsSystemService> logger, IServiceProviderAdapter serviceProviderAdapter, 
        IDataCollector dataCollector) : base(logger, serviceProviderAdapter)
    {
        _dataCollector = dataCollector;
    }

    /// <inheritdoc />
    public override bool IsFileExtensionAssociationExists(string extension)
    {
        Logger.LogInformation("Пытаемся получить информацию об ассоциации с расширением " + extension);
            if (string.IsNullOrWhiteSpace(extension))
                throw new ArgumentException(nameof(extension));
            Logger.LogInformation("Ищем подходящий ключ");
            // No FileExts entry for the extension means no association.
            using (var registryKey = Registry.CurrentUser.OpenSubKey($@"{FileExtensionsPath}\" + extension))
            {
                if (registryKey is null)
                    return false;
                
                Logger.LogInformation("Проверяем наличие ассоциации");
                using (var fileExtKey = registryKey.OpenSubKey("UserChoice"))
                {
                    var progId = (string?)fileExtKey?.GetValue("ProgId");
                    // When UserChoice names a ProgId, the answer depends only on whether that
                    // class exists under HKEY_CLASSES_ROOT, and OpenWithList is not consulted.
                    if (progId != null)
                    {
                        Logger.LogInformation("Проверяем существование ассоциированного ПО. ProgId: " + progId);
                        using(var classesRoot = Registry.ClassesRoot.OpenSubKey(progId))
                            return classesRoot != null;
                    }

                    using (var openWithKey = registryKey.OpenSubKey("OpenWithList"))
                    {
                        // Fallback used only without a UserChoice ProgId: any value in
                        // OpenWithList counts as an association.
                        return openWithKey != null && openWithKey.GetValueNames().Any();   
                    }
                }
            }
    }

    /// <inheritdoc />
    public override bool CanChangeFileAssociation()
    {
        Logger.LogInformation("Проверяем возможность изменения ассоциации");
        return CanExecuteOnOS();
    }

    /// <inheritdoc />
    public override void SetFileExtensionAssociation(string extension, string softwareProgramId)
    {
        Logger.LogInformation("Пытаемся установить ассоциацию с расширением " + extension);
        // Checked before argument validation, so on unsupported builds even invalid arguments
        // produce PlatformNotSupportedException.
        if(!CanExecuteOnOS())
            throw new PlatformNotSupportedException("Метод не поддерживается на текущем устройстве пользователя");
        if (String.IsNullOrWhiteSpace(extension))
            throw new ArgumentException(nameof(extension));
        if (String.IsNullOrWhiteSpace(softwareProgramId))
            throw new ArgumentException(nameof(softwareProgramId));
        
        Logger.LogInformation("Ищем информацию о подходящем ПО");
        // The ProgId must exist as a class under HKEY_CLASSES_ROOT before anything is written.
        using (var extKey = Registry.ClassesRoot.OpenSubKey(softwareProgramId))
        {
            if(extKey is null)
                throw new RegistryKeyNotFoundException("Не удалось найти подходящее ПО для [" + softwareProgramId + "]");

            var subKey = $@"{FileExtensionsPath}\" + extension + @"\UserChoice";
            
            using (var fileExtKey = Registry.CurrentUser.OpenSubKey(subKey))
            {
                // An existing UserChoice is deleted and then recreated below rather than edited in
                // place.
                if(fileExtKey != null)
                    Registry.CurrentUser.DeleteSubKey(subKey);
            }

            Logger.LogInformation("Устанавливаем ассоциацию");
            using (var fileExt = Registry.CurrentUser.CreateSubKey(subKey, RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                // The null-conditional skips the write if no key was returned, while the shell
                // notification still runs.
                fileExt?.SetValue("ProgId", softwareProgramId);
                
                Logger.LogInformation("Обновляем оболочку");
                // Tells the shell that associations changed so it picks up the new ProgId.
                WinApiAdapter.SHChangeNotify(NativeEnums.HChangeNotifyEventID.SHCNE_ASSOCCHANGED, 
                    NativeEnums.HChangeNotifyFlags.SHCNF_IDLIST);
            }
        }
    }

    /// <inheritdoc />
    protected override void RebootOS()
    {
        try
        {
            // Requests a restart after 5 seconds and waits for shutdown.exe to exit before
            // checking its code.
            var process = ProcessRunner.CreateProcessFor("shutdown.exe", "-r -t 5");
            process.Start();
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                // Exit code 116 is treated like 0, and any other nonzero code becomes a
                // RebootException.
                if (process.ExitCode == 116)
                    return;
                throw new RebootException($"Не удалось выполнить перезагрузку. Код выхода при этом [{process.ExitCode}]");
            }
        }
        catch(Win32Exception ex)
        {
            // Native error 1223 is logged as a warning and surfaces as
            // UnauthorizedAccessException; other Win32 codes are wrapped in RebootException.
            if (ex.NativeErrorCode == 1223)
            {
                Logger.LogWarning("Ошибка при попытке перезагрузки в связи с отказом юзера это сделать");
                throw new UnauthorizedAccessException();
            }

            Logger.LogError($"Виндовая ошибка при попытке перезагрузки. Код ошибки при этом [{ex.NativeErrorCode}]");
            throw new RebootException(ex);
        }
        catch(RebootException)
        {
            // Rethrown unchanged so the general handler below does not wrap it a second time.
            throw;
        }
        catch(Exception ex)
        {
            Logger.LogError(ex, "Ошибка при попытке отправить на перезапуск");
            throw new RebootException(ex);
        }
    }

    private bool CanExecuteOnOS()
    {
        // True only for builds below the Win8 value of OSBuilder; the build string must parse as
        // an int or this throws.
        return int.Parse(_dataCollector.GetOsData.Version.Build) < (int)OSBuilder.Win8;
    }
}
