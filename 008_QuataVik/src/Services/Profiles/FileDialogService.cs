/*
 * Shows Avalonia open and save file pickers through the main window's storage provider and returns
 * the chosen file's local path, or null. Each picker fetches the provider first and returns null
 * when there is no desktop lifetime or main window. Both pickers share one filter builder that
 * turns the extension into a single glob pattern.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform.Storage;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Profiles;

public sealed class FileDialogService : IFileDialogService
{
    public async Task<string?> PickOpenFileAsync(string title, string filterName, string extension)
    {
        if (StorageProvider() is not { } storage)
        {
            return null;
        }

        IReadOnlyList<IStorageFile> files = await storage.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = title,
            AllowMultiple = false,
            FileTypeFilter = FileTypes(filterName, extension)
        }).ConfigureAwait(true);

        // A cancelled dialog gives an empty list and so null; only the first file is read, and
        // TryGetLocalPath gives null for storage without a local path.
        return files.Count == 0 ? null : files[0].TryGetLocalPath();
    }

    public async Task<string?> PickSaveFileAsync(string title, string suggestedFileName, string filterName, string extension)
    {
        if (StorageProvider() is not { } storage)
        {
            return null;
        }

        // DefaultExtension wants no dot, so it is trimmed here.
        IStorageFile? file = await storage.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            Title = title,
            SuggestedFileName = suggestedFileName,
            DefaultExtension = extension.TrimStart('.'),
            FileTypeChoices = FileTypes(filterName, extension)
        }).ConfigureAwait(true);

        return file?.TryGetLocalPath();
    }

    private static IReadOnlyList<FilePickerFileType> FileTypes(string filterName, string extension)
        => new[]
        {
            new FilePickerFileType(filterName)
            {
                // Input with or without the dot works: "json" and ".json" both become "*.json".
                Patterns = new[] { "*" + (extension.StartsWith('.') ? extension : "." + extension) }
            }
        };

    /// <summary>
    /// Null under a non-desktop lifetime or before a main window exists.
    /// </summary>
    private static IStorageProvider? StorageProvider()
        => (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow?.StorageProvider;
}
