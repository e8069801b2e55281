/*
 * Runs the subscription checkout for one currency. Get looks the requested currency up in
 * Plans.GetPlans(), keyed by Item1. It redirects to Billing when the currency is missing or
 * unknown, and shows restricted users a notice instead of the form. Otherwise it shows the
 * currency name (Item2) and monthly price (from Item3) and embeds a Stripe Checkout button. Post
 * looks the plan up again and sends the customer token, the Stripe card token and a plan id to the
 * account server's start-subscription endpoint. It then shows the returned error, or clears
 * NoSubscription and redirects to the success page.
 */
using HttpFramework;
using HttpFramework.Html;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using ManagerServer.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using Tuple = System.Tuple<string, string>;

namespace ManagerServer.HttpHandlers.Billing
{
	internal sealed class StartSubscription : HtmlResource
	{
		/// <summary>The vendor's account server (the host's SubscriptionUrl setting).</summary>
		public static string Url = "http://my.vendor.example:8080/";

		/// <summary>
		/// currency is matched case-insensitively against the plan keys; email arrives as
		/// hex-encoded UTF-8 and is decoded by FromHex.
		/// </summary>
		public string currency;
		public string email;

		public override void Get()
		{
			if (string.IsNullOrWhiteSpace(this.currency))
			{
				this.Response.Redirect(new Billing().ToUrl());
				return;
			}
			// ToDictionary throws if two plans share the same Item1.
			Dictionary<string, System.Tuple<string, string, int>> dictionary = (
				from x in Plans.GetPlans()
				select x).ToDictionary((System.Tuple<string, string, int> x) => x.Item1);
			// The requested code is uppercased before lookup, so only plans keyed in uppercase can
			// match.
			if (!dictionary.ContainsKey(this.currency.ToUpperInvariant()))
			{
				this.Response.Redirect(new Billing().ToUrl());
				return;
			}
			System.Tuple<string, string, int> item = dictionary[this.currency.ToUpperInvariant()];
			using (new Template(this, "Billing Currency"))
			{
				User currentUser = this.GetCurrentUser();
				// A null user is not treated as restricted and sees the full form.
				if (currentUser != null && currentUser.Type == UserType.Restricted)
				{
					using (this.Div(null, null, "text-align: center; padding: 50px 0px; font-size: 18px; font-weight: bold; color: #ccc; text-shadow: 1px 1px 0px #fff", null, null))
					{
						this.Write("This section is available to administrators only.");
						// Returning inside the using blocks still disposes them, so the template
						// wraps the notice while the rest of the page is not rendered.
						return;
					}
				}
				using (this.Div(null, null, "padding: 50px; background-color: #fff; box-shadow: 0 1px 4px rgba(0, 0, 0, 0.067); border: 1px solid #ccc", null, null))
				{
					using (this.Div("form", null, null, null, null))
					{
						using (this.Div(null, "page-header", "margin: 0px; margin-bottom: 20px; padding-bottom: 20px;", null, null))
						{
							using (this.H3(null, null, "margin: 0px", null))
							{
								this.Write("Plan");
							}
						}
						using (Table table = this.Table(null, null, "font-size: 12px", null, null))
						{
							using (Tr tr = this.Tr(null, null, null, null, new string[0]))
							{
								using (Td td = this.Td(null, null, null, null, null, null))
								{
									this.Write("Currency");
								}
								using (Td td = this.Td(null, null, "font-weight: bold; padding-left: 20px", null, null, null))
								{
									this.Write(item.Item2);
								}
							}
							using (Tr tr = this.Tr(null, null, null, null, new string[0]))
							{
								using (Td td = this.Td(null, null, null, null, null, null))
								{
									this.Write("Price");
								}
								int num = item.Item3;
								// A price whose decimal text ends in "00" is divided by 100 for
								// display: 1500 becomes 15, while 1550 and 0 are shown unchanged.
								if (num.ToString().EndsWith("00"))
								{
									num /= 100;
								}
								using (Td td = this.Td(null, null, "font-weight: bold; padding-left: 20px", null, null, null))
								{
									this.Write(string.Concat(num.ToLocalString(), " ", item.Item1, " per month"));
								}
							}
						}
						using (Form form = this.Form(null, null, "POST", null, null, null, null, null, "margin-top: 20px", null))
						{
							List<System.Tuple<string, string>> tuples = new List<System.Tuple<string, string>>();
							// Stripe.LiveMode selects between the test and live publishable keys.
							if (!Stripe.LiveMode)
							{
								tuples.Add(new System.Tuple<string, string>("key", "pk_test_YOUR_PUBLISHABLE_KEY"));
							}
							else
							{
								tuples.Add(new System.Tuple<string, string>("key", "pk_live_YOUR_PUBLISHABLE_KEY"));
							}
							int item3 = item.Item3;
							// The checkout amount is the unreduced Item3, e.g. 1500 while the page
							// shows 15.
							tuples.Add(new System.Tuple<string, string>("amount", item3.ToString()));
							tuples.Add(new System.Tuple<string, string>("name", this.Request.Url.Host));
							tuples.Add(new System.Tuple<string, string>("email", StartSubscription.FromHex(this.email)));
							tuples.Add(new System.Tuple<string, string>("image", "https://s3.amazonaws.com/stripe-uploads/MERCHANT_ICON_PLACEHOLDER.png"));
							tuples.Add(new System.Tuple<string, string>("locale", "auto"));
							// The currency is passed on as requested, not uppercased.
							tuples.Add(new System.Tuple<string, string>("currency", this.currency));
							tuples.Add(new System.Tuple<string, string>("allow-remember-me", "false"));
							tuples.Add(new System.Tuple<string, string>("label", "Start Subscription"));
							this.Script("https://checkout.stripe.com/checkout.js", "stripe-button", tuples.ToArray());
						}
						using (Div div = this.Div(null, null, "padding: 3px; color: #999; font-size: 12px; padding-top: 30px", null, null))
						{
							this.Write("Feel free to contact us at <u>billing@vendor.example</u> if you require assistance.");
						}
					}
				}
			}
		}

