/*
 * Extension method that tests one bit of a byte; bit 0 is the least significant.
 */
namespace BrisaLio.TPS.PrintServer.TagPrinters
{
    public static class SclsBitHelper
    {
        #region Public Methods and Operators

        public static bool GetBit(this byte b, int bitNumber)
        {
            return (b & (1 << bitNumber)) != 0;
        }

        #endregion
    }
}
