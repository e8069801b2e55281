using FellowOakDicom;
using FellowOakDicom.IO.Buffer;

namespace QuataVik.Services;

internal static class DicomTagExtractor
{
  // Per-tag harvest caps. The sequence depth cap stops a deeply nested
  // dataset from being walked unbounded. The binary cap keeps per-tag memory
  // bounded while recording that something was omitted: a capped tag is an
  // explicit omittedBySizeLimit entry carrying the real byte count.
  public const int DefaultMaxSequenceDepth = 8;
  /// <summary>
  /// 4L forces long arithmetic: 4 * 1024 * 1024 = 4,194,304 bytes.
  /// </summary>
  public const long DefaultMaxBinaryBytes = 4L * 1024 * 1024;

  // Two fixed generic strings. Literal and patient-independent: no parser
  // exception detail or value is interpolated.
  const string DecodeWarning = "DICOM metadata field could not be decoded; details redacted.";
  const string NonScalarWarning = "DICOM non-scalar metadata value omitted; details redacted.";

  // Bounded warnings list: a hostile dataset could otherwise emit one
  // warning per element.
  const int MaxWarnings = 16;

  // Pixel data tags — excluded from the generic scalar harvest.
  static readonly DicomTag[] PixelDataTags =
  [
    DicomTag.PixelData,
    DicomTag.FloatPixelData,
    DicomTag.DoubleFloatPixelData
  ];

  // Binary VR set: anything in this set is never materialized — only state
  // and length are recorded. UN is included deliberately: it could carry
  // undecoded bytes, so it is treated as binary rather than text.
  static readonly HashSet<DicomVR> BinaryVrs = new()
  {
    DicomVR.OB,
    DicomVR.OD,
    DicomVR.OF,
    DicomVR.OL,
    DicomVR.OW,
    DicomVR.OV,
    DicomVR.UN
  };

  /// <summary>
  /// Returns three dictionaries and lists that are newly created on every call. Identifiers always
  /// hold the PatientID and PatientName keys, and either value may be null.
  /// </summary>
  public static (Dictionary<string, string> Identifiers, Dictionary<string, object> Metadata, List<string> Warnings) Extract(
    DicomDataset ds,
    int maxSequenceDepth = DefaultMaxSequenceDepth,
    long maxBinaryBytes = DefaultMaxBinaryBytes) {
    var identifiers = new Dictionary<string, string>(StringComparer.Ordinal);
    var metadata = new Dictionary<string, object>(StringComparer.Ordinal);
    var warnings = new List<string>();

    // Defensive: a null dataset must never throw. Return a warning-stamped
    // empty triple.
    if (ds == null) {
      AddWarning(warnings, "DICOM dataset is unavailable; details redacted.");
      return (identifiers, metadata, warnings);
    }

    // Whole-dataset bounded walk: every element except the pixel data tags
    // lands in metadata. WalkDataset recurses into sequences, applying the
    // depth cap, binary cap, and decode-failure fallback, so a malformed or
    // oversized tag is recorded as a decodeError/omittedBySizeLimit entry with
    // a bounded warning.
    WalkDataset(ds, metadata, warnings, maxSequenceDepth, maxBinaryBytes, depth: 0, keyPrefix: "");

    // Scalar-string reads only: a single value without a '\' separator,
    // otherwise null.
    identifiers["PatientID"] = GetCandidate(ds, DicomTag.PatientID);
    // PatientName is read as the raw caret-separated string, for example "Doe^Jane", and is not
    // decoded into parts here.
    identifiers["PatientName"] = GetCandidate(ds, DicomTag.PatientName);
    // This runs after the walk and replaces any walked entry stored under the keys "characterSet"
    // or "patientName".
    AddCharacterSetBlock(ds, identifiers, metadata);

    return (identifiers, metadata, warnings);
  }