		/// <summary>
		/// Each pair of hex digits becomes one byte, then the bytes are read as UTF-8: "4142" gives
		/// 0x41 0x42, i.e. "AB". An odd trailing digit is dropped because Length / 2 truncates, and
		/// a non-hex pair makes Convert.ToByte throw FormatException.
		/// </summary>
		public static string FromHex(string hex)
		{
			byte[] array = new byte[hex.Length / 2];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			}
			return Encoding.UTF8.GetString(array);
		}

		public override void Post()
		{
			// A currency with no plan makes the dictionary indexer throw KeyNotFoundException; a
			// null currency throws at ToUpperInvariant.
			System.Tuple<string, string, int> plans = (
				from x in Plans.GetPlans()
				select x).ToDictionary((System.Tuple<string, string, int> x) => x.Item1)[this.currency.ToUpperInvariant()];
			int item3 = plans.Item3;
			// The same reduction as in Get forms the plan id, so a plan keyed "USD" with 1500 is
			// sent as "USD15".
			if (item3.ToString().EndsWith("00"))
			{
				item3 /= 100;
			}
			WebClient webClient = new WebClient();
			NameValueCollection nameValueCollection = new NameValueCollection();
			nameValueCollection.Add("CustomerToken", Objects.CustomerToken);
			nameValueCollection.Add("CardToken", this.Request.Form["stripeToken"]);
			nameValueCollection.Add("Plan", plans.Item1 + item3.ToString());
			// Debug is sent only when not in live mode.
			if (!Stripe.LiveMode)
			{
				nameValueCollection.Add("Debug", true.ToString());
			}
			// UploadValues posts the values form-encoded and waits for the reply; a network
			// failure propagates as a WebException rather than reaching the error page below.
			StartSubscription.JsonResponse jsonResponse = JsonConvert.DeserializeObject<StartSubscription.JsonResponse>(Encoding.UTF8.GetString(webClient.UploadValues(Url + "start-subscription", nameValueCollection)));
			// When OK is false, the page shows the server's ErrorMessage with a link back to
			// Billing.
			if (!jsonResponse.OK)
			{
				using (new Template(this, "Update Billing Currency"))
				{
					using (this.Div(null, "print-reset", "padding: 50px; background-color: #fff; box-shadow: 0 1px 4px rgba(0, 0, 0, 0.067); border: 1px solid #ccc", null, null))
					{
						using (Div div = this.Div(null, null, "text-align: center; font-size: 24px; font-weight: bold; padding-top: 10px", null, null))
						{
							this.Write(Strings.Error);
						}
						using (Div div1 = this.Div(null, null, "text-align: center; font-size: 16px; font-weight: bold; padding-top: 10px", null, null))
						{
							this.Write(jsonResponse.ErrorMessage);
						}
						using (Div div2 = this.Div(null, null, "text-align: center; padding-top: 20px", null, null))
						{
							using (this.A(new Billing().ToUrl(), null, "btn btn-primary", "font-weight: bold", null, null, null, null, null, null, null, null, null, null, null, null, null))
							{
								this.Write(Strings.Back);
							}
						}
					}
				}
				return;
			}
			((HttpApplication)this.Application).NoSubscription = false;
			this.Response.Redirect(new StartSubscriptionSuccess().ToUrl());
		}

		/// <summary>
		/// Json.NET fills OK and ErrorMessage from the reply's properties of the same names; absent
		/// properties leave false and null.
		/// </summary>
		private sealed class JsonResponse
		{
			public bool OK;
			public string ErrorMessage;

			public JsonResponse()
			{
			}
		}
	}
}
