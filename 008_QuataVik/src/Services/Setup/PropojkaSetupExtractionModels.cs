/*
 * Plain records for the extraction step: one catalogue family and the chosen settings.
 */
using System.Collections.Generic;

namespace QuataVik.Services.Setup;

public sealed record PropojkaSetupExtractorFamily(string Id, string DisplayName, string Description);

public sealed record PropojkaSetupExtractionSettings(
    IReadOnlyList<string> Families,
    bool WriteExtractionObject,
    int MaxDocumentBytes)
{
    /// <summary>
    /// Clamps on read, so a stored 500 reads as 1024; MaxDocumentBytes itself stays as given.
    /// </summary>
    public int EffectiveMaxDocumentBytes => PropojkaSetupExtraction.EffectiveMaxDocumentBytes(MaxDocumentBytes);
}
