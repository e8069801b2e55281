/*
 * Looks up the base currency set for the handler's current file and turns currency keys into
 * currency objects or codes. It also formats a billable time entry's hours and minutes as text.
 * The base currency comes from the single BaseCurrency record whose Key equals
 * Manager.Serialization.BaseCurrency. GetBaseCurrency and GetCurrencyCode both build on that
 * lookup.
 */
namespace ManagerServer.Extensions
{
	using System;
	using System.Linq;
	using ManagerServer.Globalization;
	using Manager.Model;
	using Manager.Model.Master;

	internal static class BaseCurrencyExtensions
	{
		internal static Guid? GetBaseCurrencyGuid(this HttpHandler httpHandler)
		{
			// SingleOrDefault gives null when no record matches and throws when more than one
			// matches.
			var o = httpHandler.Objects.Get(httpHandler.FileID.Value).OfType<BaseCurrency>().SingleOrDefault(x => x.Key == Manager.Serialization.BaseCurrency);
			if (o == null)
			{
				return null;
			}

			return o.Currency;
		}

		internal static Manager.Model.Master.Currencies.Currency GetBaseCurrency(this HttpHandler httpHandler)
		{
			var currencyGuid = httpHandler.GetBaseCurrencyGuid();
			if (currencyGuid == null)
			{
				return null;
			}

			return Manager.Model.Master.Currencies.Get(currencyGuid.Value);
		}

		internal static Manager.Model.Master.Currencies.Currency GetCurrency(this HttpHandler httpHandler, Guid? key)
		{
			if (key != null)
			{
				return Manager.Model.Master.Currencies.Get(key.Value);
			}

			return null;
		}

		/// <summary>
		/// A given key wins over the base currency. With a null key, the base currency's code is
		/// returned, or null if the file has no base currency.
		/// </summary>
		internal static string GetCurrencyCode(this HttpHandler httpHandler, Guid? key)
		{
			if (key != null)
			{
				return Manager.Model.Master.Currencies.Get(key.Value).Code;
			}
			else
			{
				var @base = httpHandler.GetBaseCurrency();
				if (@base != null)
				{
					return @base.Code;
				}
			}

			return null;
		}
	}
}

namespace ManagerServer.Extensions
{
	using ManagerServer.Globalization;
	using Manager.Model;

	public static class BillableEntryExtensions
	{
		/// <summary>
		/// Hours 2 and Minutes 30 give the two localized pieces joined by one space. Null or zero
		/// in both gives null, not an empty string.
		/// </summary>
		public static string GetTimeSpent(this BillableTimeEntry o)
		{
			string timeSpent = null;
			if (o.Hours != null && o.Hours != 0)
			{
				timeSpent = string.Format(Strings.XxxHours, o.Hours.Value.ToString());
			}
			if (o.Minutes != null && o.Minutes != 0)
			{
				if (timeSpent != null)
				{
					timeSpent += " ";
				}

				timeSpent += string.Format(Strings.XxxMinutes, o.Minutes.Value.ToString());
			}

			return timeSpent;
		}
	}
}
