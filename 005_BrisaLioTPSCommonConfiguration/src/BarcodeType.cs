/*
 * Lists the barcode symbologies: Code 39, Code 128 and Data Matrix.
 */
namespace BrisaLio.TPS.Common.Configuration
{
    public enum BarcodeType
    {
        Code39,
        Code128,
        DataMatrix
    }
}
