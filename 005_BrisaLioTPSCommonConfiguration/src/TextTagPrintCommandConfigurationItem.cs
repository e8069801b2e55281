/*
 * Plain text tag command whose printed value is the Value property, always one line with no
 * spacing.
 */
using System;
using BrisaLio.Core.Configuration;
namespace BrisaLio.TPS.Common.Configuration
{
    [Serializable]
    public class TextTagPrintCommandConfigurationItem:TextBasedTagPrintCommandConfigurationItem
    {
        public TextTagPrintCommandConfigurationItem()
        {
            PrintCommandType = TagPrintCommandType.Text;
        }

        /// <summary>
        /// Value has no setter in this class, so it reads as empty unless this field is filled by
        /// other means.
        /// </summary>
        private string _value = string.Empty;
        [XConfigurationProperty("", true)]
        public string Value
        {
            get { return _value; }
        }

        public override int LineCount
        {
            get { return 1; }
        }

        public override int LineSpacingDots
        {
            get { return 0; }
        }
        /// <summary>
        /// Sealed, so subclasses cannot print anything other than Value.
        /// </summary>
        public sealed override string PrintValue { get { return Value; } }
    }
}