  // Character-set provenance as a structured block under
  // metadata["characterSet"]: the declared (0008,0005) value and its code
  // page, or, when nothing is declared, a detection over the raw bytes of
  // PatientName (else PatientID). A structured metadata["patientName"] block
  // is added beside it when a patient name was read.
  private static void AddCharacterSetBlock(DicomDataset ds,
    Dictionary<string, string> identifiers, Dictionary<string, object> metadata) {
    var declared = TryGetDeclaredCharacterSet(ds);
    var declaredCodePage = TextCodePageDetector.CodePageForDicomCharacterSet(declared);

    // Raw-byte detection: PatientName evidence wins, else PatientID.
    Dictionary<string, object?>? detected = null;
    // Raw-byte detection runs only when no character set is declared; a declared value suppresses
    // it entirely, even when that value has no known code page.
    if (declared == null) {
      var rawBytes = TryGetElementBytes(ds, DicomTag.PatientName) ?? TryGetElementBytes(ds, DicomTag.PatientID);
      if (rawBytes != null && rawBytes.Length > 0) {
        // 20127 is the code page passed to the detector as its default.
        var detection = TextCodePageDetector.Detect(rawBytes, TextCodePageDetector.AsciiCodePage);
        detected = new Dictionary<string, object?>(StringComparer.Ordinal) {
          ["codePage"] = detection.CodePage,
          ["encoding"] = detection.EncodingName,
          ["source"] = detection.Source,
          ["evidence"] = detection.Evidence
        };
      }
    }

    // When a declared value has no known code page, codePage and encoding are both null and no
    // detection result is present.
    metadata["characterSet"] = new Dictionary<string, object?>(StringComparer.Ordinal) {
      ["declared"] = declared,
      ["codePage"] = declared != null ? declaredCodePage : detected?["codePage"] ?? TextCodePageDetector.AsciiCodePage,
      ["encoding"] = declaredCodePage.HasValue
        ? TextCodePageDetector.EncodingName(declaredCodePage.Value)
        : detected?["encoding"],
      ["source"] = declared == null ? "implicit-default" : "tag",
      ["detected"] = detected
    };

    // components are raw per caret-separated part; display is the caret-to-
    // space replacement of the raw name.
    var patientName = identifiers["PatientName"];
    // Both null and empty names skip the patientName block.
    if (patientName is { Length: > 0 }) {
      // Split keeps empty parts, so "Doe^^J" gives family "Doe", given null and middle "J".
      var components = patientName.Split('^');
      metadata["patientName"] = new Dictionary<string, object?>(StringComparer.Ordinal) {
        ["raw"] = patientName,
        ["display"] = patientName.Replace('^', ' ').Trim(),
        ["componentSeparator"] = "^",
        ["components"] = new Dictionary<string, object?>(StringComparer.Ordinal) {
          ["family"] = Component(components, 0),
          ["given"] = Component(components, 1),
          ["middle"] = Component(components, 2),
          ["prefix"] = Component(components, 3),
          ["suffix"] = Component(components, 4)
        }
      };
    }
  }

  static string? Component(string[] components, int index) {
    return index < components.Length && components[index].Length > 0 ? components[index].Trim() : null;
  }

  // Declared (0008,0005) value: the single value, else all values joined
  // with '\'. An unreadable or blank tag yields null.
  static string? TryGetDeclaredCharacterSet(DicomDataset ds) {
    try {
      // An unreadable single value falls through to the multi-value read, so "ISO 2022 IR 6\ISO
      // 2022 IR 100" comes back joined by the separator.
      var joined = ds.GetSingleValueOrDefault<string>(DicomTag.SpecificCharacterSet, null);
      if (string.IsNullOrWhiteSpace(joined)) {
        var values = ds.GetValues<string>(DicomTag.SpecificCharacterSet);
        joined = values is { Length: > 0 } ? string.Join('\\', values) : null;
      }

      return string.IsNullOrWhiteSpace(joined) ? null : joined;
    } catch (Exception) {
      return null;
    }
  }

  static byte[]? TryGetElementBytes(DicomDataset ds, DicomTag tag) {
    try {
      // Only top-level elements are searched, so a tag nested inside a sequence item is never
      // matched.
      foreach (var item in ds) {
        if (item is DicomElement element && item.Tag.Equals(tag)) {
          return element.Buffer?.Data;
        }
      }
    } catch {
      return null;
    }

    return null;
  }

  static string? GetCandidate(DicomDataset ds, DicomTag tag) {
    try {
      foreach (var item in ds) {
        if (!item.Tag.Equals(tag)) {
          continue;
        }

        // A matching tag that is not a plain element, such as a sequence, yields null and is not
        // searched any further.
        return item is DicomElement e ? GetScalarCandidate(e) : null;
      }

      return null;
    } catch {
      return null;
    }
  }

