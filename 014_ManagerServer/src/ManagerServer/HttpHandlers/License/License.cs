/*
 * Renders the license status page inside the site template. It looks up the stored License record.
 * If there is no record or the license is still a trial, the page shows a lock image, an
 * evaluation warning, and buttons to buy a license or go to the product key page. Otherwise it
 * shows a crest image and an activation message.
 */
using System;
using System.Linq;
using HttpFramework;
using ManagerServer.HttpHandlers.License;

namespace ManagerServer.HttpHandlers.License
{
	sealed class License: HtmlResource
	{
		public override void Get()
		{
            using (new Template(this, "License"))
			{
				using (Div(style: "padding: 50px; margin-left: auto; margin-right: auto; width: 600px; background-color: #fff; box-shadow: 0 1px 4px rgba(0, 0, 0, 0.067); border: 1px solid #ccc"))
				{
					using (Div(style: "text-align: center"))
					{
                        // SingleOrDefault returns null when no matching License is stored, so an
                        // unlicensed install still renders this page, but it throws if more than
                        // one record matches.
                        var license = Objects.
                            Get(Guid.Empty).
                            OfType<Manager.Model.License>().
                            SingleOrDefault(x => x.Key == Manager.Serialization.License);
                        // A missing record is treated exactly like a trial, so both get the
                        // purchase prompt.
                        if (license == null || license.IsTrial)
                        {
                            Img("resources/lock.png");
                            Br();
                            Br();
                            using (Div(style: "padding: 20px 0px; font-size: 18px; font-weight: bold; color: red"))
                                Write("This is evaluation version of Manager Server");

                            using (Div(style: "padding-bottom: 40px; line-height: 175%"))
                                Write("Please purchase the license, then enter your product key if you wish to continue using this product.");
                            using (Div())
                            {
                                using (A("https://store.vendor.example/purchase", @class: "btn btn-primary btn-block", style: "font-weight: bold"))
                                    Write("Purchase License");
                                // This button links to the ProductKey resource's own URL, unlike
                                // the purchase button's fixed store address.
                                using (A(new ProductKey().ToUrl(), @class: "btn btn-default btn-block", style: "font-weight: bold"))
                                    Write("Enter Product Key");
                            }
                        }
                        else
                        {
                            Img("resources/crest.png");
                            Br();
                            Br();
                            using (Div(style: "font-weight: bold; font-size: 16px; padding-top: 20px"))
                                Write("This copy of Manager Server has been successfully activated");
                        }
					}
				}
			}
		}
	}
}
