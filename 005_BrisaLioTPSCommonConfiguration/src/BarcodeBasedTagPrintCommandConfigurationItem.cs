/*
 * Abstract base for tag commands that print a barcode. It adds a configurable Rotation and makes
 * each subclass say where its encoded text comes from.
 */
using BrisaLio.Core.Configuration;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
    [System.Serializable]
    public abstract class BarcodeBasedTagPrintCommandConfigurationItem : TagPrintCommandConfigurationItem
    {
        private Rotation _rotation;

        public abstract string PrintValue { get; }

        [XConfigurationProperty("", false, DefaultValue = "Normal", PickListValues = "Normal,BottomUp,Inverted,TopDown")]
        public Rotation Rotation => _rotation;
    }
}