  // A single-valued element whose string array read yields exactly one
  // non-null value without a '\' separator; anything else is null.
  internal static string? GetScalarCandidate(DicomElement element) {
    if (TryGetValueCount(element) != 1) {
      return null;
    }

    try {
      var values = element.Get<string[]>();
      // A backslash inside the value marks multiple values, so the read is refused instead of
      // picking one of them.
      return values is { Length: 1 } && values[0] is { } value && !value.Contains('\\') ? value : null;
    } catch {
      return null;
    }
  }

  // Recursive bounded DicomDataset walker: every non-pixel-data element lands
  // in metadata. A sequence nested inside another sequence recurses through
  // the same path.
  static void WalkDataset(DicomDataset? ds, Dictionary<string, object> metadata, List<string> warnings,
    int maxSequenceDepth, long maxBinaryBytes, int depth, string keyPrefix) {
    if (ds == null) {
      return;
    }

    foreach (var item in ds) {
      if (IsPixelData(item.Tag)) {
        continue;
      }

      try {
        if (item is DicomSequence seq) {
          WalkSequence(seq, metadata, warnings, maxSequenceDepth, maxBinaryBytes, depth, keyPrefix);
          continue;
        }

        if (item is DicomElement elem) {
          ExtractElement(elem, metadata, warnings, maxBinaryBytes, keyPrefix);
        }
      } catch (Exception) {
        // A failure to read THIS element must never abort the whole walk.
        var key = Key(keyPrefix, item.Tag);
        // The fallback entry overwrites any partial entry for this key; the recorded vm is null
        // when the count itself cannot be read.
        metadata[key] = BuildTagValue(item, "decodeError", null, item.ValueRepresentation, null);
        AddWarning(warnings, DecodeWarning);
      }
    }
  }

  static void WalkSequence(DicomSequence sequence, Dictionary<string, object> metadata, List<string> warnings,
    int maxSequenceDepth, long maxBinaryBytes, int depth, string keyPrefix) {
    var sequenceKey = Key(keyPrefix, sequence.Tag);
    // The depth check comes before items are read, so a sequence at the limit records only its
    // item count; with the default of 8, item datasets at depth 8 and below are never walked.
    if (depth >= maxSequenceDepth) {
      metadata[sequenceKey] = new Dictionary<string, object>(StringComparer.Ordinal) {
        ["tag"] = sequence.Tag.Group.ToString("X4") + "," + sequence.Tag.Element.ToString("X4"),
        ["keyword"] = sequence.Tag.DictionaryEntry.Keyword,
        ["vr"] = sequence.ValueRepresentation.Code,
        ["valueStatus"] = "omittedByDepthLimit",
        ["itemCount"] = sequence.Items?.Count ?? 0
      };
      AddWarning(warnings, "DICOM sequence omitted by depth limit.");
      return;
    }

    var items = sequence.Items?.ToList() ?? [];
    var itemMetadata = new Dictionary<string, object>(StringComparer.Ordinal);
    for (var index = 0; index < items.Count; index++) {
      var itemKey = "[" + index + "]";
      var nestedMetadata = new Dictionary<string, object>(StringComparer.Ordinal);
      // Each item gets a fresh dictionary with an empty prefix, so nested keys are relative to
      // their item and never collide across items.
      WalkDataset(items[index], nestedMetadata, warnings, maxSequenceDepth, maxBinaryBytes, depth: depth + 1, keyPrefix: "");
      itemMetadata[itemKey] = nestedMetadata;
    }

    metadata[sequenceKey] = new Dictionary<string, object>(StringComparer.Ordinal) {
      ["tag"] = sequence.Tag.Group.ToString("X4") + "," + sequence.Tag.Element.ToString("X4"),
      ["keyword"] = sequence.Tag.DictionaryEntry.Keyword,
      ["vr"] = sequence.ValueRepresentation.Code,
      ["valueStatus"] = "ok",
      ["items"] = itemMetadata
    };
  }

