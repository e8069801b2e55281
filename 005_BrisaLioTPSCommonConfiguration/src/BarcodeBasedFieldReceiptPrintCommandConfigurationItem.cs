/*
 * Abstract base for receipt commands that print a barcode. The configuration layer fills the
 * private fields behind the read-only properties marked with XConfigurationProperty. The runtime
 * passes the data to encode through SetPrintValue, and PrintValue returns it. Subclasses only
 * choose the command type.
 */
using System;

using BrisaLio.TPS.Cross;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration
{
    [Serializable]
    public abstract class BarcodeBasedFieldReceiptPrintCommandConfigurationItem : ReceiptPrintCommandConfigurationItem
    {
        /// <summary>
        /// Names the value whose data is encoded. Unlike the other settings, its attribute declares
        /// no DefaultValue.
        /// </summary>
        private string _valueName = string.Empty;
        private string _value = string.Empty;
        private int _widthMultiplier = 1;
        /// <summary>
        /// Starts at 50, the same as the DefaultValue in the HeightInDots attribute.
        /// </summary>
        private int _heightInDots = 50;
        private HumanReadableLocation _humanReadableLocation;
        private HumanReadableFont _humanReadableFont = HumanReadableFont.Narrow;
        private ReceiptAlignment _alignment = ReceiptAlignment.Center;

        [XConfigurationProperty("", true)]
        public string ValueName
        {
            get { return _valueName; }
        }

        /// <summary>
        /// The regex accepts exactly one digit from 1 to 6. For example, "3" passes, while "0", "7"
        /// and "10" fail.
        /// </summary>
        [XConfigurationProperty("", false, DefaultValue = "1", ValidationRegexString = "^[1-6]$")]
        public int WidthMultiplier
        {
            get { return _widthMultiplier; }
        }

        [XConfigurationProperty("", false, DefaultValue = "50")]
        public int HeightInDots
        {
            get
            {
                // Clamps the height to the range 1..255 and writes the clamped value back into the
                // field. A configured 0 therefore reads as 1, and 300 reads as 255, on this read
                // and on every later one.
                if (_heightInDots < 1) { _heightInDots = 1; }
                else if (_heightInDots > 255) { _heightInDots = 255; }
                return _heightInDots;
            }
        }

        [XConfigurationProperty("", false, DefaultValue = "NoPrint", ValidationRegexString = "^NoPrint$|^Above$|^Below$", PickListValues = "NoPrint|Above|Below")]
        public HumanReadableLocation HumanReadableLocation
        {
            get { return _humanReadableLocation; }
        }

        [XConfigurationProperty("", false, DefaultValue = "Narrow", ValidationRegexString = "^Narrow$|^Normal$", PickListValues = "Narrow|Normal")]
        public HumanReadableFont HumanReadableFont
        {
            get { return _humanReadableFont; }
        }

        [XConfigurationProperty("", false, DefaultValue = "Center", ValidationRegexString = "^Left$|^Center$|^Right$", PickListValues = "Left,Center,Right")]
        public ReceiptAlignment Alignment
        {
            get { return _alignment; }
        }

        /// <summary>
        /// The runtime data is kept apart from the configured properties and starts as an empty
        /// string. It is stored as given, with no check, so null stays null.
        /// </summary>
        public void SetPrintValue(string value)
        {
            _value = value;
        }

        public string PrintValue
        {
            get { return _value; 
            }
        }
    }
}
