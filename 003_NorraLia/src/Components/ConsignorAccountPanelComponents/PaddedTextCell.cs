/*
 * Shows one named property of an inventory print item as padded text in a grid column. The cell's
 * control is reused across rows, and its text is recolored for the row's selection state.
 */
using NorraLia.Domain;
using Eto.Drawing;
using Eto.Forms;

namespace NorraLia.Components.ConsignorAccountPanelComponents {
  class PaddedTextCell : CustomCell {
    private string PropertyName;

    public PaddedTextCell(string PropertyName)  {
      this.PropertyName = PropertyName;
    }


    Color Black = Color.FromRgb(int.Parse("3A3C3F", System.Globalization.NumberStyles.HexNumber));
    Color White = Color.FromRgb(int.Parse("FFFFFF", System.Globalization.NumberStyles.HexNumber));

    protected override Control OnCreateCell(CellEventArgs args) {
      var item = args.Item as InventoryPrintItem;
      return new PaddedTextCellControl(item, PropertyName);
    }

    protected override void OnConfigureCell(CellEventArgs args, Control control) {
      var cellControl = control as PaddedTextCellControl;
      // The control may have been made for another row, so it takes this row's item.
      cellControl.SetItem(args.Item as InventoryPrintItem);
      // A grid text color with HSL lightness above 0.5 marks a selected row, and the label then
      // turns white; otherwise it uses the darker color.
      var isSelected = args.CellTextColor.ToHSL().L > .5;
      cellControl.Label.TextColor = (isSelected) ? White : Black;
      base.OnConfigureCell(args, control);
    }
  }
}
