/*
 * A two-value choice between enabling and disabling every auto-import entry.
 */
namespace TA.SW.Abstractions.Enums.AutoImport
{
    public enum AutoImportActionType
    {
        EnableAll,
        DisableAll
    }
}
