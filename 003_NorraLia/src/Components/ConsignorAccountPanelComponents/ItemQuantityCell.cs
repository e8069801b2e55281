using NorraLia.Domain;
using Eto.Drawing;
using Eto.Forms;
using System.ComponentModel;

namespace NorraLia.Components.ConsignorAccountPanelComponents {
  /// <summary>
  /// Quantity cell that edits how many labels to print for an item.
  /// </summary>
  class ItemQuantityCell : CustomCell {
    private string QuantityProperty;

    // Handler interface to define platform implementation.
    public new interface IHandler : Eto.Widget.IHandler {
      TextAlignment TextAlignment { get; set; }
      VerticalAlignment VerticalAlignment { get; set; }
      AutoSelectMode AutoSelectMode { get; set; }
    }

    private new IHandler Handler { get { return (IHandler)base.Handler; } }

    /// <summary>
    /// Gets or sets text alignment
    /// </summary>
    /// <value>The text alignment of the cell</value>
    new public TextAlignment TextAlignment {
      get { return Handler.TextAlignment; }
      set { Handler.TextAlignment = value; }
    }

    /// <summary>
    /// Gets or sets the vertical alignment
    /// Default value is <see cref="VerticalAlignment.Center"/>
    /// </summary>
    /// <value>The text vertical alignment of the cell</value>
    [DefaultValue(VerticalAlignment.Center)]
    new public VerticalAlignment VerticalAlignment {
      get { return Handler.VerticalAlignment; }
      set { Handler.VerticalAlignment = value; }
    }

    /// <summary>
    /// Gets or sets the AutoSelectMode of the cell.
    /// </summary>
    /// <remarks>
    /// This sets whether the text will be automatically selected when the cell is selected,
    /// e.g. by pressing space.
    /// </remarks>
    new public AutoSelectMode AutoSelectMode {
      get { return Handler.AutoSelectMode; }
      set { Handler.AutoSelectMode = value; }
    }

    public ItemQuantityCell(string property) {
      QuantityProperty = property;
    }

    protected override Control OnCreateCell(CellEventArgs args) {
      var item = args.Item as InventoryPrintItem;
      var stepper = new NumericStepper();
      // Range is 1 up to the item's own quantity, so no more labels than items and never zero; it
      // starts at the maximum.
      stepper.Value = item.Quantity;
      stepper.MaxValue = item.Quantity;
      stepper.MinValue = 1;
      stepper.Increment = 1;
      stepper.DecimalPlaces = 0;

      return new ItemQuantityCellControl(item, QuantityProperty, stepper);
    }

    protected override void OnConfigureCell(CellEventArgs args, Control control) {
      base.OnConfigureCell(args, control);
    }
  }

  class ItemQuantityCellControl : Panel {
    public INotifyPropertyChanged Item;
    public string PropertyName;

    public ItemQuantityCellControl(INotifyPropertyChanged item, string PropertyName, NumericStepper stepper) {
      // OneWayToSource means the stepper only writes into the item; later changes to the item do
      // not move the stepper.
      stepper.Bind<int>("Value", item, PropertyName, DualBindingMode.OneWayToSource);
      Content = stepper;
      Item = item;
      this.PropertyName = PropertyName;
      Width = 50;
      Item.PropertyChanged += Item_PropertyChanged;
    }

    /// <summary>
    /// Only filters on the bound property and does nothing after that.
    /// </summary>
    private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      if (PropertyName != e.PropertyName) {
        return;
      }
    }
  };

}
