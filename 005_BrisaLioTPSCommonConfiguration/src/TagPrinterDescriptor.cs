/*
 * Adds a native-font flag to a printer descriptor and exports the printer either as an XML
 * fragment under a TagPrinters section or as a tag printer configuration item.
 */
using System;
using System.Xml.Linq;

namespace BrisaLio.TPS.Common.Configuration
{
	[Serializable]
	public class TagPrinterDescriptor : PrinterDescriptor
	{
		/// <summary>
		/// Stays false until the setter runs.
		/// </summary>
		private bool _useNativeFonts;

		public TagPrinterDescriptor(PrinterStatus connected, InternalPrinterStatus internalStatus)
			: base(connected, internalStatus)
		{
		}

		public bool UseNativeFonts
		{
			get { return _useNativeFonts; }
			set { _useNativeFonts = value; }
		}

        public override XDocument ToConfigurationFragment()
		{
			// XAttribute writes the bool as lowercase "true" or "false"; connection settings are
			// flattened into one string.
			return new XDocument(
				new XDeclaration("1.0", "utf-8", "yes"),
				new XElement("xFragment",
					new XElement("xSection",
						new XAttribute("Name", "TagPrinters"),
						new XElement("xItem",
							new XAttribute("Name", Name),
							new XAttribute("Description", Description),
							new XAttribute("ModelName", Model.Name),
							new XAttribute("UseNativeFonts", UseNativeFonts),
							new XAttribute("ConnectionParameters", Connection.BuildConnectionParametersString())
							))));
		}

        public override PrinterConfigurationItem ToPrinterConfigurationItem()
        {
            // Name fills both of the first two arguments.
            return new TagPrinterConfigurationItem(Name, Name, Description, ModelName, Connection.ToConnectionParameters(), UseNativeFonts);
        }
	}
}
