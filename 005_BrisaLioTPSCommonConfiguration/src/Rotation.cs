namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Describes the printable area orientation.
    /// </summary>
    public enum Rotation
    {
        /// <summary>
        /// The normal label orientation.
        /// </summary>
        Normal = 0,
        /// <summary>
        /// The printable area is rotated 90 degrees.
        /// </summary>
        BottomUp = 90,
        /// <summary>
        /// The printable area is rotated 180 degrees.
        /// </summary>
        Inverted = 180,
        /// <summary>
        /// The printable area is rotated 270 degrees.
        /// </summary>
        TopDown = 270,
        /// <summary>
        /// Up and BottomUp both have the value 90, so converting 90 to a name can give either one.
        /// </summary>
        Up = 90,
        /// <summary>
        /// Down and TopDown both have the value 270.
        /// </summary>
        Down = 270,
        // The same angles under the names their callers use.
        Rotation0 = 0,
        Rotation000 = 0,
        Rotate0Degrees = 0,
        Rotation90 = 90,
        Rotation090 = 90,
        Rotate90Degrees = 90,
        Rotation180 = 180,
        Rotate180Degrees = 180,
        Rotation270 = 270,
        Rotate270Degress = 270
    }
}
