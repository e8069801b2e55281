/*
 * A versioned record of one external data profile, keeping settings and data type as JSON text.
 */
namespace QuataVik.Services.Abstractions;

public sealed record LocalProfileDocument(
    string SchemaVersion,
    Guid IdExternalDataProfile,
    string Name,
    string Path,
    string SettingsJson,
    string DataTypeJson)
{
    public const string CurrentSchemaVersion = "1";
}