  internal static void ExtractElement(DicomElement element, Dictionary<string, object> metadata, List<string> warnings,
    long maxBinaryBytes, string keyPrefix) {
    var key = Key(keyPrefix, element.Tag);
    var vr = element.ValueRepresentation;

    // Binary branch — the VR decides, never element.Count; bytes are never
    // materialized.
    if (BinaryVrs.Contains(vr)) {
      long size;
      try {
        // A size that cannot be read counts as 0 and is reported as omittedBinaryValue instead of
        // over the limit.
        size = element.Buffer?.Size ?? 0L;
      } catch {
        size = 0L;
      }

      // The limit is exclusive: exactly 4,194,304 bytes is reported as omittedBinaryValue, and one
      // more byte makes it omittedBySizeLimit.
      if (size > maxBinaryBytes) {
        metadata[key] = BuildTagValue(element, "omittedBySizeLimit", null, vr, size);
        AddWarning(warnings, "DICOM binary metadata omitted by size limit.");
      } else {
        metadata[key] = BuildTagValue(element, "omittedBinaryValue", null, vr, size);
        AddWarning(warnings, "DICOM binary metadata value omitted; details redacted.");
      }

      return;
    }

    string? valueText = null;
    var valueStatus = "ok";
    var count = TryGetValueCount(element);
    // A count of null means the count read threw; a count of 0, meaning an empty element, is
    // reported as nonScalar.
    if (count == null) {
      // Count inspection failed — surface an explicit decodeError entry with a
      // redaction-stable warning (never the parser exception detail).
      valueStatus = "decodeError";
      AddWarning(warnings, DecodeWarning);
    } else if (count != 1) {
      valueStatus = "nonScalar";
      AddWarning(warnings, NonScalarWarning);
    } else {
      try {
        var values = element.Get<string[]>();
        if (values is not { Length: 1 } || values[0] is not { } single || single.Contains('\\')) {
          // Defensive: count==1 but the decode did not yield one plain value.
          valueStatus = "nonScalar";
          AddWarning(warnings, NonScalarWarning);
        } else {
          valueText = single;
        }
      } catch {
        valueStatus = "decodeError";
        AddWarning(warnings, DecodeWarning);
      }
    }

    metadata[key] = BuildTagValue(element, valueStatus, valueText, vr, null);
  }

  // Entry shape: tag / keyword / vr / vm / value / valueLength / valueStatus.
  // valueLength is surfaced for binary and over-limit entries; valueStatus is
  // one of ok | omittedBinaryValue | omittedBySizeLimit | nonScalar |
  // decodeError.
  static Dictionary<string, object?> BuildTagValue(DicomItem item, string valueStatus, string? valueText,
    DicomVR vr, long? valueLength) {
    var entry = new Dictionary<string, object?>(StringComparer.Ordinal) {
      ["tag"] = item.Tag.Group.ToString("X4") + "," + item.Tag.Element.ToString("X4"),
      ["keyword"] = SafeKeyword(item.Tag),
      ["vr"] = vr.Code,
      ["vm"] = TryGetValueCount(item),
      ["valueStatus"] = valueStatus
    };
    if (valueText != null) {
      entry["value"] = valueText;
    }

    if (valueLength.HasValue) {
      entry["valueLength"] = valueLength.Value;
    }

    return entry;
  }

  static bool IsPixelData(DicomTag tag) {
    foreach (var pixelTag in PixelDataTags) {
      if (pixelTag.Equals(tag)) {
        return true;
      }
    }

    return false;
  }

  static string Key(string keyPrefix, DicomTag tag) {
    return keyPrefix.Length == 0 ? SafeKeyword(tag) : keyPrefix + "." + SafeKeyword(tag);
  }

  static string SafeKeyword(DicomTag tag) {
    try {
      var keyword = tag.DictionaryEntry?.Keyword;
      // A tag with no dictionary keyword falls back to a group_element hex key, for example
      // "0009_0010", so private tags still get distinct keys.
      return string.IsNullOrWhiteSpace(keyword) ? $"{tag.Group:X4}_{tag.Element:X4}" : keyword;
    } catch {
      return $"{tag.Group:X4}_{tag.Element:X4}";
    }
  }

  static int? TryGetValueCount(DicomItem item) {
    try {
      return item is DicomElement element ? element.Count : null;
    } catch {
      return null;
    }
  }

  static void AddWarning(List<string> warnings, string warning) {
    // The warning list is capped at 16 and each text appears at most once. Once full, later
    // warnings are dropped silently, even warnings of a new kind.
    if (warnings.Count >= MaxWarnings || warnings.Contains(warning, StringComparer.Ordinal)) {
      return;
    }

    warnings.Add(warning);
  }
}
