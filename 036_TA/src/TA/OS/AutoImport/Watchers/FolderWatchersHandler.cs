/*
 * Holds one linked cancellation source per normalized directory path and, for each directory,
 * starts every registered watcher factory on its own task with that source's token. Init must be
 * called first, because its service token is the parent of every source, so cancelling it stops
 * all watchers. RemoveWatcher cancels the watchers of one directory and RemoveAll cancels every
 * one. ContainsAnyWatcher reports whether any directory is registered.
 */
using System.Collections.Concurrent;
using Helpers.Strings;
using Microsoft.Extensions.Logging;
using TA.OS.AutoImport.Abstractions.Interfaces.ImportParams;
using TA.OS.AutoImport.Abstractions.Interfaces.Watcher;

namespace TA.OS.AutoImport.Watchers;

/// <inheritdoc cref="IFolderWatchersHandler" />
public sealed class FolderWatchersHandler(
    ILogger<FolderWatchersHandler> logger,
    IEnumerable<IFolderWatcherFactory> folderWatchers,
    IOSImportParamsAdapter importParamsAdapter)
    : IFolderWatchersHandler, IDisposable
{
    private readonly ConcurrentDictionary<string, CancellationTokenSource> _ctSources = new();

    /// <summary>
    /// Признак, что был вызван dispose.
    /// </summary>
    private bool _disposedValue;

    /// <summary>
    /// Holds the default token until Init is called. A default token never cancels, so watchers
    /// would then stop only through RemoveWatcher or RemoveAll.
    /// </summary>
    private CancellationToken _serviceCancellationToken;

    ///<inheritdoc />
    public bool ContainsAnyWatcher => !_ctSources.IsEmpty;

    ///<inheritdoc />
    public void Init(CancellationToken serviceCancellationToken)
    {
        _serviceCancellationToken = serviceCancellationToken;
    }

    ///<inheritdoc />
    public void AddWatcher(string pathToDir)
    {
        // Existence is checked on the path as given, before normalizing; the duplicate check below
        // uses the normalized form.
        if (!Directory.Exists(pathToDir))
        {
            throw new ArgumentException("Передана несуществующая директория!");
        }
    

        pathToDir = pathToDir.NormalizePath();
        
        if (_ctSources.ContainsKey(pathToDir))
        {
            throw new ArgumentException($"Watcher с переданным путём уже существует: [{pathToDir}]!");
        }

        var ctSource = CancellationTokenSource.CreateLinkedTokenSource(_serviceCancellationToken);

        foreach (var folderWatcher in folderWatchers)
        {
            // These tasks are not awaited. Each runs until the source is cancelled, and a failure
            // inside one is not observed here.
            Task.Run(() => folderWatcher.CreateWatcher(pathToDir, ctSource.Token), ctSource.Token);
        }
        
        var addStatus = _ctSources.TryAdd(pathToDir, ctSource);
        
        logger.LogInformation($"Добавлены наблюдатели за директорией [{pathToDir}] со статусом [{addStatus}]");
    }
    

    ///<inheritdoc />
    public void RemoveWatcher(string pathToDir)
    {
        pathToDir = pathToDir.NormalizePath();

        if (!_ctSources.TryGetValue(pathToDir, out var ctSource))
        {
            throw new ArgumentException($"Не найдено соответствующего переданному имени watcher'а: [{pathToDir}]");
        }
        
        // Cancel comes before Dispose so the running watcher tasks see the cancellation; the entry
        // is removed only afterwards.
        ctSource.Cancel();
        ctSource.Dispose();

        var removeStatus = _ctSources.TryRemove(pathToDir, out _);
        
        logger.LogInformation($"Попытка удаления наблюдателей за директорией [{pathToDir}] выполнена со статусом [{removeStatus}]");
    }

    /// <inheritdoc />
    public void RemoveAll()
    {
        foreach (var kvp in _ctSources)
        {
            kvp.Value.Cancel();
            kvp.Value.Dispose();
            
            logger.LogInformation($"Вызвано отключение и освобождение ресурсов для наблюдателей за директорией [{kvp.Key}]");
        }

        // Clear runs after the loop, so every source has been cancelled and disposed before the
        // table is emptied.
        _ctSources.Clear();
        
        logger.LogInformation($"Полностью очищен список текущих наблюдателей.");
    }

    ///<summary>
    /// Освобождает неуправляемые ресурсы.
    ///</summary>
    public void Dispose()
    {
        Dispose(true);
    }

    ///<summary>
    /// Освобождает выделенные неуправляемые ресурсы.
    ///</summary>
    private void Dispose(bool disposing)
    {
        // The flag makes repeated calls do nothing. The sources are disposed without being
        // cancelled and stay in the table.
        if (!_disposedValue)
        {
            if (disposing)
            {
                foreach(var kvp in _ctSources) kvp.Value.Dispose();
            }

            _disposedValue = true;
        }
    }
}
