/*
 * Reads a DICOM file with fo-dicom and writes its patient ID, a date string and a JSON metadata
 * summary into a PairingFileInfo, overwriting those fields each time. The metadata path runs
 * DicomTagExtractor, then MetadataSourceBounds, then serialises the bounded result with
 * Newtonsoft.Json.
 */
using System;
using FellowOakDicom;
using Newtonsoft.Json;
using QuataVik.Services;
using static QuataVik.Services.Thumbs;


namespace MinIOS3;

public static class DicomMetadataReader
{

    /// <summary>
    /// PŘEPISUJE pro každý získaný soubor
    /// </summary>
    public static bool LoadPatientInfo(string sourceFilePath,
        PairingFileInfo info)
    {
        DicomDataset ds;
        // Failures while opening or parsing the file are not caught here and reach the caller, so
        // the method returns only true.
        DicomFile file = DicomFile.Open(sourceFilePath);
        ds = file.Dataset;

        info.ID = ds.GetStringOrDefault(DicomTag.PatientID) ?? string.Empty;
        // StudyDate is preferred; AcquisitionDateTime is used only when StudyDate is absent, and
        // an empty string when both are.
        info.DiComFileCreated = ds.GetStringOrDefault(DicomTag.StudyDate) ?? ds.GetStringOrDefault(DicomTag.AcquisitionDateTime) ?? string.Empty;
        info.FileMetadata = CreateDicomMetadataJson(ds);

        return true;
    }

    private static string GetStringOrDefault(this DicomDataset ds, DicomTag tag)
    {
        // Returns null instead of throwing for a missing tag, which lets the ?? chains above fall
        // through.
        if (ds.TryGetString(tag, out var v))
            return v;
        else return null;
    }

    public static string CreateDicomMetadataJson(DicomDataset ds)
    {
        try
        {
            var (flat, typed, all) = DicomTagExtractor.Extract(ds, 8, 4194304L);
            var normalized = MetadataSourceBounds.Apply(new QuataVik.Services.Abstractions.MetadataExtractionResult(
                "dicom",
                flat,
                typed,
                all));

            return JsonConvert.SerializeObject(new
            {
                identifierCandidates = normalized.IdentifierCandidates,
                metadata = normalized.Metadata,
                warnings = normalized.Warnings
            }, Formatting.Indented);
        }
        catch (Exception)
        {
            // Any failure during extraction or serialisation yields an empty JSON object instead
            // of an exception.
            return JsonConvert.SerializeObject(new { }, Formatting.Indented);
        }
    }
}
