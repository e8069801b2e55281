using ImageMagick;

namespace QuataVik.Services;

/// <summary>
/// Thumbnails of the files a watcher uploads, and the record of each file that is posted to the
/// server (<see cref="ExternalDataRequestModel"/>).
/// </summary>
public static partial class Thumbs
{
    /// <summary>Folder, beside an uploaded file, that holds its thumbnails.</summary>
    public const string ThumbnailFolderName = "_thumbnails";
    private const int SmallSize = 160;
    private const int LargeSize = 640;

    private static readonly HashSet<string> ImageExtensions = new(StringComparer.OrdinalIgnoreCase)
    {
        ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff", ".webp",
    };

    public enum ImageProcessor
    {
        None,
        Magick,
        FODicom,
    }

    public enum GenerateImagesStatus
    {
        ThumbnailsSaved,
        NotAnImage,
        ThumbnailFolder,
        Failed,
    }

    public sealed class GenerateImagesResult
    {
        public bool Success { get; init; }
        public GenerateImagesStatus Status { get; init; }
        public ImageProcessor Type { get; init; }
        public string? ThumbnailSmallPath { get; init; }
        public string? ThumbnailLargePath { get; init; }
    }

    /// <summary>What is known of one uploaded file and the machine it came from.</summary>
    public sealed class PairingFileInfo
    {
        public string Filename { get; set; } = string.Empty;
        public string? Bucket { get; set; }
        public string? ObjectKey { get; set; }
        public Guid idExternalDataProfile { get; set; }
        public string? ID { get; set; }
        public string? FileMetadata { get; set; }
        public string? DiComFileCreated { get; set; }
        public long FileSize { get; set; }
        public string? Extension { get; set; }
        public string? MimeType { get; set; }
        public DateTime? FileCreated { get; set; }
        public string? MachineName { get; set; }
        public string? OsVersion { get; set; }
        public string? MacAddress { get; set; }
        public string? IpAddress { get; set; }
        public bool AreThumbnailsCreated { get; set; }
        public string? ThumbnailSmallPath { get; set; }
        public string? ThumbnailLargePath { get; set; }
    }

    /// <summary>The record of an uploaded file that the server pairs with a patient.</summary>
    public sealed class ExternalDataRequestModel
    {
        public Guid IdExternalDataProfile { get; set; }
        public string FileName { get; set; } = string.Empty;
        public string FileExtension { get; set; } = string.Empty;
        public string ObjectKey { get; set; } = string.Empty;
        public string PersonalId { get; set; } = string.Empty;
        public DateTime FileCreated { get; set; }
        public long FileSize { get; set; }
        public string MimeType { get; set; } = "application/octet-stream";
        public string ThumbnailSmallPath { get; set; } = string.Empty;
        public string ThumbnailLargePath { get; set; } = string.Empty;
        public string? FileMetadataJson { get; set; }
    }

    /// <summary>
    /// Writes a small and a large JPEG thumbnail of an image into the thumbnail folder beside it;
    /// the returned paths are the storage keys they take under <paramref name="remoteBase"/>.
    /// A file inside a thumbnail folder is refused, a DICOM file is left to the DICOM reader.
    /// </summary>
    public static Task<GenerateImagesResult> GenerateImagesAsync(string fileName, string remoteBase)
    {
        return Task.Run(() => GenerateImages(fileName, remoteBase));
    }

    private static GenerateImagesResult GenerateImages(string fileName, string remoteBase)
    {
        var directory = Path.GetDirectoryName(fileName) ?? string.Empty;
        var segments = directory.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        if (segments.Any(segment => string.Equals(segment, ThumbnailFolderName, StringComparison.OrdinalIgnoreCase)))
        {
            return new GenerateImagesResult { Success = false, Status = GenerateImagesStatus.ThumbnailFolder };
        }

        if (IsDicom(fileName))
        {
            return new GenerateImagesResult { Success = true, Status = GenerateImagesStatus.NotAnImage, Type = ImageProcessor.FODicom };
        }

        if (!ImageExtensions.Contains(Path.GetExtension(fileName)))
        {
            return new GenerateImagesResult { Success = true, Status = GenerateImagesStatus.NotAnImage };
        }

        try
        {
            var thumbnailDir = Path.Combine(directory, ThumbnailFolderName);
            Directory.CreateDirectory(thumbnailDir);
            var baseName = Path.GetFileNameWithoutExtension(fileName);
            var small = Path.Combine(thumbnailDir, baseName + "_small.jpg");
            var large = Path.Combine(thumbnailDir, baseName + "_large.jpg");
            using (var image = new MagickImage(fileName))
            {
                image.AutoOrient();
                using var largeImage = image.Clone();
                largeImage.Thumbnail(new MagickGeometry(LargeSize, LargeSize));
                largeImage.Write(large, MagickFormat.Jpeg);
                using var smallImage = image.Clone();
                smallImage.Thumbnail(new MagickGeometry(SmallSize, SmallSize));
                smallImage.Write(small, MagickFormat.Jpeg);
            }

            var prefix = string.IsNullOrEmpty(remoteBase) ? string.Empty : remoteBase.TrimEnd('/') + "/";
            return new GenerateImagesResult
            {
                Success = true,
                Status = GenerateImagesStatus.ThumbnailsSaved,
                Type = ImageProcessor.Magick,
                ThumbnailSmallPath = prefix + ThumbnailFolderName + "/" + Path.GetFileName(small),
                ThumbnailLargePath = prefix + ThumbnailFolderName + "/" + Path.GetFileName(large),
            };
        }
        catch (Exception)
        {
            return new GenerateImagesResult { Success = false, Status = GenerateImagesStatus.Failed, Type = ImageProcessor.Magick };
        }
    }

    private static bool IsDicom(string fileName)
    {
        if (string.Equals(Path.GetExtension(fileName), ".dcm", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        return FellowOakDicom.DicomFile.HasValidHeader(fileName);
    }
}
