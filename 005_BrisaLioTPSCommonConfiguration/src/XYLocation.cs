namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// Describes a corner from a bounding box.
    /// </summary>
    public enum XYLocation
    {
        /// <summary>
        /// The top-left corner of the bounding box.
        /// </summary>
        TopLeft,
        /// <summary>
        /// The top-center corner of the bounding box.
        /// </summary>
        TopCenter,
        /// <summary>
        /// The top-right corner of the bounding box.
        /// </summary>
        TopRight,
        /// <summary>
        /// The middle-left corner of the bounding box.
        /// </summary>
        MiddleLeft,
        /// <summary>
        /// The middle-center corner of the bounding box.
        /// </summary>
        MiddleCenter,
        /// <summary>
        /// The middle-right corner of the bounding box.
        /// </summary>
        MiddleRight,
        /// <summary>
        /// The bottom-left corner of the bounding box.
        /// </summary>
        BottomLeft,
        /// <summary>
        /// The bottom-center corner of the bounding box.
        /// </summary>
        BottomCenter,
        /// <summary>
        /// The bottom-right corner of the bounding box.
        /// </summary>
        BottomRight
    }
}
