using System.Drawing;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Rectangle = iTextSharp.text.Rectangle;

namespace QuataVik.Legacy.Sign
{
    /// <summary>
    /// Calculates legacy PDF signature rectangles and placement template content
    /// without coupling that work to the mutable LegacyPdfSignatureService state.
    /// </summary>
    internal sealed class LegacyPdfContractSignaturePlacementCoordinator
    {
        /// <summary>
        /// The placement position is measured from the top of the page, while PDF space starts at
        /// the bottom. The Y is flipped, alignment is applied, and the rectangle's lower edge is
        /// found by subtracting the height.
        /// </summary>
        internal Rectangle BuildSignatureRectangle(PointF signatureRectangleSize, SignaturePlacement signaturePlacement)
        {
            PointF pageCoordinatePosition = signaturePlacement.Position;
            pageCoordinatePosition.Y = signaturePlacement.PageSize.Height - signaturePlacement.Position.Y;
            (float x, float y) = ResolveAlignedPosition(signatureRectangleSize, signaturePlacement.Alignment, pageCoordinatePosition);
            // Example: page height 842, position Y 100 and TopLeft give 742, then a height of 30
            // gives a lower edge at 712.
            y -= signatureRectangleSize.Y;
            (float normalizedX, float normalizedY) = ClampToPageBounds(signatureRectangleSize, signaturePlacement, x, y);
            return new Rectangle(normalizedX, normalizedY, normalizedX + signatureRectangleSize.X, normalizedY + signatureRectangleSize.Y);
        }

        private static (float X, float Y) ResolveAlignedPosition(PointF signatureRectangleSize, ContentAlignment alignment, PointF position)
        {
            return alignment switch
            {
                ContentAlignment.TopCenter => (position.X - (signatureRectangleSize.X / 2f), position.Y),
                ContentAlignment.TopRight => (position.X - signatureRectangleSize.X, position.Y),
                ContentAlignment.MiddleLeft => (position.X, position.Y + (signatureRectangleSize.Y / 2f)),
                ContentAlignment.MiddleCenter => (position.X - (signatureRectangleSize.X / 2f), position.Y + (signatureRectangleSize.Y / 2f)),
                ContentAlignment.MiddleRight => (position.X - signatureRectangleSize.X, position.Y + (signatureRectangleSize.Y / 2f)),
                ContentAlignment.BottomLeft => (position.X, position.Y + signatureRectangleSize.Y),
                ContentAlignment.BottomCenter => (position.X - (signatureRectangleSize.X / 2f), position.Y + signatureRectangleSize.Y),
                ContentAlignment.BottomRight => (position.X - signatureRectangleSize.X, position.Y + signatureRectangleSize.Y),
                _ => (position.X, position.Y)
            };
        }

        /// <summary>
        /// The right and top are clamped before the left and bottom, so a rectangle larger than the
        /// page ends up pinned at 0.
        /// </summary>
        private static (float X, float Y) ClampToPageBounds(PointF signatureRectangleSize, SignaturePlacement signaturePlacement, float x, float y)
        {
            if (x + signatureRectangleSize.X > signaturePlacement.PageSize.Width)
            {
                x = signaturePlacement.PageSize.Width - signatureRectangleSize.X;
            }

            if (x < 0f)
            {
                x = 0f;
            }

            if (y + signatureRectangleSize.Y > signaturePlacement.PageSize.Height)
            {
                y = signaturePlacement.PageSize.Height - signatureRectangleSize.Y;
            }

            if (y < 0f)
            {
                y = 0f;
            }

            return (x, y);
        }
    }
}
