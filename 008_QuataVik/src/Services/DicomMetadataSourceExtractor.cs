using FellowOakDicom;
using Newtonsoft.Json.Linq;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services;

/// <summary>
/// DICOM container decoder mapped onto the metadata-source-of-truth extractor interface.
/// Extraction logic lives in <see cref="DicomTagExtractor"/>; this adapter only wraps it.
/// </summary>
internal sealed class DicomMetadataSourceExtractor : IMetadataSourceExtractor
{
  /// <summary>
  /// Position of this extractor among the metadata sources; the value has meaning only relative to
  /// the Order of the other extractors.
  /// </summary>
  public int Order => 10;

  /// <summary>
  /// Declares the one identity field this source can supply: the DICOM PatientID keyword, mapped to
  /// IdExternal at the vendor-stored-tag tier.
  /// </summary>
  public IReadOnlyList<PairingIdentityField> IdentityFields =>
  [
    new(
      "dicom-patient-id",
      "dicom.PatientID",
      "IdExternal",
      PairingSignalTier.VendorStoredTag,
      new JObject
      {
        ["kind"] = "dicomTag",
        ["keyword"] = "PatientID"
      },
      "The DICOM images in this folder carry a Patient ID tag, so the patient can be matched directly from the image.")
  ];

  public string SourceName => "dicom";

  // A file carrying the "DICM" magic at offset 128 that cannot be parsed
  // yields a result with a fixed, redacted warning; a file without the magic
  // that cannot be parsed returns null (unknown). A file with a valid header
  // but no more than 132 bytes is reported as malformed.
  public Task<MetadataExtractionResult?> TryExtractAsync(string fileName, CancellationToken token) {
    token.ThrowIfCancellationRequested();
    // The preamble check runs before any parsing, so a parse failure can still be told apart as a
    // recognized but broken file or an unknown one.
    var recognized = HasDicomPreamble(fileName);
    try {
      if (DicomFile.HasValidHeader(fileName) == false) {
        return Task.FromResult(recognized ? MalformedResult() : null);
      }

      // 132 bytes is the 128-byte preamble plus the 4-byte magic, so a file of that size or
      // smaller has no dataset after the header.
      if (new FileInfo(fileName).Length <= 132) {
        return Task.FromResult<MetadataExtractionResult?>(MalformedResult());
      }

      var format = DicomFile.Open(fileName);
      var ds = format.Dataset;
      if (ds == null) {
        return Task.FromResult<MetadataExtractionResult?>(null);
      }

      // Uses the extractor's default caps (8 sequence levels / 4 MiB binary).
      var (identifiers, metadata, warnings) = DicomTagExtractor.Extract(ds);

      var result = new MetadataExtractionResult(SourceName, identifiers, metadata, warnings);
      return Task.FromResult<MetadataExtractionResult?>(result);
    } catch (Exception) {
      // Parser exceptions never escape this method: a file with the magic becomes the redacted
      // malformed result, and any other file becomes null.
      return Task.FromResult(recognized ? MalformedResult() : null);
    }
  }

  // A recognized but unparsable file gets a fixed warning that never carries
  // a path or parser exception detail.
  static MetadataExtractionResult MalformedResult() => new(
    "dicom",
    new Dictionary<string, string>(StringComparer.Ordinal),
    new Dictionary<string, object>(StringComparer.Ordinal),
    ["Recognized DICOM signature is malformed or unreadable; details redacted."]);

  // Exactly "DICM" at byte offset 128. Any I/O failure → false.
  static bool HasDicomPreamble(string fileName) {
    try {
      using var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
      if (stream.Length < 132) {
        return false;
      }

      // The magic check uses the stream Length, so a file of exactly 132 bytes passes here but is
      // reported as malformed by the size check in TryExtractAsync.
      stream.Seek(128, SeekOrigin.Begin);
      Span<byte> magic = stackalloc byte[4];
      return stream.Read(magic) == magic.Length && magic.SequenceEqual("DICM"u8);
    } catch (Exception) {
      return false;
    }
  }
}
