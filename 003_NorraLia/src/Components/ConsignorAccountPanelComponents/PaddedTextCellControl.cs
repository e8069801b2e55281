using NorraLia.Components.ConsignorAccountPanelComponents;
using NorraLia.Domain;
using Eto.Drawing;
using Eto.Forms;
using System;
using System.ComponentModel;

namespace NorraLia.Components.ConsignorAccountPanelComponents {
  /// <summary>
  /// The property is read by reflection, so PropertyName must be a public property of the item's
  /// type or GetProperty returns null and the read throws.
  /// </summary>
  class PaddedTextCellControl : Panel {
    public Label Label;
    public INotifyPropertyChanged Item;
    public string PropertyName;

    public PaddedTextCellControl(INotifyPropertyChanged item, string PropertyName) {
      Label = new Label();
      Padding = new Padding(10, 5);
      Content = Label;
      this.PropertyName = PropertyName;
      SetItem(item);
    }

    /// <summary>
    /// Shows the given row's item and follows its changes from then on; the grid reuses a cell
    /// control for other rows. No item (a row not yet known) shows an empty label.
    /// </summary>
    public void SetItem(INotifyPropertyChanged item) {
      if (Item != null) {
        Item.PropertyChanged -= Item_PropertyChanged;
      }
      Item = item;
      Label.Text = "";
      if (Item == null) {
        return;
      }
      SetText(PropertyName);
      Item.PropertyChanged += Item_PropertyChanged;
    }

    /// <summary>
    /// Refreshes the label only when the displayed property changes.
    /// </summary>
    private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      if (PropertyName != e.PropertyName) {
        return;
      }

      SetText(PropertyName);
    }

    private void SetText(string PropertyName) {
      var type = Item.GetType();
      var property = type.GetProperty(PropertyName);
      var value = property.GetValue(Item, null);
      // Format with "{0}" turns a null value into an empty string instead of throwing.
      Label.Text = String.Format("{0}", value);
    }
  }
}
