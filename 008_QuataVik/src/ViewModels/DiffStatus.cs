/*
 * Six comparison states; None is 0 and is therefore the default value.
 */
namespace QuataVik.ViewModels;

public enum DiffStatus
{
    None,
    RemoteOnly,
    LocalOnly,
    LocalChanged,
    RemoteChanged,
    Different
}
