using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using iTextSharp.text;
using iTextSharp.text.pdf;
using QuataVik.Services.Logging;
using PointF = System.Drawing.PointF;

namespace QuataVik.Legacy.Sign
{
    /// <summary>
    /// Keeps the actual legacy PDF stamping work outside orchestration so real sign
    /// logic can evolve without being bottlenecked behind the remaining legacy mirror.
    /// </summary>
    internal sealed class LegacyPdfContractSignCoordinator
    {
        private readonly LegacyPdfSignatureService _pdfSignatureService;
        private readonly LegacyPdfContractSignaturePlacementCoordinator _signaturePlacementCoordinator;
        private readonly LegacyPdfContractSignatureFieldNameAllocator _fieldNameAllocator;
        private readonly FastLog _logger;

        internal LegacyPdfContractSignCoordinator(
            LegacyPdfSignatureService pdfSignatureService,
            LegacyPdfContractSignaturePlacementCoordinator signaturePlacementCoordinator,
            LegacyPdfContractSignatureFieldNameAllocator fieldNameAllocator,
            FastLog logger)
        {
            _pdfSignatureService = pdfSignatureService;
            _signaturePlacementCoordinator = signaturePlacementCoordinator;
            _fieldNameAllocator = fieldNameAllocator;
            _logger = logger;
        }

        /// <summary>
        /// Each placement is signed onto the output of the previous one in append mode, keeping
        /// earlier signatures valid. On bad input or an exception, the caller's previous output is
        /// returned unchanged.
        /// </summary>
        internal async Task<(ProcessSignature Result, byte[] OutputData)> SignContractAsync(byte[] fileDataSource, byte[] previousOutputData, X509Certificate2 certificate, SignProcessInfo signProcInfo)
        {
            try
            {
                if (fileDataSource == null
                    || fileDataSource.Length == 0
                    || signProcInfo.SignaturesPlacement == null)
                {
                    return (ProcessSignature.Error, previousOutputData ?? Array.Empty<byte>());
                }

                byte[]? latestSignedFile = previousOutputData;

                foreach (SignaturePlacement signaturePlacement in signProcInfo.SignaturesPlacement)
                {
                    // The first pass uses previousOutputData when present, not the source file.
                    byte[] sourceFile = latestSignedFile ?? fileDataSource;
                    await using var inputStream = new MemoryStream(sourceFile);
                    await using var outputStream = new MemoryStream();

                    using PdfReader pdfReader = new PdfReader(inputStream);
                    using PdfStamper pdfStamp = PdfStamper.CreateSignature(pdfReader, outputStream, '\0', null, append: true);

                    string[] signatureText = GetSignatureText(signaturePlacement, certificate);
                    InsertSignature(pdfReader, pdfStamp, signatureText, signaturePlacement, certificate);
                    latestSignedFile = outputStream.ToArray();
                }

                byte[] result = latestSignedFile ?? Array.Empty<byte>();
                return (result.Length > 0 ? ProcessSignature.Ok : ProcessSignature.Error, result);
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                return (ProcessSignature.Error, previousOutputData ?? Array.Empty<byte>());
            }
        }

        private static string[] GetSignatureText(SignaturePlacement signaturePlacement, X509Certificate2 certificate)
        {
            // Blank lines are dropped. Text that is empty after this would make Max throw in
            // InsertSignature, and the outer catch turns that into an Error result.
            return (!string.IsNullOrEmpty(signaturePlacement.SignatureText) ? signaturePlacement.SignatureText : GetSignatureText(certificate))
                .Split([Environment.NewLine], StringSplitOptions.RemoveEmptyEntries);
        }

        private static string GetSignatureText(X509Certificate2 certificate)
        {
            var sb = new StringBuilder();
            _ = sb.AppendLine("Digitally signed by");
            _ = sb.AppendLine(certificate.GetNameInfo(X509NameType.SimpleName, forIssuer: false));
            _ = sb.AppendLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss zzz"));
            return sb.ToString();
        }

        private void InsertSignature(PdfReader pdfReader, PdfStamper pdfStamp, string[] textLines, SignaturePlacement signaturePlacement, X509Certificate2 certificate)
        {
            PdfSignatureAppearance signatureAppearance = pdfStamp.SignatureAppearance;
            BaseFont baseFont = BaseFont.CreateFont("Helvetica", "Cp1250", embedded: false);
            // The box is the widest 6-point line plus 10 points of padding. Its height allows 6.6
            // points per line plus 10, so 3 lines give 29.8.
            float maxLineWidth = textLines.Select(t => baseFont.GetWidthPoint(t, 6f)).Max() + 10f;
            float signatureRectangleHeight = (6.6000004f * textLines.Length) + 10f;
            var signatureRectangleSize = new PointF(maxLineWidth, signatureRectangleHeight);
            Rectangle signatureRect = _signaturePlacementCoordinator.BuildSignatureRectangle(signatureRectangleSize, signaturePlacement);
            signatureAppearance.SetVisibleSignature(signatureRect, signaturePlacement.PageNumber, _fieldNameAllocator.Allocate(pdfReader));
            PdfTemplate template = pdfStamp.SignatureAppearance.GetLayer(2);
            InsertTextIntoSignatureTemplate(textLines, signatureRect, template, baseFont);
            signatureAppearance.Render = PdfSignatureAppearance.SignatureRender.Description;
            signatureAppearance.CryptoDictionary = _pdfSignatureService.CreatePdfSignature(certificate, DateTime.Now, signatureAppearance.Reason, signatureAppearance.Location);
            // The build result is discarded; a failure here still yields Ok if bytes were written.
            _ = _pdfSignatureService.TryBuildSignature(signatureAppearance, certificate, Define.SignatureBufferSize);
        }

        private static void InsertTextIntoSignatureTemplate(string[] textLines, Rectangle signatureRect, PdfTemplate template, BaseFont baseFont)
        {
            template.BeginText();
            template.SetFontAndSize(baseFont, 6f);
            template.SetTextMatrix(0f, 0f);

            // The first baseline sits 5 points of padding plus one 6-point font height below the
            // top, and each later line steps down 6.6.
            float positionY = signatureRect.Height - 5f - 6f;
            foreach (string line in textLines)
            {
                template.ShowTextAligned(1, line, signatureRect.Width / 2f, positionY, 0f);
                positionY -= 6.6000004f;
            }

            template.EndText();
        }
    }
}
