namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// A Tag print item.
    /// </summary>
    public abstract class PrintCommand
    {
        /// <summary>
        /// Construct said tag print item.
        /// </summary>
        /// <param name="x">The x-position in user defined units.</param>
        /// <param name="y">The y-position in user defined units.</param>
        public PrintCommand(decimal x, decimal y)
        {
            // The coordinates are set once here; only derived classes can change them later.
            X = x;
            Y = y;
        }

		/// <summary>
		/// The type of print command, i.e. what is printed.
		/// </summary>
		public TagPrintCommandType CommandType { get; protected set; }

        /// <summary>
        /// The x-position, in terms of the user-defined units.
        /// </summary>
        public decimal X { get; protected set; }

        /// <summary>
        /// The y-position, in terms of the user-defined units.
        /// </summary>
        public decimal Y { get; protected set; }
    }
}
