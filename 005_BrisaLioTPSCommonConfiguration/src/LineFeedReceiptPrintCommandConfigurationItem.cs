using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    /// <summary>
    /// A single line feed.
    /// </summary>
	[System.Serializable]
    public class LineFeedReceiptPrintCommandConfigurationItem
		: ReceiptPrintCommandConfigurationItem
	{
        /// <summary>
        /// The type of print command.
        /// </summary>
        public override ReceiptPrintCommandType PrintCommandType
        {
            get
            {
                return ReceiptPrintCommandType.LineFeed;
            }
        }

        /// <summary>
        /// The number of lines to line feed
        /// </summary>
        [XConfigurationProperty("", false, DefaultValue = "1")]
        public int Repeat { get { return _repeat; } }
        /// <summary>
        /// Without a configured value, one line is fed.
        /// </summary>
        private int _repeat = 1;
	}
}
