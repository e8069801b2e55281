/*
 * Turns a folder path into one of four outcomes: BadDirectory, NoAccess, Success or
 * SuccessDirCreated. First it checks that the path is non-empty, fully qualified and on an
 * existing drive root. Then it creates the folder if it is missing, and finally asks the file
 * system assistant whether files and subfolders can be created there. Each rejection is logged as
 * a warning with the path.
 */
using System;
using System.IO;
using TA.OS.AutoImport.Abstractions.Enums;
using TA.OS.AutoImport.Abstractions.Interfaces;
using Microsoft.Extensions.Logging;
using TA.Services.Interfaces.ServiceProviderAdapter;
using Helpers.Interfaces;


namespace TA.OS.AutoImport;
/// <inheritdoc cref="IDirectoryPreparer"/>
public class DirectoryPreparer : IDirectoryPreparer
{
    private readonly ILogger<DirectoryPreparer> _logger;
    private readonly IFileSystemAssistant _fileSystemAssistant;

    public DirectoryPreparer(ILogger<DirectoryPreparer> logger, IFileSystemAssistant fileSystemAssistant)
    {
        _logger = logger;
        _fileSystemAssistant = fileSystemAssistant;
    }

    /// <inheritdoc />
    public DirectoryPreparationResult PrepareDirectory(string path)
    {
        var isPathReal = IsDirectoryPathReal(path);
        if (!isPathReal)
        {
            return DirectoryPreparationResult.BadDirectory;
        }

        // The variable is set to true only when this call creates the directory. True therefore
        // leads to SuccessDirCreated, and false to Success.
        var isDirectoryAlreadyExist = false;
        
        if (!Directory.Exists(path))
        {
            try
            {
                // Only UnauthorizedAccessException is turned into NoAccess. Any other exception
                // from creating the folder reaches the caller.
                Directory.CreateDirectory(path);
            }
            catch (UnauthorizedAccessException)
            {
                Log(path, "Не смогли создать директорию, которой не было!");
                
                return DirectoryPreparationResult.NoAccess;
            }

            isDirectoryAlreadyExist = true;
        }

        // Writability is checked both for folders that already existed and for ones created just
        // now.
        var isDirectoryWritable = IsDirectoryWritable(path);
        
        if (!isDirectoryWritable)
        {
            return DirectoryPreparationResult.NoAccess;
        }
        
        if (!isDirectoryAlreadyExist)
        {
            return DirectoryPreparationResult.Success;
        }
        
        return DirectoryPreparationResult.SuccessDirCreated;
    }

    /// <summary>
    /// Записать ошибку 
    /// </summary>
    /// <param name="directoryPath">Путь к директории</param>
    /// <param name="message">Описание проблемы</param>
    private void Log(string directoryPath, string message)
    {
        _logger.LogWarning("При проверке директории [" + directoryPath + "] возникла ошибка [" + message + "]");
    }

    /// <summary>
    /// Квалифицированная ли это директория
    /// </summary>
    private bool IsDirectoryPathReal(string directoryPath)
    {
        // Both null and "" are rejected before any Path call.
        if (string.IsNullOrEmpty(directoryPath))
        {
            Log(directoryPath, "Передан пустой путь описания директории!");

            return false;
        }

        // On Windows, "C:\data" passes, while "C:data" and "data" fail because they depend on the
        // current drive or folder.
        if (!Path.IsPathFullyQualified(directoryPath))
        {
            Log(directoryPath, "Указан не квалифицированный путь!");

            return false;
        }

        if (!Path.IsPathRooted(directoryPath))
        {
            Log(directoryPath, "Указан путь к директории не относительно диска!");

            return false;
        }

        // For example, "D:\in\org" has the root "D:\". If that drive does not exist, the path is
        // rejected before any folder is created.
        if (!Directory.Exists(Path.GetPathRoot(directoryPath)))
        {
            Log(directoryPath, "У переданного пути указан диск, которого нет на компе!");

            return false;
        }

        return true;
    }

    /// <summary>
    /// В директорию можно ли писать
    /// </summary>
    private bool IsDirectoryWritable(string directoryPath)
    {
        // Subfolder creation is checked only after the file check succeeds. Either failure is
        // logged and yields NoAccess.
        if (!_fileSystemAssistant.IsDirectoryWritable(directoryPath, false))
        {
            Log(directoryPath, $"При попытке проверить директорию [{directoryPath}] на возможность создания файлов возникла ошибка!");

            return false;
        }
        
        if (!_fileSystemAssistant.IsDirectoryCanCreateNew(directoryPath))
        {
            Log(directoryPath, $"При попытке проверить директорию [{directoryPath}] на возможность создания под-директорий возникла ошибка!");
            
            return false;
        }

        return true;
    }
}
