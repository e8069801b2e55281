/*
 * Holds the auto-import parameters for each organization, keyed by the normalized path of its
 * watched directory. AddNewOrg first checks or creates the directory through IDirectoryPreparer,
 * then stores an OSImportParams built from the container. Lookups work by directory, by a file's
 * parent directory, or by organization id; the id lookup scans all entries. The list and getter
 * methods throw FailedToFoundImportParamsException when nothing is registered or no match exists.
 * The existence check instead returns false.
 */
namespace TA.OS.AutoImport.ImportParamsAdapter
{
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using Abstractions.Exceptions;
  using Abstractions.Interfaces;
  using Abstractions.Interfaces.ImportParams;
  using Abstractions.Models.DB;
  using global::Helpers.Exceptions;
  using global::Helpers.Strings;
  using Microsoft.Extensions.DependencyInjection;
  using Microsoft.Extensions.Logging;
  using OS.AutoImport.Abstractions.Enums;


  /// <inheritdoc cref="IOSImportParamsAdapter"/>
  public class OSImportParamsAdapter : IOSImportParamsAdapter
  {
    private readonly ILogger<OSImportParamsAdapter> _logger;
    private readonly IDirectoryPreparer _directoryPreparer;
    /// <summary>
    /// Used only to construct OSImportParams instances with container-supplied dependencies.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// Key is the directory path after NormalizePath. Both AddNewOrg and every lookup normalize, so
    /// keys and queries compare in the same form.
    /// </summary>
    private readonly ConcurrentDictionary<string, IOSImportParams> _importParams;

    /// <inheritdoc />
    public OSImportParamsAdapter
    (
      ILogger<OSImportParamsAdapter> logger,
      IDirectoryPreparer directoryPreparer,
      IServiceProvider serviceProvider
    )
    {
      _logger = logger;
      _directoryPreparer = directoryPreparer;
      _serviceProvider = serviceProvider;
      _importParams = new ConcurrentDictionary<string, IOSImportParams>();
    }

    /// <inheritdoc />
    public bool AnyDataContains => _importParams.Any();

    /// <inheritdoc />
    public IEnumerable<string> GetAllDirectories => GetAllDirectoriesInternal();

    /// <inheritdoc />
    public IEnumerable<IOSImportParams> GetParams => GetAllImportParams();

    /// <inheritdoc />
    public IOSImportParams GetParam(Guid orgId)
    {
      // Linear scan by OrgId. When nothing matches, FirstOrDefault returns the default pair, which
      // IsEmpty detects, so null is returned instead of throwing.
      var pair = _importParams.FirstOrDefault(q => q.Value.OrgId == orgId);
      return pair.IsEmpty() ? null : pair.Value;
    }

    /// <inheritdoc />
    public IOSImportParams GetParamsForDirectory(string directory)
    {
      if (string.IsNullOrEmpty(directory))
      {
        throw new ArgumentNullException(nameof(directory), "Переданный путь к директории пустой!");
      }

      // The same string serves as the lookup key and as the text of the error message.
      return GetParamsForDirectory(directory, directory);
    }

    /// <inheritdoc />
    public IOSImportParams GetParamsForFileInDirectory(string pathToFile)
    {
      if (string.IsNullOrEmpty(pathToFile))
      {
        throw new ArgumentNullException(nameof(pathToFile), "Переданный путь к файлу пустой!");
      }

      // GetFullPath resolves a relative path against the current working directory. For example,
      // "in/a.xml" with working directory /app gives parent directory /app/in.
      var fileInfo = new FileInfo(Path.GetFullPath(pathToFile));

      var dirPath = fileInfo.Directory?.FullName.NormalizePath();

      if (string.IsNullOrEmpty(dirPath))
      {
        throw new FailedToFoundImportParamsException
          ($"Не удалось определить имя директории для файла [{pathToFile}]");
      }

      // The original file path is passed so that an error names the file the caller asked about,
      // not its directory.
      return GetParamsForDirectory(dirPath, pathToFile);
    }

