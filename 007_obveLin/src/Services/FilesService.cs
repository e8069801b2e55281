/*
 * Wraps the storage provider of one Avalonia window to show open-file, open-folder and save-file
 * pickers. OpenFileAsync returns only the first selected file, or null when nothing is picked; the
 * other two methods pass the provider's result straight through.
 */
using Avalonia.Controls;
using Avalonia.Platform.Storage;

namespace obveLin.Services;

public class FilesService : IFilesService
{
    private readonly Window _target;

    public FilesService(Window target)
    {
        _target = target;
    }

    public async Task<IStorageFile?> OpenFileAsync(FilePickerOpenOptions openOptions)
    {
        IReadOnlyList<IStorageFile> files = await _target.StorageProvider.OpenFilePickerAsync(openOptions);

        // A cancelled picker returns an empty list, which ends up as null here.
        if (files.Count >= 1)
        {
            return files[0];
        }

        return null;
    }

    public Task<IReadOnlyList<IStorageFolder>> OpenFolderAsync(FolderPickerOpenOptions folderPickerOpenOptions)
    {
        return _target.StorageProvider.OpenFolderPickerAsync(folderPickerOpenOptions);
    }

    public Task<IStorageFile?> SaveFileAsync(FilePickerSaveOptions saveOptions)
    {
        return _target.StorageProvider.SaveFilePickerAsync(saveOptions);
    }
}
