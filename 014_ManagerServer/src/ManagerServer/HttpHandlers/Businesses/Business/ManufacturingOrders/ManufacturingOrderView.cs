/*
 * Renders a printable, read-only page for one manufacturing order of the file. If no order matches
 * Key, it sets a redirect to the order list and writes nothing more. Otherwise it loads the file's
 * business details, settings, logo and inventory items. The header holds Edit, Clone and
 * print/email buttons. The printable part shows the logo and title, the date beside the business
 * details, and the finished item with its quantity. Below that come a bill-of-materials table
 * ending in a blank row, and the description.
 */
using ManagerServer.Extensions;
using System;
using System.Linq;
using System.Net;

using Manager;
using Manager.Model;
using Serialization = Manager.Serialization;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.Logo;

namespace ManagerServer.HttpHandlers.Businesses.Business.ManufacturingOrders
{
	internal sealed class ManufacturingOrderView : HtmlResource
	{
		/// <summary>
		/// Key of the manufacturing order to display.
		/// </summary>
		public Guid Key;

		public override void Get()
		{
			using (new Template(this, "Manufacturing Order"))
			{
				var manufacturingOrder = Objects.Get(FileID.Value).OfType<ManufacturingOrder>().SingleOrDefault(x => x.Key == Key);
				// When the order is not found, only RedirectLocation is set and the method
				// returns. The Template using block still disposes normally.
				if (manufacturingOrder == null)
				{
					Response.RedirectLocation = new ManufacturingOrders { FileID = FileID }.ToUrl();
					return;
				}

				var customers = Objects.Get(FileID.Value).OfType<Customer>().ToDictionary(x => x.Key);

				var businessDetails = this.GetBusinessDetails();

				var windowFacedEnvelope = Objects.Get(FileID.Value).OfType<WindowFacedEnvelope>().FirstOrDefault(x => x.Key == Serialization.WindowFacedEnvelope) ?? new WindowFacedEnvelope();

				// Maps inventory item keys to items so that the output and input items can be
				// named. ToDictionary throws if two items share a key.
				var inventoryItems = Objects.Get(FileID.Value).OfType<InventoryItem>().ToDictionary(x => x.Key);

				// When the business details have no name, the business name is used in its place.
				if (string.IsNullOrWhiteSpace(businessDetails.BusinessName))
					businessDetails.BusinessName = this.GetBusinessName();

				this.GetBusinessName();

				using (Div(class_: "panel panel-default"))
				{
					using (Div(class_: "panel-heading"))
					{
						using (Span(class_: "header")) Write("Manufacturing Order");
						Write("&nbsp;&nbsp;");
						// Opens the form on this order, with the current page as referrer.
						var editUrl = new ManufacturingOrderForm { FileID = FileID, Key = Key, Referrer = ToReferrer() }.ToUrl();
						using (A(editUrl, class_: "btn btn-default btn-sm", style_: "font-weight: bold")) Write(Globalization.Strings.Edit);
						Write("&nbsp;");
						// Opens a form with no Key and Source set to this order, so PreGet copies
						// its fields into a new order. The referrer is a view with no Key, and
						// AppendKeyToReferrer is set.
						var cloneUrl = new ManufacturingOrderForm { FileID = FileID, AppendKeyToReferrer = true, Referrer = new ManufacturingOrderView { FileID = FileID }.ToReferrer(), Source = Key }.ToUrl();
						using (A(cloneUrl, class_: "btn btn-default btn-sm", style_: "font-weight: bold")) Write(Globalization.Strings.Clone);
						Write("&nbsp;");
						this.WritePrintEmailButtons("Manufacturing Order");
					}
					using (Div(class_: "panel-body well"))
					using (var printableContent = Div("printable-content", class_: "panel", style_: "max-width: 800px; font-size: 12px; padding: 30px"))
					{
						using (Style())
						{
							Write("@media print { div.frame h3 { text-align: left; font-size: 24pt } }");
							Write("table.invoice-lines td.description { padding: 5px; padding-left: 10px }");
							Write("table.invoice-lines td.amount { padding: 5px; padding-right: 10px; text-align: center; width: 100px }");
						}
						using (Div(style_: "line-height: 175%"))
						{
							// Falls back to a new Settings object when the file has none stored.
							var settings = Objects.Get(FileID.Value).OfType<Manager.Model.Settings>().SingleOrDefault(x => x.Key == Serialization.Settings) ?? new Manager.Model.Settings();

							// The logo appears only when the setting is on, a Logo object exists
							// and its content is non-empty. Only the first Logo object found is
							// used.
							if (settings.BusinessLogo)
							{
								using (Div(style_: "float: right"))
								{
									var businessLogo = Objects.Get(FileID.Value).OfType<Logo>().FirstOrDefault();
									if (businessLogo != null)
									{
										var content = businessLogo.Content;
										if (content != null && content.Length > 0)
										{
											Img(new BusinessLogo
											{
												FileID = FileID,
												Key = businessLogo.Key
											}.ToUrl(), style_: "max-width: 300px; max-height: 150px");
										}
									}
								}
							}

							using (H1(style_: "float: left; margin-bottom: 20px; margin-top: 0px")) Write("Manufacturing Order");

							using (Table(style_: "float: right"))
							using (var tr = Tr())
							{
								using (var td = Td(style_: "padding-right: 20px; border-right: 1px solid #000; text-align: right; vertical-align: top"))
								using (Div())
								{
									Write("<b>" + Globalization.Strings.Date + "</b>");
									Br();
									Write(manufacturingOrder.Date.ToLocalShortDisplayString());
								}
								using (Td(style_: "padding-left: 20px; vertical-align: top"))
								{
									// Business fields are HTML-encoded before writing. Line breaks
									// in the contact information are turned into <br /> after
									// encoding, so they show as separate lines.
									Write("<b>" + WebUtility.HtmlEncode(businessDetails.BusinessName) + "</b>");
									if (!string.IsNullOrWhiteSpace(businessDetails.BusinessContactInformation))
									{
										Br();
										Write(WebUtility.HtmlEncode(businessDetails.BusinessContactInformation).Replace("\n", "<br />"));
									}
									if (!string.IsNullOrWhiteSpace(businessDetails.BusinessIdentifier))
									{
										Br();
										Write(WebUtility.HtmlEncode(businessDetails.BusinessIdentifier));
									}
								}
							}
						}

						using (Div(style_: "clear: both"))
						{
						}

						using (Div(style_: "font-weight: bold; font-size: 14px; margin-top: 20px")) 
						{ 
							// A missing quantity shows as 1. For example, Qty null with output
							// item "Chair" renders "1 × Chair". The name is left out when the item
							// is unset or no longer in the file.
							Write((manufacturingOrder.Qty ?? 1).ToLocalString2());
							Write("&nbsp;&times;&nbsp;");
							if (manufacturingOrder.OutputInventoryItem != null && inventoryItems.ContainsKey(manufacturingOrder.OutputInventoryItem.Value))
								Write(WebUtility.HtmlEncode(inventoryItems[manufacturingOrder.OutputInventoryItem.Value].Name));
						}

						using (Table(class_: "invoice-lines", style_: "width: 100%; margin-top: 20px; border-spacing: 0px; margin-bottom: 0px; border-top: 1px solid #000; border-right: 1px solid #000; border-bottom: 1px solid #000"))
						{
							using (THead())
							using (Tr())
							{
								using (Th(style_: "border-left: 1px solid #000; border-bottom: 1px solid #000; padding: 5px; width: 20px; white-space: no-wrap; text-align: center")) Write("<b>" + Globalization.Strings.Qty + "</b>");
								using (Th(style_: "border-left: 1px solid #000; border-bottom: 1px solid #000; padding: 5px; text-align: left")) Write("<b>" + Globalization.Strings.InventoryItem + "</b>");
							}
							using (var tbody = TBody())
							{
								// Each input row shows its quantity, or 1 when it is null. The
								// item name is written only if the item key is still found among
								// the inventory items.
								foreach (var inputItem in manufacturingOrder.InputItems)
								{
									using (Tr())
									{
										using (Td(class_: "amount", style_: "border-left: 1px solid #000; text-align: center; width: 20px; white-space: no-wrap")) Write((inputItem.Qty ?? 1).ToString());
										using (Td(class_: "description", style_: "border-left: 1px solid #000")) if (inputItem.InventoryItem != null && inventoryItems.ContainsKey(inputItem.InventoryItem.Value)) Write(WebUtility.HtmlEncode(inventoryItems[inputItem.InventoryItem.Value].Name));
									}
								}
								// Adds an empty bordered row after the items, ending the table
								// with a blank line.
								using (var tr = Tr())
								{
									using (Td(class_: "amount", style_: "border-left: 1px solid #000")) Write("&nbsp;");
									using (Td(class_: "description", style_: "border-left: 1px solid #000")) Write("&nbsp;");
								}
							}
						}
						using (var div = Div(style_: "margin-top: 20px; line-height: 175%;"))
						{
							using (Div(style_: "font-weight: bold")) { Write(Globalization.Strings.Description); }
							// The description is HTML-encoded, so any markup in it shows as plain
							// text.
							using (Div()) { Write(WebUtility.HtmlEncode(manufacturingOrder.Description)); }
						}
					}
				}
			}
		}
	}
}
