/*
 * Holds the XML file path, which must be non-blank, and the two change-check intervals in seconds
 * for the XML file storage.
 */
namespace BrisaLio.Core.Configuration
{
	public class XXmlConfigurationFileSettings : XConfigurationStorageSettings
	{
		private string _xmlFilePath;
        /// <summary>
        /// These defaults, 10 and 20 seconds, take effect only through the constructor that takes
        /// just the path.
        /// </summary>
        private int _changeCheckSecondsShort = 10;
        private int _changeCheckSecondsLong = 20;

		public XXmlConfigurationFileSettings(
			string xmlFilePath,
            int changeCheckSecondsShort,
            int changeCheckSecondsLong
			)
		{
			XArgumentChecker.ThrowIfNullOrWhitespace(xmlFilePath, "xmlFilePath");

			this._xmlFilePath = xmlFilePath;
            this._changeCheckSecondsShort = changeCheckSecondsShort;
            this._changeCheckSecondsLong = changeCheckSecondsLong;
		}

        public XXmlConfigurationFileSettings(string xmlFilePath)
        {
            XArgumentChecker.ThrowIfNullOrWhitespace(xmlFilePath, "xmlFilePath");

            this._xmlFilePath = xmlFilePath;
        }

		public string XmlFilePath
		{
			get
			{
				return _xmlFilePath;
			}
		}

        public int ChangeCheckSecondsLong
        {
            get
            {
                return _changeCheckSecondsLong;
            }
        }

        public int ChangeCheckSecondsShort
        {
            get
            {
                return _changeCheckSecondsShort;
            }
        }
	}
}
