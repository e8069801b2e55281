/*
 * Formats long values with the current thread culture, using group separators and no decimals.
 * Variants handle nulls, show negatives in parentheses, or add Dr/Cr wording.
 */
using Manager;
using Manager.Model;
using Model = Manager.Model;
using Query = Manager.Query;
using ManagerServer.Globalization;
using System.Threading;

namespace ManagerServer.Extensions
{
	static class LongExtensions
	{
		static internal string ToLocalString2(this long value)
		{
			System.Globalization.CultureInfo c = System.Threading.Thread.CurrentThread.CurrentCulture;
			return value.ToString("N0", c); //Combine with digit grp
		}

		static internal string ToLocalString2(this long? value)
		{
			if (value == null)
				return null;

			return ToLocalString2(value.Value);
		}

		/// <summary>
		/// For example, in an en-US style culture -1234 gives "(1,234)".
		/// </summary>
		static internal string ToNumberStringWithParentheses2(this long value)
		{
			if (value < 0)
				return "(" + (value * -1).ToLocalString2() + ")";
			return value.ToLocalString2();
		}

		/// <summary>
		/// Positive values use the Dr format and negative values use the Cr format with the sign
		/// dropped; zero is formatted plainly.
		/// </summary>
		static internal string ToNumberStringAsDrCr2(this long value)
		{
			if (value > 0)
				return string.Format(Strings.XXX_Dr, value.ToLocalString2());
			if (value < 0)
				return string.Format(Strings.XXX_Cr, (value * -1).ToLocalString2());
			return value.ToLocalString2();
		}
	}
}
