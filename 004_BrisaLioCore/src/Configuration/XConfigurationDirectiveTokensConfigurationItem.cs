namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// Exposes a single directive token as a configuration item so the tokens can appear in a
    /// configuration section.
    /// </summary>
    public class XConfigurationDirectiveTokensConfigurationItem : XConfigurationItem
    {
        private string _token;

        public XConfigurationDirectiveTokensConfigurationItem()
        {}

        // this is only used internally to provide a wrapper around the actual directive tokens property
        internal XConfigurationDirectiveTokensConfigurationItem(string name, string token)
            :base(name, string.Empty, string.Empty)
        {
            _token = token;
        }

        /// <summary>
        /// The property is read-only, so its value comes only through the internal constructor.
        /// </summary>
        [XConfigurationProperty("", true)]
        public string Token
        {
            get { return _token; }
        }
    }
}
