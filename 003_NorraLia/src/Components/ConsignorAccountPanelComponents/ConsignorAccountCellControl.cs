using NorraLia.Components.ConsignorAccountPanelComponents;
using NorraLia.Images;
using Eto.Drawing;
using Eto.Forms;

namespace NorraLia.Components.ConsignorAccountPanelComponents {
  class ConsignorAccountCellControl : Panel {

    public Label Store, ConsignorId, Selected;

    public ConsignorAccountCellControl(ConsignorAccountPanel.ConsignorAccountTreeItem item) {
      // Store name sits in a small bold font above the consignor id.
      Store = new Label { Text = item.ConsignorAccount.Store, Font = new Font(SystemFont.Bold, 8) };
      ConsignorId = new Label { Text = item.Text, Height = 24 };
      Selected = new Label { Text = "" };

      Width = 160;

      var layout = new TableLayout();
      layout.Spacing = new Size(10, 0);
      layout.Rows.Add(
        new TableRow(""){
          Cells = {
            new ImageView(){ 
              // The add icon marks the entry for creating a new consignor; every other row shows
              // the inventory icon.
              Width = 32, 
              Image = (item.CreateNewConsignor) ? HardwareIcons.AddAccount : HardwareIcons.Inventory 
            },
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
    }
  }
}
