using System;
using System.ComponentModel;
using BrisaLio.TPS.Cross;

namespace NorraLia.Domain
{
    /// <summary>One inventory item of a consignor as /api/inventory lists it, with the choice to print it and how many labels.</summary>
    public class InventoryPrintItem : INotifyPropertyChanged
    {
        private bool? _check;
        private int _quantity = 1;

        public InventoryPrintItem() { }

        public InventoryPrintItem(InventoryPrintItem other)
        {
            _check = other.Check;
            _quantity = other.Quantity;
            SKU = other.SKU;
            Date = other.Date;
            Price = other.Price;
            ItemName = other.ItemName;
            TagData = other.TagData;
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
        /// <summary>The field values the label prints.</summary>
        public TagData TagData { get; set; }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
