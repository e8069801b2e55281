namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Rotation helper extensions.
    /// </summary>
	public static class RotationHelper
    {
        /// <summary>
        /// Return the actual rotation given the RotationCommand and BaseRotation.
        /// </summary>
        public static Rotation ActualRotation(this Rotation commandRotation, Rotation baseRotation)
        {
            // The sum is wrapped into the range 0 to 359. For example, 270 + 180 gives 90. This
            // assumes Rotation values are degrees.
            return (Rotation)(((int)commandRotation + (int)baseRotation) % 360);
        }

        /// <summary>
        /// Return the EPL2 value for a given rotation value.
        /// </summary>
        public static int EplValue(this Rotation actualRotation)
        {
            switch (actualRotation)
            {
                case Rotation.TopDown:
                    // #EPL2: B 90 [Barcode]
                    return 1;

                case Rotation.Inverted:
                    // #EPL2: B 180 [Barcode]
                    return 2;

                case Rotation.BottomUp:
                    // #EPL2: B 270 [Barcode]
                    return 3;

                case Rotation.Normal:
                // Normal and any value not listed here both map to 0.
                default:
                    return 0;
            }
        }
    }
}
