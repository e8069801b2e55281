using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using BrisaLio.TPS.Cross;

namespace NorraLia.Domain
{
    /// <summary>One inventory item of a consignor as /api/inventory lists it, with the choice to print it and how many labels.</summary>
    public class InventoryPrintItem : INotifyPropertyChanged
    {
        private bool? _check;
        private int _quantity = 1;
        [JsonProperty("TagData")]
        private Dictionary<string, string> _tagFieldValues = new Dictionary<string, string>();

        public InventoryPrintItem() { }

        public InventoryPrintItem(InventoryPrintItem other)
        {
            _check = other.Check;
            _quantity = other.Quantity;
            SKU = other.SKU;
            Date = other.Date;
            Price = other.Price;
            ItemName = other.ItemName;
            _tagFieldValues = new Dictionary<string, string>(other._tagFieldValues);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool? Check
        {
            get { return _check; }
            set { if (_check != value) { _check = value; OnPropertyChanged(nameof(Check)); } }
        }

        public int Quantity
        {
            get { return _quantity; }
            set { if (_quantity != value) { _quantity = value; OnPropertyChanged(nameof(Quantity)); } }
        }

        public string SKU { get; set; }
        public DateTime Date { get; set; }
        public decimal Price { get; set; }
        public string ItemName { get; set; }
        /// <summary>
        /// The label's field values (the service's "TagData" map), as a new tag data of one copy
        /// each time it is read, so a label printed several times is added as several tags.
        /// </summary>
        [JsonIgnore]
        public TagData TagData
        {
            get
            {
                var tagData = new TagData();
                foreach (var value in _tagFieldValues)
                    tagData.AddFieldValue(value.Key, value.Value);
                return tagData;
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