    /// <inheritdoc />
    public bool CheckDirectoryOfFileCanOperate(string pathToFile)
    {
      if (string.IsNullOrEmpty(pathToFile))
      {
        throw new ArgumentNullException(nameof(pathToFile), "Переданный путь к файлу пустой!");
      }

      var fileInfo = new FileInfo(Path.GetFullPath(pathToFile));

      var dirPath = fileInfo.Directory?.FullName.NormalizePath();

      if (string.IsNullOrEmpty(dirPath))
      {
        return false;
      }

      // Matches the normalized parent directory exactly against the registered keys with the
      // default string comparison. Files in subfolders of a watched directory therefore do not
      // match.
      return _importParams.Keys.Contains(dirPath);
    }

    /// <inheritdoc />
    public bool AddNewOrg(OrgData orgData)
    {
      var prepareStatus = _directoryPreparer.PrepareDirectory(orgData.PathToFolder);

      // Only OK and CreatedNow allow registration. Any other status throws, and nothing is added.
      if (prepareStatus is not DirectoryPreparationResult.OK
          && prepareStatus is not DirectoryPreparationResult.CreatedNow)
      {
        throw new BadDirectoryException
        (
          $"Добавление организации с id [{orgData.OrgId}] не удалось так как проверка директории [{orgData.PathToFolder}] дала статус [{prepareStatus.ToString()}]",
          orgData.PathToFolder,
          prepareStatus,
          orgData.OrgId
        );
      }


      // TryAdd returns false when the normalized path is already registered. The existing entry is
      // kept and the freshly created OSImportParams is dropped. Only the directory is checked for
      // duplicates, so the same OrgId under another path gets a second entry.
      var result = _importParams.TryAdd(orgData.PathToFolder.NormalizePath(),
        ActivatorUtilities.CreateInstance<OSImportParams>(_serviceProvider, orgData));

      _logger.LogInformation
      (
        $"Организация с id [{orgData.OrgId}] добавлена в список для автоимпорта с директорией [{orgData.PathToFolder}] со статусом [{result}]"
      );
      return result;
    }

    /// <inheritdoc />
    public bool RemoveOrg(Guid orgId)
    {
      _logger.LogInformation($"Запрос на удаление организации с id [{orgId}] из списка организаций");

      // Finds the entry by OrgId; with several entries for one id, only the first enumerated is
      // removed.
      var dataPair = _importParams.FirstOrDefault(q => q.Value.OrgId == orgId);

      if (dataPair.IsEmpty())
      {
        _logger.LogWarning
          (string.Format("Не удалось удалить данные о директории с id [{0}] так как данных не найдено в списке!",
            orgId));
        return false;
      }

      // Returns false if the key was removed by another caller between the scan and this call.
      var res = _importParams.Remove(dataPair.Key, out _);
      _logger.LogInformation(
        $"Удалили данные по автоимпорту для организации с id [{orgId}] со статусом [{res}]");

      return res;
    }


    private List<string> GetAllDirectoriesInternal()
    {
      // Throws instead of returning an empty list, so callers must check AnyDataContains first.
      if (!AnyDataContains)
      {
        throw new FailedToFoundImportParamsException
        (
          $"Не найден параметров описывающих корректные данные для начала работы автоимпорта!"
        );
      }

      // ToList returns a copy, so later additions or removals do not change the caller's list.
      return _importParams.Keys.ToList();
    }

    private List<IOSImportParams> GetAllImportParams()
    {
      if (!AnyDataContains)
      {
        throw new FailedToFoundImportParamsException
        (
          $"Не найден параметров описывающих корректные данные для начала работы автоимпорта!"
        );
      }

      return _importParams.Values.ToList();
    }

    private IOSImportParams GetParamsForDirectory(string pathToDirectory, string originalData)
    {
      // A null result means no directory matched; it becomes an exception that quotes the caller's
      // original input.
      var res = GetParamsForDirectoryOrDefault(pathToDirectory);

      if (res is null)
      {
        throw new FailedToFoundImportParamsException($"Для переданного пути [{originalData}] не удалось найти параметры для автоимпорта!");
      }

      return res;
    }

    private IOSImportParams GetParamsForDirectoryOrDefault(string pathToDirectory)
    {
      pathToDirectory = pathToDirectory.NormalizePath();

      return _importParams.TryGetValue(pathToDirectory, out var res) ? res : null;
    }
  }
}
