using System.IO;
using iTextSharp.text.pdf;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Sign;

internal sealed class LegacyPdfDocumentSignCoordinator
{
    private readonly LegacyPdfSignatureService _pdfSignatureService;
    private readonly LegacyPdfDocumentSignatureAppearanceCoordinator _appearanceCoordinator;
    private readonly FastLog _logger;

    internal LegacyPdfDocumentSignCoordinator(
        LegacyPdfSignatureService pdfSignatureService,
        LegacyPdfDocumentSignatureAppearanceCoordinator appearanceCoordinator,
        FastLog logger)
    {
        _pdfSignatureService = pdfSignatureService;
        _appearanceCoordinator = appearanceCoordinator;
        _logger = logger;
    }

    internal (ProcessSignature Status, byte[]? SignedData) SignDocument(
        byte[]? fileDataSource,
        System.Security.Cryptography.X509Certificates.X509Certificate2 certificate,
        SignProcessInfo signProcInfo,
        DateTime signatureDate)
    {
        try
        {
            if (fileDataSource == null || fileDataSource.Length == 0)
            {
                return (ProcessSignature.Error, null);
            }

            using var outputStream = new MemoryStream();
            // The reader is opened with a fresh random owner password, so only an unencrypted
            // input or one with no owner password set can be read for stamping.
            var oldFile = new PdfReader(fileDataSource, Guid.NewGuid().ToByteArray());
            try
            {
                // A file that already holds any signature field is returned unchanged with
                // Duplicity rather than being signed a second time.
                if (GetFileSignaturesCount(oldFile) > 0)
                {
                    return (fileDataSource.Length > 0 ? ProcessSignature.AlreadySigned : ProcessSignature.Error, fileDataSource);
                }

                // CreateSignature writes a new file rather than appending an incremental revision,
                // which is why already-signed input is refused above.
                using var stamper = PdfStamper.CreateSignature(oldFile, outputStream, '\0');
                var appearance = stamper.SignatureAppearance;
                var renderingMode = PdfSignatureAppearance.SignatureRender.Description;
                // Page 1 is used to size the visible signature, so a document with no pages throws
                // here and ends in the catch as Error.
                var pageSize = oldFile.GetPageSize(1);

                // Encryption with a random owner password that is never stored: the output can be
                // opened without a password, but its permissions can't be changed again with this
                // code.
                stamper.SetEncryption(null, Guid.NewGuid().ToByteArray(), PdfWriter.ALLOW_PRINTING | PdfWriter.ALLOW_COPY | PdfWriter.ALLOW_SCREENREADERS, PdfWriter.ENCRYPTION_AES_256);
                // Certifying with no changes allowed means any later edit or extra signature
                // invalidates this one.
                appearance.CertificationLevel = PdfSignatureAppearance.CERTIFIED_NO_CHANGES_ALLOWED;

                // Metadata gaps are filled before the dictionary is handed to the stamper, because
                // MoreInfo takes the values present at this point.
                EnsurePdfMetadata(oldFile.Info);
                stamper.MoreInfo = oldFile.Info;

                // The appearance coordinator may change the rendering mode through the ref, so the
                // mode is applied only after it returns.
                if (!_appearanceCoordinator.TryConfigure(appearance, stamper, pageSize, signProcInfo, ref renderingMode))
                {
                    return (ProcessSignature.Error, null);
                }

                appearance.Render = renderingMode;
                appearance.CryptoDictionary = _pdfSignatureService.CreatePdfSignature(certificate, signatureDate, appearance.Reason, appearance.Location);
                // 8192 bytes are reserved for the encoded CMS blob; the hex placeholder takes 8192
                // * 2 + 2 = 16386 characters including the angle brackets.
                if (!_pdfSignatureService.TryBuildSignature(appearance, certificate, Define.SignatureBufferSize))
                {
                    return (ProcessSignature.Error, null);
                }
            }
            finally
            {
                // The reader is closed on every path, including the early Duplicity and Error
                // returns.
                oldFile.Close();
            }

            var signedData = outputStream.ToArray();
            // An empty stream after a reported success is still treated as Error.
            return (signedData.Length > 0 ? ProcessSignature.Ok : ProcessSignature.Error, signedData);
        }
        catch (Exception ex)
        {
            _logger.Fatal(ex);
            return (ProcessSignature.Error, null);
        }
    }

    private static int GetFileSignaturesCount(PdfReader pdfReader)
    {
        return pdfReader.AcroFields.GetSignatureNames().Count;
    }

    /// <summary>
    /// Only missing keys are added, so existing values, even empty ones, are kept.
    /// </summary>
    private static void EnsurePdfMetadata(IDictionary<string, string> metadata)
    {
        if (!metadata.ContainsKey("Title"))
        {
            metadata.Add("Title", "");
        }

        if (!metadata.ContainsKey("Author"))
        {
            metadata.Add("Author", "Torterex Propojka");
        }

        if (!metadata.ContainsKey("Subject"))
        {
            metadata.Add("Subject", "");
        }

        if (!metadata.ContainsKey("Keywords"))
        {
            metadata.Add("Keywords", "");
        }

        if (!metadata.ContainsKey("Creator"))
        {
            metadata.Add("Creator", "Torterex Propojka");
        }
    }
}
