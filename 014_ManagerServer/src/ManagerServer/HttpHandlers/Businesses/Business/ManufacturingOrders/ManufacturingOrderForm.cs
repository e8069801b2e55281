/*
 * Builds the edit form for a manufacturing order and fills in defaults before it is shown. PreGet
 * acts only on a new order (no Key). It sets the date to today and may copy the description,
 * finished item, quantity and input items from the existing order named by Source. It also makes
 * sure there is at least one bill-of-materials row. InnerGet then writes the form markup. The bind
 * strings link each input to the order's Date, Description, Qty, OutputInventoryItem and
 * InputItems. AddInputItems and RemoveInputItems add and remove bill-of-materials rows in the
 * page.
 */
using System;
using System.Linq;

using Manager;
using ManagerServer.HttpHandlers.Special;
using Model = Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.ManufacturingOrders
{
    internal sealed class ManufacturingOrderForm : Form<Model::ManufacturingOrder>
    {
        /// <summary>
        /// Key of an existing manufacturing order to copy into a new one. It is used only when Key
        /// is empty and the matching object is a ManufacturingOrder.
        /// </summary>
        public Guid? Source;

        protected override string Text
        {
            get
            {
                return "Manufacturing Order";
            }
        }

		protected override DateTime? GetTransactionDate(Model::ManufacturingOrder o)
		{
			return o.Date;
		}

        protected override void PreGet(Model::ManufacturingOrder o)
        {
			// An existing order (Key set) keeps its stored values; only a new order gets a date
			// and prefilled fields.
			if (!Key.HasValue)
			{
				o.Date = Manager.DateTimeWithTimeZone.Today;
				Model::Object source;
				// The whole object list of the file is searched. If Source is unset, has no match
				// or points at another object type, nothing is copied and the new order has only
				// today's date.
				if (Source.HasValue && ((source = Objects.Get(FileID.Value).SingleOrDefault(x => x.Key == Source.Value)) != null) && source is Model::ManufacturingOrder)
				{
					var sourceObject = (Model::ManufacturingOrder)source;
					o.Description = sourceObject.Description;
					o.OutputInventoryItem = sourceObject.OutputInventoryItem;
					o.Qty = sourceObject.Qty;
					o.InputItems = sourceObject.InputItems;
				}
				// Gives the bill-of-materials table one blank row to edit when nothing was copied,
				// for example when Source was unset or its order had an empty InputItems array.
				if (o.InputItems == null || o.InputItems.Length == 0) o.InputItems = new Model::ManufacturingOrder.Item[1];
			}
        }

        protected override void InnerGet()
        {
			using (Div(class_: "form-group"))
			{
				using (Label()) Write(ManagerServer.Globalization.Strings.Date);
				using (Div(class_: "controls")) InputDate("Date");
			}

			using (Div(class_: "form-group"))
			{
				using (Label()) Write(ManagerServer.Globalization.Strings.Description);
				using (Div(class_: "controls")) InputText(class_: "form-control input-sm", style_: "width: 400px", bind: "value: Description");
			}

			using (var div = Div(class_: "form-group"))
			{
				using (Label()) Write("Finished item");
				using (Div(class_: "controls"))
				{
					// The finished-item quantity input has 1 as its default value.
					using (Div(style_: "float: left")) InputText(class_: "regular form-control input-sm", style_: "width: 80px; text-align: center; margin-bottom: 0px; line-height: 14px", value: "1", bind: "value: Qty");
					using (Div(style_: "float: left; margin-left: 2px")) InputHidden(bind: "select2data: OutputInventoryItem", attribs: new Tuple<string, string>[]
					{
						new Tuple<string, string>("placeholder", ManagerServer.Globalization.Strings.InventoryItem),
						new Tuple<string, string>("width", "300px"),
                        new Tuple<string, string>("autocomplete", new InventoryOnHandItemAutocomplete { FileID = FileID }.ToUrl()),
					});
					using (Div(style_: "clear: both")) { }
				}
			}

			using (Div(class_: "form-group"))
			{
				using (var table = Table(style_: "margin-left: -20px"))
				{
					using (THead())
					using (Tr())
					{
						using (Th()) { }
						using (Th(colspan_: 2, style_: "text-align: left")) using (Label()) Write("Bill of materials");
						using (Th()) { }
					}
					// The rows of this body repeat once per InputItems entry and can be reordered
					// by dragging the cell marked sortableHandle.
					using (var tbody = TBody(bind: "sortable: { data: InputItems, options: { handle: '.sortableHandle', cursor: 'move' } }"))
					using (var tr = Tr())
					{
						// The drag icon is hidden (opacity 0) when there is a single row and shown
						// faded (0.25) when there are two or more.
						using (Td(class_: "sortableHandle", style_: "cursor: move")) Img(src: "resources/webalys/_16px/interface-30.png", style_: "margin-right: 4px", bind: "style: { opacity: ($root.InputItems().length > 1) ? '0.25' : '0' }");
						using (Td(style_: "vertical-align: top")) InputText(class_: "regular form-control input-sm", style_: "width: 80px; text-align: center; margin-bottom: 0px; line-height: 14px", value: "1", bind: "value: Qty");
						using (var td = Td(style_: "vertical-align: top")) InputHidden(bind: "select2data: InventoryItem", attribs: new Tuple<string, string>[] 
						{
							new Tuple<string, string>("placeholder", ManagerServer.Globalization.Strings.InventoryItem),
							new Tuple<string, string>("width", "300px"),
                            new Tuple<string, string>("autocomplete", new InventoryOnHandItemAutocomplete { FileID = FileID }.ToUrl()),
						});
						// The remove link is hidden while only one row remains, so the page cannot
						// remove the last bill-of-materials line.
						using (Td(style_: "vertical-align: top; padding-left: 5px; padding-top: 5px")) using (A(href: "#", class_: "close", style_: "font-size: 24px; float: none", bind: "click: $root.RemoveInputItems, visible: $root.InputItems().length > 1")) Write("&times;");
					}
				}
				// Calls AddInputItems to append another bill-of-materials row.
				using (Div(style_: "margin-top: 5px")) using (Button(class_: "btn btn-default btn-xs", bind: "click: AddInputItems")) Write("New line");
			}
        }
    }
}
