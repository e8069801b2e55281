namespace QuataVik.Services.Abstractions
{
    /// <summary>
    /// Combined output of
    /// <see cref="IPatientIdentifierService.Identify" />.
    /// </summary>
    /// <param name="PersonalId">
    /// Final patient ID string. Format is implementation-defined
    /// (the AVA byte-exact path returns
    /// <c>{last_name}-{first_name}</c>; standard DICOM returns the
    /// value of the configured tag).
    /// </param>
    /// <param name="MetadataJson">
    /// JSON payload the importer needs alongside the ID, or
    /// <c>null</c> when the format does not require metadata.
    /// </param>
    public sealed record PatientIdentifierResult(
        string PersonalId,
        string MetadataJson);
}
