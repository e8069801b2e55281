namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// Specifies the category of a Configured Data Item
    /// </summary>
    public enum XConfiguredObjectCategory
    {
        /// <summary>
        /// A single Configuration Data Object.
        /// </summary>
        Object,

        /// <summary>
        /// A Configuration Data Object that contains an array.
        /// </summary>
        Array,

        /// <summary>
        /// A Configuration Data Object that contains an array list.
        /// </summary>
        List
    }
}
