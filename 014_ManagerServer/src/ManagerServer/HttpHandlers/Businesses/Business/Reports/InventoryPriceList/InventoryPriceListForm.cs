using System;
using System.Linq;
using ManagerServer.Globalization;
using ManagerServer.HttpHandlers.Businesses.Business;

namespace ManagerServer.HttpHandlers.Business.InventoryPriceList
{
    /// <summary>
    /// Creates or edits a price list report: its name and, optionally, the inventory item custom
    /// field and the value an item must hold in it to be listed.
    /// </summary>
    internal sealed class InventoryPriceListForm : Form<Manager.Model.InventoryPriceList>
    {
        protected override string Text
        {
            get { return Strings.InventoryPriceList; }
        }

        protected override void InnerGet()
        {
            using (Div("form-group"))
            {
                using (Label())
                    Write(Strings.Name);

                InputText(@class: "form-control input-sm", style: "width: 300px", placeholder: Strings.InventoryPriceList, data_bind: "value: Name");
            }

            // Only custom fields of inventory items can filter the list.
            var itemType = Manager.Serialization.GetGuidByType(typeof(Manager.Model.InventoryItem));
            var customFields = Objects.Get(FileID.Value).OfType<Manager.Model.CustomField>().Where(x => x.Type == itemType).OrderBy(x => x.Position).ThenBy(x => x.Name).ToArray();
            if (customFields.Any())
            {
                using (Div("form-group"))
                {
                    using (Label())
                    {
                        InputCheckbox(data_bind: "checked: FilterByCustomField");
                        Write(" " + Strings.Filter);
                    }

                    using (Div(null, "controls", null, "visible: FilterByCustomField"))
                    {
                        using (Select(null, null, "width: 300px", "select2data: CustomField", null, null, false, new[] { new Tuple<string, string>("placeholder", Strings.Empty) }))
                        {
                            Option();
                            foreach (var field in customFields)
                                Option(null, null, null, field.Key.ToString(), null, field.Name);
                        }

                        InputText(@class: "form-control input-sm", style: "width: 300px", placeholder: Strings.Filter, data_bind: "value: Filter");
                    }
                }
            }
        }
    }
}
