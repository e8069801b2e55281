using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Billing
{
	/// <summary>
	/// The billing page the other billing pages return to: the state of this server's licence
	/// (trial since, subscribed, delinquent) and the ways to pay: card details, or a plan per currency.
	/// </summary>
	internal sealed class Billing : HtmlResource
	{
		public override void Get()
		{
			var license = Objects.Get(Guid.Empty).OfType<Manager.Model.License>().SingleOrDefault(x => x.Key == Manager.Serialization.License);
			using (new Template(this, "Billing"))
			using (Div(style: "padding: 50px; margin-left: auto; margin-right: auto; max-width: 600px; background-color: #fff; border: 1px solid #ccc; line-height: 200%"))
			{
				using (P(style: "font-weight: bold"))
				{
					if (license == null || license.IsTrial)
						Write("Free trial" + (license == null ? "" : " since " + license.Timestamp.ToString("yyyy-MM-dd")));
					else if (license.IsDelinquent)
						Write("Subscription payment is overdue");
					else
						Write("Subscribed");
				}
				using (A(new CreditCardDetails().ToUrl(), @class: "btn btn-primary"))
					Write("Enter My Credit Card Details");
				foreach (var plan in Plans.GetPlans())
				{
					Br();
					// The plan page takes the payer's email hex-coded for the checkout; none is kept here, so it is empty (the checkout asks).
					using (A(new StartSubscription { currency = plan.Item1, email = "" }.ToUrl(), @class: "btn btn-default"))
						Write(plan.Item2);
				}
			}
		}
	}

	/// <summary>
	/// The subscription plans on offer: currency code, currency name and monthly price in cents, read
	/// from the "plans" file in the data folder (one "CODE cents" a line; no file, no plans).
	/// </summary>
	internal static class Plans
	{
		public static Tuple<string, string, int>[] GetPlans()
		{
			var file = System.IO.Path.Combine(Manager.Objects.BaseDirectory, "plans");
			if (!System.IO.File.Exists(file))
				return new Tuple<string, string, int>[0];
			return System.IO.File.ReadAllLines(file)
				.Select(x => x.Split(' ', StringSplitOptions.RemoveEmptyEntries))
				.Where(x => x.Length == 2)
				.Select(x => Tuple.Create(x[0].ToUpperInvariant(), Manager.Model.Master.Currencies.All.FirstOrDefault(c => c.Code == x[0].ToUpperInvariant())?.Name ?? x[0], int.Parse(x[1])))
				.ToArray();
		}
	}

	internal sealed class StartSubscriptionSuccess : HtmlResource
	{
		public override void Get()
		{
			using (new Template(this, "Subscription"))
			using (Div(style: "padding: 50px; margin-left: auto; margin-right: auto; max-width: 600px; background-color: #fff; border: 1px solid #ccc; line-height: 200%"))
			{
				Write("<b>Success</b>");
				Br();
				Write("Your subscription has started.");
				Br();
				using (A(new Billing().ToUrl(), @class: "btn btn-primary"))
					Write("Continue");
			}
		}
	}
}
