/*
 * Lays out one account row as an icon beside a stack of two labels, with the store above the
 * consignor id. The labels and icon are refilled from a tree item whenever the owning cell reuses
 * this control.
 */
using NorraLia.Components.ConsignorAccountPanelComponents;
using NorraLia.Images;
using Eto.Drawing;
using Eto.Forms;

namespace NorraLia.Components.ConsignorAccountPanelComponents {
  class ConsignorAccountCellControl : Panel {

    public Label Store, ConsignorId, Selected;
    public ImageView Icon;

    public ConsignorAccountCellControl(ConsignorAccountPanel.ConsignorAccountTreeItem item) {
      Store = new Label { Font = new Font(SystemFont.Bold, 8) };
      ConsignorId = new Label { Height = 24 };
      Selected = new Label { Text = "" };
      Icon = new ImageView() { Width = 32 };

      Width = 160;

      var layout = new TableLayout();
      layout.Spacing = new Size(10, 0);
      // A single row holds two cells, the 32-wide icon and the text stack, with 10 units of
      // horizontal spacing between them.
      layout.Rows.Add(
        new TableRow(""){
          Cells = {
            Icon,
            new StackLayout(){ 
              Padding = new Padding(0,5,0,0),
              Items = { 
                Store,
                ConsignorId
              }
            }
          }
      });
      Content = layout;
      SetItem(item);
    }

    /// <summary>
    /// Shows the given entry; the grid reuses a cell control for other rows. No entry (a row not
    /// yet known) shows empty labels.
    /// </summary>
    public void SetItem(ConsignorAccountPanel.ConsignorAccountTreeItem item) {
      Store.Text = item?.ConsignorAccount.Store;
      ConsignorId.Text = item?.Text;
      // The add-account icon marks an entry whose CreateNewConsignor flag is true. Every other
      // entry, including a null one, gets the inventory icon.
      Icon.Image = (item?.CreateNewConsignor == true) ? HardwareIcons.AddAccount : HardwareIcons.Inventory;
    }
  }
}
