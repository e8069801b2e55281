/*
 * Draws each consignor account row in a grid as a custom control. The control is built once per
 * cell. Whenever the grid reuses it for a row, it takes that row's entry and its labels are
 * recolored for the selection state.
 */
using Eto.Drawing;
using Eto.Forms;

namespace NorraLia.Components.ConsignorAccountPanelComponents {
  class ConsignorAccountCell : CustomCell {

    /// <summary>
    /// Each color is parsed from hex text into an RGB value.
    /// </summary>
    Color Black = Color.FromRgb(int.Parse("3A3C3F", System.Globalization.NumberStyles.HexNumber));
    Color White = Color.FromRgb(int.Parse("FFFFFF", System.Globalization.NumberStyles.HexNumber));
    Color Grey = Color.FromRgb(int.Parse("757575", System.Globalization.NumberStyles.HexNumber));

    protected override Control OnCreateCell(CellEventArgs args) {
      var item = args.Item as ConsignorAccountPanel.ConsignorAccountTreeItem;
      var cell = new ConsignorAccountCellControl(item);
      cell.Store.TextColor = Grey;
      return cell;
    }

    protected override void OnConfigureCell(CellEventArgs cellArgs, Control control) {
      var cellControl = control as ConsignorAccountCellControl;
      // The control may have been made for another row, so it takes this row's entry.
      cellControl.SetItem(cellArgs.Item as ConsignorAccountPanel.ConsignorAccountTreeItem);
      // A light text color from the grid (HSL lightness above 0.5) is taken to mean a selected
      // row, so both labels switch to white.
      var isSelected = cellArgs.CellTextColor.ToHSL().L > .5;
      cellControl.Store.TextColor = (isSelected) ? White : Grey;
      cellControl.ConsignorId.TextColor = (isSelected) ? White : Black;
      cellControl.Selected.Visible = cellArgs.IsSelected;
    }
  }
}
