/*
 * Carries out a copy or move request that arrives as a custom-scheme URL on macOS. It parses the
 * URL into a command and source paths, checks that the paths exist, and scans them on a background
 * task behind a scan dialog. It then asks for a destination folder, creates every destination
 * directory, and copies or moves the files with parallel channel workers behind a progress dialog,
 * showing a results dialog at the end. For each file it picks one of three routes: a server-side
 * copy driven through extended attributes when both ends are on configured mounts, a rename for
 * local moves, or a buffered stream copy. An OperationProgress instance carries the scan totals
 * into the copy phase, collects processed counts, and holds the token source that is cancelled
 * when the progress dialog closes.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using obveLin.Models;
using obveLin.Util;
using obveLin.Views;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.Logging;
using MsBox.Avalonia;
using MsBox.Avalonia.Dto;
using MsBox.Avalonia.Enums;

namespace obveLin.Services;

public class ObjectMountFastCopyService
{
    /// <summary>
    /// When true, this flag changes three things. .DS_Store files are left out of the scan, a
    /// FileNotFoundException on a .DS_Store during copying is ignored, and a source directory
    /// holding only a .DS_Store still counts as empty when it is removed after a move. It is a
    /// getter-only static with an initializer, so it is fixed for the life of the process.
    /// </summary>
    private static bool suppressDSStore { get; } = true;  // Toggle this to enable/disable DSStore suppression

    // Cross-platform comparison: Stopwatch.Frequency is QPF (10MHz on Windows, ~1ns ticks on Unix).
    private static readonly long progress_update_interval_ticks = Stopwatch.Frequency / 30;
    private static readonly string ds_store_filename = ".DS_Store";

    /// <summary>
    /// Result of ParseObjectMountUrl. On any failure IsValid stays false and ErrorMessage is
    /// filled. OperationType is assigned only on success, so it keeps its default value otherwise.
    /// </summary>
    public class FastCopyOperation
    {
        public FileOperationType OperationType { get; set; }
        public List<string> FilePaths { get; set; } = new();
        public bool IsValid { get; set; }
        public string ErrorMessage { get; set; } = "";
    }

    /// <summary>
    /// Holds the outcome of validateFilePaths. Title and ErrorMessage feed the error dialog
    /// directly.
    /// </summary>
    private class ValidationResult
    {
        public bool IsValid { get; set; }
        public string Title { get; set; } = "";
        public string ErrorMessage { get; set; } = "";
    }

    /// <summary>
    /// WasCancelled is true only when the scan task ended with OperationCanceledException. Files
    /// and Dirs may then hold a partial scan.
    /// </summary>
    private class EnumerationResult
    {
        public bool WasCancelled { get; set; }
        public List<FileOperationItem> Files { get; set; } = new();
        public List<DirOperationItem> Dirs { get; set; } = new();
        public OperationProgress Progress { get; set; } = new();
    }

    /// <summary>
    /// RelativePath is where the file lands under the destination folder. For scanned directory
    /// contents it is relative to the parent of the scanned root, so it includes the root folder's
    /// name. For a source path that is itself a file, it is just the file name and SourceRoot stays
    /// empty.
    /// </summary>
    private class FileOperationItem
    {
        public string SourcePath { get; set; } = "";
        public string RelativePath { get; set; } = "";
        public string SourceRoot { get; set; } = "";
        public long Size { get; set; }
    }

    /// <summary>
    /// One item is recorded for each directory the scan visits, including the scanned root itself.
    /// A directory is added after everything inside it.
    /// </summary>
    private class DirOperationItem
    {
        public string SourcePath { get; set; } = "";
        public string RelativePath { get; set; } = "";
        public string SourceRoot { get; set; } = "";
    }

    /// <summary>
    /// TotalBytes and TotalFiles are set when the scan succeeds. ProcessedBytes, ProcessedFiles and
    /// CurrentFile are written by the file workers under their shared lock. Closing ProgressDialog
    /// cancels the token source, and the dialog's error list is read later by showOperationResults.
    /// </summary>
    private class OperationProgress
    {
        public long TotalBytes { get; set; }
        public int TotalFiles { get; set; }
        public long ProcessedBytes { get; set; }
        public int ProcessedFiles { get; set; }
        public string CurrentFile { get; set; } = "";
        public CancellationTokenSource CancellationTokenSource { get; set; } = new();
        public OperationProgressDialog? ProgressDialog { get; set; }
    }

    /// <summary>
    /// Public entry point. Outside macOS it only logs a warning and returns. Each stage that fails
    /// logs and stops; invalid URLs, missing paths and empty scans also show an error dialog, while
    /// a cancelled scan or picker stops silently. Any exception escaping the stages becomes an
    /// "Unexpected Error" dialog.
    /// </summary>
    public static async Task HandleObjectMountUrl(string url)
    {
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            obveLin.Util.Logger.Log("ObjectMount fast copy is only supported on macOS", LogLevel.Warning, "GUI");
            return;
        }

        // Only the URL's length is logged, not its content.
        obveLin.Util.Logger.Log($"Processing ObjectMount fast copy URL (length: {url.Length})", LogLevel.Information, "GUI");

        try
        {
            var parseResult = ParseObjectMountUrl(url);
            if (!parseResult.IsValid)
            {
                obveLin.Util.Logger.Log($"Invalid ObjectMount URL: {parseResult.ErrorMessage}", LogLevel.Error, "GUI");
                await showErrorDialog("Invalid URL", parseResult.ErrorMessage);
                return;
            }

            obveLin.Util.Logger.Log($"URL parsing successful. Operation: {parseResult.OperationType}, Number of paths: {parseResult.FilePaths.Count}", LogLevel.Information, "GUI");

            // Validation runs before the scan, so every missing path is reported in one dialog
            // before any scan dialog appears.
            var validationResult = validateFilePaths(parseResult.FilePaths);
            if (!validationResult.IsValid)
            {
                obveLin.Util.Logger.Log(validationResult.ErrorMessage, LogLevel.Error, "GUI");
                await showErrorDialog(validationResult.Title, validationResult.ErrorMessage);
                return;
            }

            // This returns only after the scan dialog has closed, because enumerateAllFiles awaits
            // that dialog.
            var enumerationResult = await enumerateAllFiles(parseResult);
            if (enumerationResult.WasCancelled)
            {
                obveLin.Util.Logger.Log("File enumeration cancelled by user - operation aborted", LogLevel.Information, "GUI");
                return;
            }

            // A scan can find directories but no files, for example when the folders are empty or
            // contain only skipped .DS_Store files. That case also stops here, and the directory
            // list is dropped.
            if (enumerationResult.Files.Count == 0)
            {
                await showErrorDialog("No Files Found", "No files were found in the specified paths.");
                return;
            }

            // The file list is used only to build the picker's title. A null or empty result means
            // nothing was chosen.
            var destinationPath = await showDestinationPicker(enumerationResult.Files);
            if (string.IsNullOrEmpty(destinationPath))
            {
                obveLin.Util.Logger.Log("Directory selection cancelled or no folder selected.", LogLevel.Information, "GUI");
                return;
            }

            // startFileOperations returns once its progress dialog is closed. The copying itself
            // runs on a background task it starts.
            await startFileOperations(parseResult.OperationType, enumerationResult.Files, enumerationResult.Dirs, destinationPath, enumerationResult.Progress);
        }
        catch (Exception ex)
        {
            obveLin.Util.Logger.Log($"Unexpected error in HandleObjectMountUrl: {ex.Message}", LogLevel.Error, "GUI");
            await showErrorDialog("Unexpected Error", $"An unexpected error occurred: {ex.Message}");
        }
    }

    /// <summary>
    /// When called from a worker thread, the method re-invokes itself on the UI thread and waits
    /// for it. That second call then takes the direct path below, because the message box must be
    /// created on the UI thread.
    /// </summary>
    private static async Task showErrorDialog(string title, string message)
    {
        if (!Dispatcher.UIThread.CheckAccess())
        {
            await Dispatcher.UIThread.InvokeAsync(async () => await showErrorDialog(title, message));
            return;
        }

        var dialog = new MsBox.Avalonia.Dto.MessageBoxStandardParams
        {
            ButtonDefinitions = MsBox.Avalonia.Enums.ButtonEnum.Ok,
            ContentTitle = title,
            ContentMessage = message,
            Icon = MsBox.Avalonia.Enums.Icon.Error,
            WindowStartupLocation = WindowStartupLocation.CenterScreen
        };

        await MsBox.Avalonia.MessageBoxManager.GetMessageBoxStandard(dialog).ShowAsync();
    }

    private static ValidationResult validateFilePaths(List<string> filePaths)
    {
        // A path passes if it exists either as a file or as a directory. All failing paths are
        // collected, so the user sees every one at once.
        var nonExistentPaths = filePaths.Where(path => !File.Exists(path) && !Directory.Exists(path)).ToList();
        
        if (nonExistentPaths.Count > 0)
        {
            // With one missing path the message names it inline. With two or more, the title
            // becomes plural and the paths are listed one per line.
            string pathsText = nonExistentPaths.Count == 1 
                ? $"The specified path ('{nonExistentPaths[0]}') does not exist or is inaccessible."
                : $"The following paths do not exist or are inaccessible:\n{string.Join("\n", nonExistentPaths)}";

            return new ValidationResult
            {
                IsValid = false,
                Title = nonExistentPaths.Count == 1 ? "Source Path Not Found" : "Source Paths Not Found",
                ErrorMessage = pathsText
            };
        }

        return new ValidationResult { IsValid = true };
    }

    /// <summary>
    /// Builds the scan dialog on the UI thread and starts the scan with Task.Run. A watcher task
    /// hooks the dialog's cancel button and closes the dialog when the scan ends in any way. The
    /// method first awaits the dialog, then awaits the scan task again to learn how it finished.
    /// The byte and file totals are copied into the progress object only when the scan completes
    /// normally.
    /// </summary>
    private static async Task<EnumerationResult> enumerateAllFiles(FastCopyOperation parseResult)
    {
        var progress = new OperationProgress();
        var files = new List<FileOperationItem>();
        var dirs = new List<DirOperationItem>();
        // itemCount, totalSize and lastUpdateTime change only inside this lock, in updateCounters.
        var countLock = new object();
        var itemCount = 0;
        long totalSize = 0;
        long lastUpdateTime = 0;

        var mainWindow = (Avalonia.Application.Current!.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;

        var progressDialog = await Dispatcher.UIThread.InvokeAsync(() => new ScanProgressDialog());

        // Called once for each file found. It adds the file's count and size under the lock and
        // decides there whether the throttle interval has passed. The UI post happens outside the
        // lock, so the scan never waits on the dispatcher.
        Action<int, long, string> updateCounters = (count, size, relativePath) =>
        {
            bool shouldUpdate = false;
            lock (countLock)
            {
                itemCount += count;
                totalSize += size;
                var now = Stopwatch.GetTimestamp();
                // Calls that fall inside the interval only add to the totals. Only the call that
                // crosses the interval sends its path to the dialog.
                if (now - lastUpdateTime >= progress_update_interval_ticks)
                {
                    lastUpdateTime = now;
                    shouldUpdate = true;
                }
            }
            if (shouldUpdate)
            {
                Dispatcher.UIThread.Post(() =>
                {
                    progressDialog.UpdateProgress($"Preparing {parseResult.OperationType}", $"Scanning: {relativePath}", count);
                });
            }
        };

        try
        {
            // This token source belongs to the scan only and is cancelled only through the scan
            // dialog's cancel callback. The copy phase uses the token source held in
            // OperationProgress instead.
            var enumerationCts = new CancellationTokenSource();
            var cancellationToken = enumerationCts.Token;
            
            // Passing the token to Task.Run only stops the task from starting if it is already
            // cancelled. Once the scan is running, cancellation is noticed through the per-entry
            // checks in enumerateDirectoryAsync. Top-level files are added without any check.
            var enumerationTask = Task.Run(async () =>
            {
                if (parseResult.FilePaths.Count == 1)
                {
                    var sourcePath = parseResult.FilePaths[0];
                    var fileName = Path.GetFileName(sourcePath);

                    obveLin.Util.Logger.Log($"Single source path: '{sourcePath}', fileName: '{fileName}'", LogLevel.Debug, "GUI");
                    obveLin.Util.Logger.Log($"File exists: {File.Exists(sourcePath)}, Directory exists: {Directory.Exists(sourcePath)}", LogLevel.Debug, "GUI");


                    if (File.Exists(sourcePath))
                    {
                        var fileInfo = new FileInfo(sourcePath);
                        files.Add(new FileOperationItem
                        {
                            SourcePath = sourcePath,
                            RelativePath = fileName,
                            Size = fileInfo.Length
                        });
                        updateCounters(1, fileInfo.Length, fileName);
                        obveLin.Util.Logger.Log($"Added single file: SourceRoot='{sourcePath}', RelativePath='{fileName}'", LogLevel.Debug, "GUI");
                    }
                    else if (Directory.Exists(sourcePath))
                    {
                        obveLin.Util.Logger.Log($"Enumerating directory: sourcePath='{sourcePath}'", LogLevel.Debug, "GUI");

                        // Relative paths are measured from the parent of the chosen directory, so
                        // the directory's own name is kept at the destination. For example,
                        // "/Volumes/m/photos/" is trimmed to "/Volumes/m/photos", whose parent is
                        // "/Volumes/m", so "/Volumes/m/photos/a.jpg" gets the relative path
                        // "photos/a.jpg". If there is no parent, as with "/", the path itself is
                        // used as the root.
                        var parentRoot = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(sourcePath)) ?? sourcePath;
                        await enumerateDirectoryAsync(sourcePath, files, dirs, parentRoot, updateCounters, cancellationToken);
                    }
                }
                else
                {
                    // Each source path is handled the same way as in the single-path branch: files
                    // are added directly and directories are scanned recursively.
                    foreach (var sourcePath in parseResult.FilePaths)
                    {
                        var fileName = Path.GetFileName(sourcePath);
                        
                        obveLin.Util.Logger.Log($"Processing multiple sources: sourcePath='{sourcePath}'", LogLevel.Debug, "GUI");

                        if (File.Exists(sourcePath))
                        {
                            var fileInfo = new FileInfo(sourcePath);
                            files.Add(new FileOperationItem
                            {
                                SourcePath = sourcePath,
                                RelativePath = fileName,
                                Size = fileInfo.Length
                            });
                            updateCounters(1, fileInfo.Length, fileName);
                            obveLin.Util.Logger.Log($"Added file: SourceRoot='{sourcePath}', RelativePath='{fileName}'", LogLevel.Debug, "GUI");
                        }
                        else if (Directory.Exists(sourcePath))
                        {
                            obveLin.Util.Logger.Log($"Enumerating directory: sourcePath='{sourcePath}'", LogLevel.Debug, "GUI");
                            var parentRoot = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(sourcePath)) ?? sourcePath;
                            await enumerateDirectoryAsync(sourcePath, files, dirs, parentRoot, updateCounters, cancellationToken);
                        }
                    }
                }
            }, enumerationCts.Token);

            // Watches the scan from outside so the dialog closes however the scan ends: success,
            // cancellation or error. Closing the dialog is what lets the awaited ShowDialog below
            // return. It is fire-and-forget; the result is read by awaiting enumerationTask again
            // further down.
            _ = Task.Run(async () =>
            {
                try
                {
                    progressDialog.SetCancellationCallback(() =>
                    {
                        obveLin.Util.Logger.Log("Enumeration scan cancelled by user.", LogLevel.Information, "GUI");
                        enumerationCts.Cancel();
                    });

                    await enumerationTask;
                    await Dispatcher.UIThread.InvokeAsync(() => { progressDialog.Close(); });
                }
                catch (OperationCanceledException)
                {
                    obveLin.Util.Logger.Log("Enumeration scan cancelled.", LogLevel.Information, "GUI");
                    await Dispatcher.UIThread.InvokeAsync(() => { progressDialog.Close(); });
                }
                catch (Exception ex)
                {
                    obveLin.Util.Logger.Log($"Error during enumeration: {ex.Message}", LogLevel.Error, "GUI");
                    await Dispatcher.UIThread.InvokeAsync(() => { progressDialog.Close(); });
                }
            });
            
            // With a main window, this awaits the modal dialog until the watcher closes it.
            // Without one, Show returns at once and execution goes straight to awaiting the scan
            // task.
            if (mainWindow != null)
            {
                await progressDialog.ShowDialog(mainWindow);
            }
            else
            {
                progressDialog.Show();
            }
            
            try
            {
                // Awaiting the task a second time surfaces its outcome. Cancellation returns the
                // partial lists with WasCancelled set. Any other exception reaches the outer
                // catch, which returns the gathered items with WasCancelled false, so the caller
                // continues with them.
                await enumerationTask;
                progress.TotalBytes = totalSize;
                progress.TotalFiles = itemCount;
                return new EnumerationResult { Files = files, Dirs = dirs, Progress = progress, WasCancelled = false };
            }
            catch (OperationCanceledException)
            {
                obveLin.Util.Logger.Log("PWAK");
                return new EnumerationResult { Files = files, Dirs = dirs, Progress = progress, WasCancelled = true };
            }
        }
        catch (Exception ex)
        {
            obveLin.Util.Logger.Log($"Error enumerating files: {ex.Message}", LogLevel.Error, "GUI");
            return new EnumerationResult { Files = files, Dirs = dirs, Progress = progress, WasCancelled = false };
        }
    }

    /// <summary>
    /// Returns null in several cases: there is no main window, folder picking is unsupported, no
    /// single folder was chosen, or the chosen folder has no local path. For one file the title
    /// reads, for example, "Choose destination directory for a.txt"; for three files it reads
    /// "Select destination folder for 3 items".
    /// </summary>
    private static async Task<string?> showDestinationPicker(List<FileOperationItem> files)
    {
        var mainWindow = (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;

        if (mainWindow == null || !mainWindow.StorageProvider.CanPickFolder)
        {
            string errorMessage = "Cannot open the directory picker. The application window or storage provider may not be available, or folder picking is not supported on this system.";
            obveLin.Util.Logger.Log(errorMessage, LogLevel.Error, "GUI");
            await showErrorDialog("Directory Picker Error", errorMessage);
            return null;
        }

        string title = files.Count == 1
            ? $"Choose destination directory for {Path.GetFileName(files[0].SourcePath)}"
            : $"Select destination folder for {files.Count} items";
        
        var folderPickerOptions = new FolderPickerOpenOptions
        {
            Title = title,
            AllowMultiple = false
        };

        // Try to set the default directory to the first Object Mount path
        try
        {
            var mountService = Ioc.Default.GetRequiredService<IQuaronexMountService>();
            // Takes the first mount, in configuration order, that is enabled and has a non-empty
            // mount path.
            var firstEnabledMount = mountService.MountsConfig?.Mounts?.FirstOrDefault(m => m.Enabled && !string.IsNullOrEmpty(m.MountPath));
            
            if (firstEnabledMount != null && Directory.Exists(firstEnabledMount.MountPath))
            {
                // Create a storage folder from the mount path on the UI thread
                var storageFolder = await Dispatcher.UIThread.InvokeAsync(async () =>
                {
                    return await mainWindow.StorageProvider.TryGetFolderFromPathAsync(firstEnabledMount.MountPath);
                });
                
                folderPickerOptions.SuggestedStartLocation = storageFolder;
                obveLin.Util.Logger.Log($"Set default directory picker location to first Object Mount: {firstEnabledMount.MountPath}", LogLevel.Debug, "GUI");
            }
        }
        catch (Exception ex)
        {
            obveLin.Util.Logger.Log($"Could not set default directory picker location: {ex.Message}", LogLevel.Warning, "GUI");
        }
        
        var filesService = Ioc.Default.GetRequiredService<IFilesService>();
        // The folder dialog is opened through IFilesService, on the UI thread.
        var destinationFoldersResult = await Dispatcher.UIThread.InvokeAsync(async () => await filesService.OpenFolderAsync(folderPickerOptions));

        if (destinationFoldersResult == null || destinationFoldersResult.Count != 1)
        {
            return null;
        }

        // LocalPath turns the picked folder's file URI into a plain filesystem path.
        string? destinationPath = destinationFoldersResult[0].Path.LocalPath;

        if (string.IsNullOrEmpty(destinationPath))
        {
            obveLin.Util.Logger.Log("Selected destination path is null or empty.", LogLevel.Warning, "GUI");
            return null;
        }

        obveLin.Util.Logger.Log($"User selected destination directory: {destinationPath}", LogLevel.Information, "GUI");
        return destinationPath;
    }

    public static ObjectMountFastCopyService.FastCopyOperation ParseObjectMountUrl(string url)
    {
        var result = new FastCopyOperation();
        
        try
        {
            var urlPath = url.Substring("objectmountfastcopy://".Length);
            var parts = urlPath.Split('?', 2);
            var command = parts[0].TrimEnd('/').ToLowerInvariant();
            FileOperationType operationType;
            // only copy or move are supported
            if (command.Equals("copy", StringComparison.Ordinal))
            {
                operationType = FileOperationType.Copy;
            }
            else if (command.Equals("move", StringComparison.Ordinal))
            {
                operationType = FileOperationType.Move;
            }
            else
            {
                result.ErrorMessage = $"Unsupported command '{command}'. Only 'copy' and 'move' are supported.";
                return result;
            }

            if (parts.Length != 2)
            {
                result.ErrorMessage = $"Missing query string for command '{command}'.";
                return result;
            }

            // Parameters are split only on '&'. Values are decoded with Uri.UnescapeDataString,
            // which leaves '+' as a literal plus sign.
            var queryParams = parts[1].Split('&');

            // Rule 1: If ?pathfile= is present (regardless of path=), read file paths from the file
            if (queryParams.Length > 0 && queryParams[0].StartsWith("pathfile=", StringComparison.OrdinalIgnoreCase))
            {
                var pathfileEncoded = queryParams[0].Substring("pathfile=".Length);
                var pathfilePath = Uri.UnescapeDataString(pathfileEncoded);
                
                if (string.IsNullOrEmpty(pathfilePath))
                {
                    result.ErrorMessage = "Empty pathfile parameter value.";
                    return result;
                }

                // If the path is relative, resolve it relative to the app container
                if (!Path.IsPathRooted(pathfilePath))
                {
                    try
                    {
                        var containerUrl = NSFileManagerInterop.GetContainerURLForSecurityApplicationGroupIdentifier("group.io.quaronex.objectmountfastcopy");
                        pathfilePath = Path.Combine(containerUrl, pathfilePath);
                        Logger.Log($"Resolved relative pathfile path to: {pathfilePath}", LogLevel.Debug, "GUI");
                    }
                    catch (Exception ex)
                    {
                        result.ErrorMessage = $"Failed to resolve container path for relative pathfile '{pathfilePath}': {ex.Message}";
                        return result;
                    }
                }

                try
                {
                    if (!File.Exists(pathfilePath))
                    {
                        result.ErrorMessage = $"Pathfile does not exist: {pathfilePath}";
                        return result;
                    }

                    // The pathfile is read as UTF-8 text with paths separated by NUL characters.
                    // Empty and whitespace-only entries are dropped and the rest are trimmed. For
                    // example, "/a\0 /b\0" yields "/a" and "/b".
                    var encodedBytes = File.ReadAllBytes(pathfilePath);
                    var decoded = Encoding.UTF8.GetString(encodedBytes);
                    var paths = decoded.Split('\0', StringSplitOptions.RemoveEmptyEntries);

                    foreach (var path in paths)
                    {
                        if (!string.IsNullOrWhiteSpace(path))
                        {
                            result.FilePaths.Add(path.Trim());
                        }
                    }
                }
                catch (Exception ex)
                {
                    result.ErrorMessage = $"Error reading pathfile '{pathfilePath}': {ex.Message}";
                    return result;
                }
            }
            else
            {
                // Rule 2: Only path= is present, use those file paths
                foreach (var param in queryParams)
                {
                    // Parameters without a "path=" prefix are skipped, as are values that decode
                    // to empty. Unlike pathfile entries, these paths are not trimmed.
                    if (param.StartsWith("path=", StringComparison.OrdinalIgnoreCase))
                    {
                        var encoded = param.Substring("path=".Length);
                        var path = Uri.UnescapeDataString(encoded);
                        if (!string.IsNullOrEmpty(path))
                        {
                            result.FilePaths.Add(path);
                        }
                    }
                }
            }

            // This check also covers a pathfile that existed but contained no usable paths.
            if (result.FilePaths.Count == 0)
            {
                result.ErrorMessage = "No valid file paths found in query parameters.";
                return result;
            }

            result.OperationType = operationType;
            result.IsValid = true;
            
            return result;
        }
        catch (Exception ex)
        {
            result.ErrorMessage = $"Error parsing URL: {ex.Message}";
            return result;
        }
    }

    /// <summary>
    /// Walks a directory tree depth first. Each file becomes a FileOperationItem relative to
    /// sourceRoot; for example, with root "/Volumes/m", the file "/Volumes/m/photos/raw/a.jpg"
    /// becomes "photos/raw/a.jpg". The directory itself is added to dirs only after all its
    /// entries, so children always come before their parents. Move cleanup relies on that order to
    /// delete subdirectories first.
    /// </summary>
    private static async Task enumerateDirectoryAsync(string directoryPath, List<FileOperationItem> files, List<DirOperationItem> dirs, string sourceRoot, Action<int, long, string> updateCounters, CancellationToken cancellationToken)
    {
        int fileCount = 0;
        int subdirCount = 0;
        
        try
        {
            Logger.Log($"Enumerating directory: {directoryPath}", LogLevel.Debug, "GUI");

            var dirInfo = new DirectoryInfo(directoryPath);
            var fsInfoArray = dirInfo.EnumerateFileSystemInfos();
            
            foreach (var fsInfo in fsInfoArray)
            {
                // The check sits outside the per-entry try, so a cancellation raised here leaves
                // this loop instead of being logged as an entry error.
                cancellationToken.ThrowIfCancellationRequested();
                
                try
                {
                    if (fsInfo is FileInfo fileInfo)
                    {
                        if (suppressDSStore && fsInfo.Name == ds_store_filename)
                            continue;
                        var relativePath = Path.GetRelativePath(sourceRoot, fsInfo.FullName);

                        files.Add(new FileOperationItem
                        {
                            SourcePath = fsInfo.FullName,
                            RelativePath = relativePath,
                            SourceRoot = sourceRoot,
                            Size = fileInfo.Length
                        });
                        updateCounters(1, fileInfo.Length, relativePath);
                        fileCount++;
                    }
                    else if (fsInfo is DirectoryInfo)
                    {
                        await enumerateDirectoryAsync(fsInfo.FullName, files, dirs, sourceRoot, updateCounters, cancellationToken);
                        subdirCount++;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log($"Error processing '{fsInfo.FullName}': {ex.Message}", LogLevel.Warning, "GUI");
                }
            }
            
            // This runs only if the whole loop completes. A directory whose listing throws is
            // never added to dirs.
            var relativeDirPath = Path.GetRelativePath(sourceRoot, directoryPath);
            dirs.Add(new DirOperationItem
            {
                SourcePath = directoryPath,
                RelativePath = relativeDirPath,
                SourceRoot = sourceRoot
            });
            
            Logger.Log($"Completed enumerating directory '{directoryPath}': found {fileCount} files and {subdirCount} subdirectories", LogLevel.Debug, "GUI");
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            Logger.Log($"Error enumerating directory '{directoryPath}': {ex.Message}", LogLevel.Warning, "GUI");
        }
    }

    /// <summary>
    /// Writes dirs into an unbounded channel from a producer task and drains it with up to min(16,
    /// 2 × processor count) workers. For example, 4 cores give 8 workers and 12 cores give 16.
    /// Directory.CreateDirectory also creates missing parents and succeeds if the directory already
    /// exists, so the processing order and overlapping workers do not matter. Per-directory
    /// failures are only logged. On cancellation the workers end quietly and the method returns
    /// normally.
    /// </summary>
    private static async Task createDestinationDirectories(List<DirOperationItem> dirs, string destinationPath, OperationProgressDialog progressDialog, CancellationToken cancellationToken)
    {
        await Dispatcher.UIThread.InvokeAsync(() =>
        {
            progressDialog.TitleText.Text = "Creating directories...";
            progressDialog.CurrentFileText.Text = $"Creating {dirs.Count} directories";
        });

        int dirWorkerCount = Math.Min(16, Environment.ProcessorCount * 2);
        var dirChannel = Channel.CreateUnbounded<DirOperationItem>();

        _ = Task.Run(async () =>
        {
            try
            {
                foreach (var dir in dirs)
                {
                    await dirChannel.Writer.WriteAsync(dir, cancellationToken);
                }
            }
            catch (OperationCanceledException) { }
            finally
            {
                // Completing the writer in finally lets the workers' ReadAllAsync loops end even
                // after a cancelled write.
                dirChannel.Writer.Complete();
            }
        }, cancellationToken);

        var workers = new Task[dirWorkerCount];
        for (int i = 0; i < dirWorkerCount; ++i)
        {
            var workerId = i;
            workers[i] = Task.Run(async () =>
            {
                try
                {
                    await foreach (var dir in dirChannel.Reader.ReadAllAsync(cancellationToken))
                    {
                        try
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            var destinationDir = Path.Combine(destinationPath, dir.RelativePath);
                            Logger.Log($"dir worker {workerId} creating: '{destinationDir}'", LogLevel.Debug, "GUI");
                            // The label update is fire-and-forget at Background priority, so
                            // workers never wait on the UI thread.
                            _ = Dispatcher.UIThread.InvokeAsync(() =>
                                {
                                    progressDialog.CurrentFileText.Text = "Creating: " + dir.RelativePath;
                                },
                                DispatcherPriority.Background);
                            Directory.CreateDirectory(destinationDir);
                        }
                        catch (OperationCanceledException)
                        {
                            throw;
                        }
                        catch (Exception ex)
                        {
                            Logger.Log($"Error creating directory '{dir.RelativePath}': {ex.Message}", LogLevel.Warning, "GUI");
                        }
                    }
                }
                catch (OperationCanceledException) { }
            }, cancellationToken);
        }

        // Every directory has been attempted before this returns, so file workers can write into
        // existing folders.
        await Task.WhenAll(workers);
        Logger.Log($"All {dirs.Count} destination directories created", LogLevel.Information, "GUI");
    }

    /// <summary>
    /// Shows the progress dialog and does all the work on a background task. The method returns
    /// when the dialog closes. The order is fixed: directories first, then files through a channel
    /// with parallel workers, then removal of emptied source directories for a move, then closing
    /// the dialog and showing the results. Any exit closes the dialog, but only a full run shows
    /// the results dialog.
    /// </summary>
    private static async Task startFileOperations(FileOperationType operationType, List<FileOperationItem> files, List<DirOperationItem> dirs, string destinationPath, OperationProgress progress)
    {
        var mainWindow = (Avalonia.Application.Current!.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        var progressDialog = await Dispatcher.UIThread.InvokeAsync(() => new OperationProgressDialog());
        progress.ProgressDialog = progressDialog;
        // Every close cancels the shared token, whether the user closes the dialog or the
        // background task closes it. In the success path the token is cancelled only after all
        // work is finished.
        progressDialog.Closed += (_, _) => progress.CancellationTokenSource.Cancel();

        _ = Task.Run(async () =>
        {
            try
            {
                var cancellationToken = progress.CancellationTokenSource.Token;
                await createDestinationDirectories(dirs, destinationPath, progressDialog, cancellationToken);

                // The channel and worker pattern matches the directory phase. processedBytes,
                // processedCount and lastUpdateTime are shared by all workers and change only
                // under lockObject.
                int fileWorkerCount = Math.Min(16, Environment.ProcessorCount * 2);
                var fileChannel = Channel.CreateUnbounded<FileOperationItem>();
                var writer = fileChannel.Writer;
                var reader = fileChannel.Reader;
                var lockObject = new object();
                long processedBytes = 0;
                int processedCount = 0;
                long lastUpdateTime = 0;

                _ = Task.Run(async () =>
                {
                    try
                    {
                        foreach (var file in files)
                        {
                            await writer.WriteAsync(file, cancellationToken);
                        }
                    }
                    catch (OperationCanceledException) { }
                    finally
                    {
                        // Completing the writer in finally ends the workers' read loops once the
                        // list is exhausted or writing was cancelled.
                        writer.Complete();
                    }
                }, cancellationToken);

                var workers = new Task[fileWorkerCount];
                for (int i = 0; i < fileWorkerCount; ++i)
                {
                    var workerId = i;
                    workers[i] = Task.Run(async () =>
                    {
                        await foreach (var file in reader.ReadAllAsync(cancellationToken))
                        {
                            try
                            {
                                // Derives the folder that receives the file from its relative
                                // path. For example, destination "/Users/u/Desktop" and
                                // "photos/a.jpg" give "/Users/u/Desktop/photos". A top-level file
                                // such as "x.txt" goes straight into the destination root.
                                // handleFile then appends the source file's name.
                                var destinationDirectory = Path.GetDirectoryName(Path.Combine(destinationPath, file.RelativePath)) ?? destinationPath;
                                cancellationToken.ThrowIfCancellationRequested();
                                // This callback receives (bytes, 0) for each chunk written and (0,
                                // 1) or (size, 1) when a file completes. Totals are mirrored into
                                // progress for the results dialog. The dialog is updated only when
                                // the shared throttle interval has passed.
                                await handleFile(file.SourcePath, destinationDirectory, operationType, (incrementalBytes, incrementalFiles) =>
                                {
                                    long currentBytes;
                                    int currentCount;
                                    bool shouldUpdate = false;
                                    var now = Stopwatch.GetTimestamp();
                                    lock (lockObject)
                                    {
                                        processedBytes += incrementalBytes;
                                        processedCount += incrementalFiles;
                                        currentBytes = processedBytes;
                                        currentCount = processedCount;
                                        progress.ProcessedBytes = processedBytes;
                                        progress.ProcessedFiles = processedCount;
                                        progress.CurrentFile = file.SourcePath;
                                        if (now - lastUpdateTime >= progress_update_interval_ticks)
                                        {
                                            shouldUpdate = true;
                                            lastUpdateTime = now;
                                        }
                                    }
                                    if (shouldUpdate)
                                    {
                                        progressDialog.UpdateProgress(operationType.ToString(), currentCount, files.Count, currentBytes, progress.TotalBytes, file.SourcePath);
                                    }
                                }, cancellationToken);
                            }
                            catch (OperationCanceledException)
                            {
                                Logger.Log($"worker {workerId} canceled: {operationType} '{file.SourcePath}' to '{destinationPath}'", LogLevel.Information, "GUI");
                                throw;
                            }
                            catch (Exception ex)
                            {
                                var fileName = Path.GetFileName(file.SourcePath);
                                if (suppressDSStore && ex is FileNotFoundException && fileName == ds_store_filename)
                                    continue;
                                var errorMessage = $"Error processing file '{fileName}': {ex.Message}";
                                Logger.Log(errorMessage, LogLevel.Error, "GUI");
                                progress.ProgressDialog.AddError(errorMessage);
                            }
                            finally
                            {
                                Logger.Log($"worker {workerId} done with file {file.SourcePath}", LogLevel.Debug, "GUI");
                            }
                        }
                    }, cancellationToken);
                }

                await Task.WhenAll(workers);
                // Runs only for moves. Directories are tried in dirs order, which lists children
                // before parents, so each parent is attempted after its subdirectories are gone. A
                // directory still holding files, for example from a failed move, stays behind and
                // is logged.
                if (operationType == FileOperationType.Move)
                {
                    foreach (var dir in dirs)
                    {
                        try
                        {
                            unlinkEmptyDirectory(dir.SourcePath);
                        }
                        catch (Exception ex)
                        {
                            Logger.Log($"Could not remove source directory '{dir.SourcePath}': {ex.Message}", LogLevel.Warning, "GUI");
                        }
                    }
                }
                await Dispatcher.UIThread.InvokeAsync(() => { progressDialog.Close(); });
                await showOperationResults(operationType, progress);
            }
            catch (OperationCanceledException ex)
            {
                obveLin.Util.Logger.Log($"Operation cancelled by user: {ex.Message}", LogLevel.Information, "GUI");
                await Dispatcher.UIThread.InvokeAsync(() => { progressDialog.Close(); });
            }
            catch (Exception ex)
            {
                obveLin.Util.Logger.Log($"Error in background operation: {ex.Message}", LogLevel.Error, "GUI");
                await Dispatcher.UIThread.InvokeAsync(() => { progressDialog.Close(); });
            }
        });

        // ShowDialog returns when the dialog closes, whether the user or the background task
        // closed it. Errors while showing the dialog are only logged.
        try
        {
            if (mainWindow != null)
            {
                await progressDialog.ShowDialog(mainWindow);
            }
            else
            {
                progressDialog.Show();
            }
        }
        catch (Exception dialogEx)
        {
            obveLin.Util.Logger.Log($"Error showing progress dialog: {dialogEx.Message}", LogLevel.Error, "GUI");
        }
    }

    /// <summary>
    /// Moves itself onto the UI thread if needed. The message counts files that reported
    /// completion: for example, "Successfully copied 1 file" or "Successfully moved 3 files".
    /// Failed files appear separately through the error count and list. Every operation other than
    /// Copy is worded as "moved".
    /// </summary>
    private static async Task showOperationResults(FileOperationType operationType, OperationProgress progress)
    {
        if (!Dispatcher.UIThread.CheckAccess())
        {
            await Dispatcher.UIThread.InvokeAsync(() => showOperationResults(operationType, progress));
            return;
        }

        // Get error information from progress dialog
        int errorCount = progress.ProgressDialog?.ErrorCount ?? 0;
        var errors = progress.ProgressDialog?.Errors ?? new List<string>().AsReadOnly();

        var resultsDialog = new OperationCompletionDialog();
        
        string title = $"{operationType} Complete";
        string message = $"Successfully {(operationType == FileOperationType.Copy ? "copied" : "moved")} {progress.ProcessedFiles} file{(progress.ProcessedFiles == 1 ? "" : "s")}";
        
        resultsDialog.SetResults(title, message, errorCount, errors);
        
        var mainWindow = (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        
        if (mainWindow != null)
        {
            await resultsDialog.ShowDialog(mainWindow);
        }
        else
        {
            resultsDialog.Show();
        }
    }

    /// <summary>
    /// Picks a strategy by whether each end lies on an enabled mount. If both do, it tries the
    /// server-side copy and falls back to a 16 KiB stream copy. If exactly one does, it does a 16
    /// KiB stream copy. If neither does, a move that CanLink allows is a rename, with a 10 MiB
    /// stream copy if the rename is unsupported. Everything else is a 10 MiB stream copy. The
    /// source and destination mounts may be different mounts.
    /// </summary>
    private static async Task handleFile(string sourceFilePath, string destinationDirectory, FileOperationType operationType, Action<long, int>? progressCallback = null, CancellationToken cancellationToken = default)
    {
        var fileName = Path.GetFileName(sourceFilePath);

        string fullDestinationPath = Path.Combine(destinationDirectory, fileName);

        cancellationToken.ThrowIfCancellationRequested();

        // Check if source and destination are on Object Mount paths
        var sourceMount = isPathOnObjectMount(sourceFilePath);
        var destinationMount = isPathOnObjectMount(destinationDirectory);

        // Check cancellation before starting copy operation
        cancellationToken.ThrowIfCancellationRequested();

        if (sourceMount != null && destinationMount != null)
        {
            obveLin.Util.Logger.Log($"Fast copy '{sourceMount.MountName}' -> '{destinationMount.MountName}': {operationType} '{sourceFilePath}' to '{fullDestinationPath}'", LogLevel.Information, "GUI");
            
            var fastCopySucceeded = await tryFastCopyWithinMount(sourceFilePath, fullDestinationPath, operationType, progressCallback, cancellationToken);
            if (!fastCopySucceeded)
            {
                obveLin.Util.Logger.Log($"Server-side copy not possible (e.g. different credentials); falling back to client copy: '{sourceFilePath}' to '{fullDestinationPath}'", LogLevel.Information, "GUI");
                await standardFileCopy(sourceFilePath, fullDestinationPath, operationType, 16 * 1024, progressCallback, cancellationToken);
            }
        }
        else if ((sourceMount != null && destinationMount == null) || (destinationMount != null && sourceMount == null))
        {
            // one of the paths is on an Object Mount, but the other is not.
            obveLin.Util.Logger.Log($"Standard file copy (FUSE): {operationType} '{sourceFilePath}' to '{fullDestinationPath}'", LogLevel.Information, "GUI");
            await standardFileCopy(sourceFilePath, fullDestinationPath, operationType, 16 * 1024, progressCallback, cancellationToken);
        }
        else if (operationType == FileOperationType.Move && NSFileManagerInterop.CanLink(sourceFilePath, destinationDirectory))
        {
            // The size is read before the rename, because the source path no longer exists
            // afterwards.
            long fileSize = new FileInfo(sourceFilePath).Length;
            try
            {
                NSFileManagerInterop.Rename(sourceFilePath, fullDestinationPath);
                progressCallback?.Invoke(fileSize, 1);
            }
            catch (NSFileManagerInterop.OperationNotSupportedException)
            {
                obveLin.Util.Logger.Log($"Could not move '{sourceFilePath}' to '{fullDestinationPath}' directly; operation unsupported on fs. Falling back to standard copy", LogLevel.Debug, "GUI");
                await standardFileCopy(sourceFilePath, fullDestinationPath, operationType, 10 * 1024 * 1024, progressCallback, cancellationToken);
            }
        }
        else
        {
            await standardFileCopy(sourceFilePath, fullDestinationPath, operationType, 10 * 1024 * 1024, progressCallback, cancellationToken);
        }
        obveLin.Util.Logger.Log($"handleFile completed: {operationType} '{sourceFilePath}' to '{fullDestinationPath}'", LogLevel.Information, "GUI");
    }

    /// <summary>
    /// Returns false only when the attribute exchange declines, so the caller can fall back to a
    /// client copy. On success it reports the whole file in a single (size, 1) callback, since no
    /// bytes pass through this process. Exceptions from the exchange are not caught here.
    /// </summary>
    private static async Task<bool> tryFastCopyWithinMount(string sourceFilePath, string destinationFilePath, FileOperationType operationType, Action<long, int>? progressCallback = null, CancellationToken cancellationToken = default)
    {
        obveLin.Util.Logger.Log($"tryFastCopyWithinMount: {operationType} '{sourceFilePath}' to '{destinationFilePath}'", LogLevel.Information, "GUI");
        var destinationDirectory = Path.GetDirectoryName(destinationFilePath) ?? "";
        var sourceFileInfo = new FileInfo(sourceFilePath);
        
        if (!await tryFastCopyWithExtendedAttributes(sourceFilePath, destinationDirectory, operationType, cancellationToken))
        {
            return false;
        }

        progressCallback?.Invoke(sourceFileInfo.Length, 1);

        obveLin.Util.Logger.Log($"Server-side {operationType} completed successfully", LogLevel.Information, "GUI");
        return true;
    }



    /// <summary>
    /// Negotiates the server-side copy purely by reading extended attributes, in a fixed order.
    /// First, CanRemoteCopy on the source yields a key; null means no server-side copy. Second, an
    /// attribute on the destination folder named from the mode and key must return exactly one zero
    /// byte, otherwise false. Third, reading DoRemoteCopy plus the key on the source performs the
    /// operation. For example, key "abc" with Move reads "user.om.RemoteCopyTarget1abc".
    /// </summary>
    private static async Task<bool> tryFastCopyWithExtendedAttributes(
        string sourceFilePath, string destinationDirectory, FileOperationType operationType, CancellationToken cancellationToken = default)
    {
        var operationKeyBytes = await readExtendedAttributeAsync(sourceFilePath, "user.om.CanRemoteCopy", cancellationToken);
        if (operationKeyBytes == null)
            return false;

        string operationKey = Encoding.UTF8.GetString(operationKeyBytes);
        Logger.Log($"Got operation key: {operationKey}", LogLevel.Debug, "GUI");

        // "1" marks a move and "0" a copy. This name is the only place the mode is passed on; the
        // code never deletes the source itself on this route.
        string opIndicatorSource = operationType == FileOperationType.Move ? "1" : "0";
        string targetAttrName = "user.om.RemoteCopyTarget" + opIndicatorSource + operationKey;
        
        var targetResult = await readExtendedAttributeAsync(destinationDirectory, targetAttrName, cancellationToken);
        if (targetResult == null || targetResult.Length != 1 || targetResult[0] != 0)
        {
            Logger.Log($"Remote copy target rejected for '{destinationDirectory}' (different credentials or unsupported); falling back", LogLevel.Debug, "GUI");
            return false;
        }

        Logger.Log("Set remote copy target successfully", LogLevel.Debug, "GUI");
        
        string doCopyAttrName = "user.om.DoRemoteCopy" + operationKey;
        var copyResult = await readExtendedAttributeAsync(sourceFilePath, doCopyAttrName, cancellationToken);
        
        // The target has already been accepted at this point, so a bad result throws instead of
        // falling back. The worker then records it as a file error.
        if (copyResult == null || copyResult.Length != 1 || copyResult[0] != 0)
        {
            throw new InvalidOperationException("Failed to perform remote copy/move operation");
        }

        return true;
    }

    /// <summary>
    /// Runs the blocking GetXAttr call on the thread pool and checks cancellation first. Callers
    /// treat a null result as "attribute not available".
    /// </summary>
    private static async Task<byte[]?> readExtendedAttributeAsync(string filePath, string attributeName, CancellationToken cancellationToken = default)
    {
        return await Task.Run(() =>
        {
            cancellationToken.ThrowIfCancellationRequested();
            return QuaronexService.GetXAttr(filePath, attributeName, true);
        }, cancellationToken);
    }

    /// <summary>
    /// Copies through a pooled buffer. ArrayPool may hand back an array larger than bufferSize, and
    /// the whole array is used. Both streams are opened asynchronous with FileStream's own
    /// buffering turned off (buffer size 0). Create truncates any existing destination, and
    /// FileShare.None keeps others out while writing. After the loop the stream is flushed,
    /// completion is reported as (0, 1), and for a move the source is deleted only then.
    /// </summary>
    private static async Task standardFileCopy(string sourceFilePath, string destinationFilePath, FileOperationType operationType, int bufferSize, Action<long, int>? progressCallback = null, CancellationToken cancellationToken = default)
    {
        var buffer = ArrayPool<byte>.Shared.Rent(bufferSize);
        var bufferMemory = buffer.AsMemory();
        FileStream? sourceStream = null;
        FileStream? destinationStream = null;

        try
        {
            sourceStream = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, 0, true);
            destinationStream = new FileStream(destinationFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 0, true);
        }
        catch (Exception ex)
        {
            // Clean up streams if opening fails
            try { if (sourceStream != null) { await sourceStream.DisposeAsync(); } } catch (Exception cleanEx) { obveLin.Util.Logger.Log($"Error during source stream cleanup on failure: {cleanEx.Message}", LogLevel.Warning, "GUI"); }
            try { if (destinationStream != null) { await destinationStream.DisposeAsync(); } } catch (Exception cleanEx) { obveLin.Util.Logger.Log($"Error during destination stream cleanup on failure: {cleanEx.Message}", LogLevel.Warning, "GUI"); }
            obveLin.Util.Logger.Log($"Error opening files for standardFileCopy: {ex.Message}", LogLevel.Error, "GUI");
            throw; // Re-throw the exception to propagate it to the caller
        }
        
        try
        {
            int bytesRead;
            while ((bytesRead = await sourceStream.ReadAsync(bufferMemory, cancellationToken)) > 0)
            {
                cancellationToken.ThrowIfCancellationRequested();

                await destinationStream.WriteAsync(bufferMemory[..bytesRead], cancellationToken);
                // Each chunk is reported as bytes only. The file count is reported once, after the
                // flush.
                progressCallback?.Invoke(bytesRead, 0);
            }
            
            await destinationStream.FlushAsync(cancellationToken);
            obveLin.Util.Logger.Log($"Standard file copy completed: '{sourceFilePath}' to '{destinationFilePath}'", LogLevel.Debug, "GUI");
            progressCallback?.Invoke(0, 1); // Report completion of the file

            // For move operations, delete the source file after successful copy
            if (operationType == FileOperationType.Move)
            {
                File.Delete(sourceFilePath);
                obveLin.Util.Logger.Log($"Source file deleted after move: '{sourceFilePath}'", LogLevel.Debug, "GUI");
            }
        }
        catch (OperationCanceledException)
        {
            // Clean up partially copied file on cancellation
            try
            {
                // On cancellation the partial destination is emptied, closed and deleted, and the
                // exception is rethrown. A move's source is untouched because its deletion comes
                // only after a full copy. The finally block disposes the destination again; a
                // second DisposeAsync on a FileStream does nothing.
                obveLin.Util.Logger.Log($"Truncating and deleting partial file on cancellation: '{destinationFilePath}'", LogLevel.Information, "GUI");
                // truncate
                destinationStream.SetLength(0);
                await destinationStream.FlushAsync();
                await destinationStream.DisposeAsync();
                File.Delete(destinationFilePath);
            }
            catch (Exception ex)
            {
                obveLin.Util.Logger.Log($"Error cleaning up partial file '{destinationFilePath}': {ex.Message}", LogLevel.Warning, "GUI");
            }
            throw;
        }
        finally
        {
            try
            {
                if (sourceStream != null)
                {
                    await sourceStream.DisposeAsync();
                }
            }
            catch (Exception ex)
            {
                obveLin.Util.Logger.Log($"Error during source stream cleanup: {ex.Message}", LogLevel.Warning, "GUI");
            }
            
            try
            {
                if (destinationStream != null)
                {
                    await destinationStream.DisposeAsync();
                }
            }
            catch (Exception ex)
            {
                obveLin.Util.Logger.Log($"Error during destination stream cleanup: {ex.Message}", LogLevel.Warning, "GUI");
            }
            
            // The rented buffer is returned on every path, including failed copies.
            ArrayPool<byte>.Shared.Return(buffer);
        }
    }

    /// <summary>
    /// Directory.Delete without recursion removes only an empty directory and throws IOException
    /// otherwise. A missing directory counts as already removed. With suppression off, any
    /// IOException propagates. With it on, a directory whose only entry is a .DS_Store file has
    /// that file deleted and the deletion retried. Any other contents raise an IOException, which
    /// the caller logs.
    /// </summary>
    private static void unlinkEmptyDirectory(string path)
    {
        try
        {
            Directory.Delete(path);
            return; // Directory was already empty and successfully deleted
        }
        catch (DirectoryNotFoundException)
        {
            Logger.Log($"Directory '{path}' does not exist (already deleted)", LogLevel.Debug, "GUI");
            return; // Directory doesn't exist, so nothing to do
        }
        catch (IOException) when (!suppressDSStore)
        {
            throw; // Directory not empty or other IO error
        }
        catch (IOException)
        {
            // Check if directory contains only the ignored DS_Store
            FileSystemInfo[] remainingFsInfos;
            try
            {
                remainingFsInfos = new DirectoryInfo(path).EnumerateFileSystemInfos().ToArray();
            }
            catch (DirectoryNotFoundException)
            {
                // Don't treat this as an error - if the directory doesn't exist, we're done
                Logger.Log($"Directory '{path}' does not exist (deleted already)", LogLevel.Debug, "GUI");
                return; // Directory doesn't exist, so nothing to do
            }

            // This requires exactly one entry, and that entry must be a file named .DS_Store. A
            // folder with that name, or anything alongside it, goes to the throw below.
            if (remainingFsInfos.Length == 1 && remainingFsInfos[0] is FileInfo _file && _file.Name == ds_store_filename)
            {
                // Found leftover file, let's remove it
                Logger.Log($"Found leftover '{_file.FullName}', removing`", LogLevel.Warning, "GUI");
                try
                {
                    File.Delete(_file.FullName);
                }
                catch (FileNotFoundException)
                {
                    Logger.Log($"File '{_file.FullName}' does not exist (deleted already)", LogLevel.Debug, "GUI");
                }
                
                // Now try to delete the directory again
                Logger.Log($"Deleted {ds_store_filename}, attempting to delete directory '{path}' again", LogLevel.Debug, "GUI");
                try
                {
                    Directory.Delete(path);
                }
                catch (DirectoryNotFoundException)
                {
                    Logger.Log($"Directory '{path}' does not exist (deleted already)", LogLevel.Debug, "GUI");
                    // nothing to do, suppress.
                }
                
                return; // Successfully removed directory
            }
            
            throw new IOException($"Directory '{path}' contains files other than {ds_store_filename}");
        }
    }

    /// <summary>
    /// Returns the first enabled mount whose full path is a case-insensitive string prefix of the
    /// given path's full path. For example, mount "/Volumes/om" matches "/Volumes/om/a/b.txt". Any
    /// error, such as the service not resolving, returns null, so handleFile treats the path as
    /// local.
    /// </summary>
    private static QuaronexMount? isPathOnObjectMount(string path)
    {
        try
        {
            var mountService = Ioc.Default.GetRequiredService<IQuaronexMountService>();
            var mounts = mountService.MountsConfig?.Mounts?.Where(m => m.Enabled && !string.IsNullOrEmpty(m.MountPath)).ToList();
            
            if (mounts == null || mounts.Count == 0)
                return null;

            var normalizedPath = Path.GetFullPath(path);
            
            return mounts.FirstOrDefault(mount => 
            {
                if (string.IsNullOrEmpty(mount.MountPath))
                    return false;
                
                // Both sides go through Path.GetFullPath so that relative segments such as ".." do
                // not break the prefix comparison.
                var normalizedMountPath = Path.GetFullPath(mount.MountPath);
                return normalizedPath.StartsWith(normalizedMountPath, StringComparison.OrdinalIgnoreCase);
            });
        }
        catch (Exception ex)
        {
            Logger.Log($"Error checking if path is on Object Mount: {ex.Message}", LogLevel.Warning, "GUI");
            return null;
        }
    }
}
