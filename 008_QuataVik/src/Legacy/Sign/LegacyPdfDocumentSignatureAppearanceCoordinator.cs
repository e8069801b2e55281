using System;
using iTextSharp.text;
using iTextSharp.text.pdf;
using QuataVik.Services.Logging;

namespace QuataVik.Legacy.Sign
{
    /// <summary>
    /// Owns full-document signature appearance/template composition while the sign
    /// service retains ownership of page discovery and final stamping.
    /// </summary>
    internal sealed class LegacyPdfDocumentSignatureAppearanceCoordinator(FastLog logger)
    {
        private readonly FastLog _logger = logger;

        /// <summary>
        /// Returns false only for an unknown visibility type, leaving the appearance untouched.
        /// renderingMode is changed only for Graphic, and all cases place the field on page 1.
        /// </summary>
        internal bool TryConfigure(PdfSignatureAppearance appearance, PdfStamper pdfStamp, Rectangle pageRect, SignProcessInfo signProcInfo, ref PdfSignatureAppearance.SignatureRender renderingMode)
        {
            switch (signProcInfo.GetSignatureType())
            {
                case SignatureVisibilityType.None:
                    {
                        // A zero-size rectangle adds the signature field without any visible area
                        // on the page.
                        var rect = new Rectangle(0f, 0f, 0f, 0f);
                        appearance.SetVisibleSignature(rect, 1, "Xdent Propojka");
                        return true;
                    }
                case SignatureVisibilityType.Both:
                    {
                        // A strip 13 points tall sitting 15 points above the page bottom, inset 50
                        // points on each side. For a 595-wide page it runs from x 50 to 545.
                        var rect = new Rectangle(pageRect.Left + 50f, pageRect.Bottom + 15f, pageRect.Right - 50f, pageRect.Bottom + 15f + 13f);
                        appearance.SetVisibleSignature(rect, 1, "Xdent Propojka");
                        PdfTemplate layer = pdfStamp.SignatureAppearance.GetLayer(2);
                        BaseFont bf = BaseFont.CreateFont("Helvetica", "Cp1250", embedded: false);
                        layer.BeginText();
                        layer.SetFontAndSize(bf, 6f);
                        layer.SetTextMatrix(0f, 0f);
                        // Alignment 0 is left-aligned, so the text starts at the strip's midpoint,
                        // unlike the centered Text case.
                        layer.ShowTextAligned(0, signProcInfo.Description ?? string.Empty, rect.Width / 2f, 4f, 0f);
                        layer.EndText();
                        if (TryGetSignatureImage(signProcInfo.Image, out Image image))
                        {
                            image.ScalePercent(35f);
                            // Centers the scaled image horizontally in the strip, 1 point above
                            // its bottom edge.
                            image.SetAbsolutePosition(rect.Width / 2f - image.Width * 0.5f, 1f);
                            layer.AddImage(image);
                        }

                        return true;
                    }
                case SignatureVisibilityType.Text:
                    {
                        var rect = new Rectangle(pageRect.Left + 50f, pageRect.Bottom + 15f, pageRect.Right - 50f, pageRect.Bottom + 15f + 13f);
                        appearance.SetVisibleSignature(rect, 1, "Xdent Propojka");
                        PdfTemplate layer = pdfStamp.SignatureAppearance.GetLayer(2);
                        BaseFont bf = BaseFont.CreateFont("Helvetica", "Cp1250", embedded: false);
                        layer.BeginText();
                        layer.SetFontAndSize(bf, 6f);
                        layer.SetTextMatrix(0f, 0f);
                        layer.ShowTextAligned(1, signProcInfo.Description ?? string.Empty, rect.Width / 2f, 4f, 0f);
                        layer.EndText();
                        return true;
                    }
                case SignatureVisibilityType.Graphic:
                    {
                        // This strip is inset 150 points on each side, so it is narrower than the
                        // text strips.
                        var rect = new Rectangle(pageRect.Left + 150f, pageRect.Bottom + 15f, pageRect.Right - 150f, pageRect.Bottom + 15f + 13f);
                        appearance.SetVisibleSignature(rect, 1, "Xdent Propojka");
                        renderingMode = PdfSignatureAppearance.SignatureRender.GraphicAndDescription;
                        if (TryGetSignatureImage(signProcInfo.Image, out Image image))
                        {
                            appearance.SignatureGraphic = image;
                        }

                        return true;
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// A blank path or a failed load returns false with image left null; callers must check the
        /// result before using it.
        /// </summary>
        private bool TryGetSignatureImage(string imagePath, out Image image)
        {
            image = null!;

            if (string.IsNullOrWhiteSpace(imagePath))
            {
                return false;
            }

            try
            {
                image = Image.GetInstance(imagePath);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Fatal(ex);
                return false;
            }
        }
    }
}
