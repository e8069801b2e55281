/*
 * Carries the outcome of an export in one of three shapes, each built by a static factory: a file
 * with content, name and MIME type, an error with a message, or four measurements for test mode.
 * Fields that a shape does not set stay null.
 */
namespace LandeRix.Controllers
{
    public class ExportResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public string FileContent { get; set; }
        public string FileName { get; set; }
        public string MimeType { get; set; }

        // For test mode
        public int? Width { get; set; }
        public int? Height { get; set; }
        public int? Depth { get; set; }
        public int? WouldntFit { get; set; }

        public static ExportResult CreateSuccess(string content, string filename, string mimeType)
        {
            return new ExportResult
            {
                Success = true,
                FileContent = content,
                FileName = filename,
                MimeType = mimeType
            };
        }

        public static ExportResult CreateError(string message)
        {
            return new ExportResult
            {
                Success = false,
                ErrorMessage = message
            };
        }

        /// <summary>
        /// Success is true here, as in CreateSuccess, but FileContent stays null, so callers must
        /// check Width or FileContent to tell the two apart.
        /// </summary>
        public static ExportResult CreateTestMode(int width, int height, int depth, int wouldntFit)
        {
            return new ExportResult
            {
                Success = true,
                Width = width,
                Height = height,
                Depth = depth,
                WouldntFit = wouldntFit
            };
        }
    }
}
