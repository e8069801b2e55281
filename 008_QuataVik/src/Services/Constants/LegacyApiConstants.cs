/*
 * Route segments and content types for the remote HTTP API, grouped by controller. Each group
 * starts with a controller segment, followed by that controller's action segments.
 */
namespace QuataVik.Services.Constants;

internal static class LegacyApiConstants
{
    internal const string Root = "API";
    internal const string AuthToken = "token";
    /// <summary>
    /// JsAuth is a whole relative path, unlike the single-segment constants below it.
    /// </summary>
    internal const string JsAuth = "api/JsAuth";
    /// <summary>
    /// JSON content type for request bodies; MimeType below is the PDF type, kept apart from it.
    /// </summary>
    internal const string RequestType = "application/json";
    internal const string MimeType = "application/pdf";

    internal const string Gallery = "Gallery";
    internal const string GalleryUpload = "Upload";
    internal const string GalleryContractUpload = "UploadSignedDocument";
    internal const string GalleryAddSystemTag = "FileSystemTag";

    /// <summary>
    /// DocumentSign, PrescriptionSign, EpoukazSign and CSSZePodaniSign reuse action names such as
    /// ReadData, UpdateRequest and SaveSettings. An action segment is only unique together with its
    /// controller segment, so changing one shared string value affects every group that uses it.
    /// </summary>
    internal const string Signature = "DocumentSign";
    internal const string SignatureInitRequest = "GetRequests";
    internal const string SignatureReadData = "PDFBytes";
    internal const string SignatureDocInfo = "DocInfo";
    internal const string SignatureSetRequestState = "SetRequestState";
    internal const string SignatureSaveSettings = "SaveSettings";

    internal const string Prescription = "PrescriptionSign";
    internal const string PrescriptionReadData = "ReadData";
    internal const string PrescriptionUpdateRequest = "UpdateRequest";
    internal const string PrescriptionSaveSettings = "SaveSettings";

    internal const string Epoukaz = "EpoukazSign";
    internal const string EpoukazReadData = "ReadData";
    internal const string EpoukazUpdateRequest = "UpdateRequest";
    internal const string EpoukazSaveSettings = "SaveSettings";

    /// <summary>
    /// PaymentTerminal and POS both define an UpdateRequest action under their own controller
    /// segments.
    /// </summary>
    internal const string PaymentTerminal = "PaymentTerminal";
    internal const string PaymentTerminalUpdateRequest = "UpdateRequest";

    internal const string Pos = "POS";
    internal const string PosUpdateRequest = "UpdateRequest";
    internal const string PosGetRequestData = "GetRequestData";

    internal const string CsszEpodani = "CSSZePodaniSign";
    internal const string CsszEpodaniReadData = "ReadData";
    internal const string CsszEpodaniUpdateRequest = "UpdateRequest";
    internal const string CsszEpodaniSaveSettings = "SaveSettings";
}
