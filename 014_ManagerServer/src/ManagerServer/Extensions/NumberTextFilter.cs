/*
 * Spells out decimal amounts in English words after truncating them to int. spell_out passes the
 * work to NumberText. spell_out_rupees uses Indian grouping: thousand, lakh (100,000) and crore
 * (10,000,000).
 */
using Manager;
using System;
using System.Linq;
using System.Text;

namespace ManagerServer.Extensions
{
	public static class NumberTextFilter
	{
		public static string spell_out(this decimal num)
		{
			var obj = new NumberText();
			return obj.ToText((int)num);
		}

		public static string spell_out_rupees(this decimal num)
		{
			// The cast truncates toward zero, so 12.99 becomes 12, and values outside the int
			// range throw OverflowException.
			var number = (int)num;
			if (number == 0)
			{
				return "Zero";
			}

			var lastdigit = 0;
			var levelindex = 0;
			var groups = new int[4];
			var tensDigit = 0;

			var result = new StringBuilder();
			if (number < 0)
			{
				result.Append("Minus ");
				number = -number;
			}

			var ones = new string[] {
					"",
					"One ",
					"Two ",
					"Three " ,
					"Four " ,
					"Five " ,
					"Six " ,
					"Seven ",
					"Eight ",
					"Nine " };

			var tens = new string[] { "Ten ",
				"Eleven ",
				"Twelve ",
				"Thirteen ",
				"Fourteen ",
				"Fifteen ",
				"Sixteen ",
				"Seventeen ",
				"Eighteen ",
				"Nineteen " };

			var tenners = new string[] {
			"Twenty ",
			"Thirty ",
			"Forty ",
			"Fifty ",
			"Sixty ",
			"Seventy ",
			"Eighty ",
			"Ninety " };

			var levels = new string[] {
			"Thousand ",
			"Lakh ",
			"Crore " };

			// For example, 12,345,678 splits into groups 678, 45, 23 and 1, read as 1 crore, 23
			// lakh, 45 thousand, 678. The crore group is not capped and can exceed 99.
			groups[0] = (number % 1000);
			groups[1] = number / 1000;
			groups[2] = number / 100000;
			groups[1] = groups[1] - 100 * groups[2];
			groups[3] = number / 10000000;
			groups[2] = groups[2] - 100 * groups[3];
			// levelindex is the highest non-zero group above the units group; it stays 0 below
			// 1000.
			for (int i = 3; i > 0; i--)
			{
				if (groups[i] != 0)
				{
					levelindex = i;
					break;
				}
			}
			for (int i = levelindex; i >= 0; i--)
			{
				if (groups[i] != 0)
				{
					lastdigit = groups[i] % 10;
					tensDigit = (groups[i] / 10);
					var hundreds = (groups[i] / 100);
					tensDigit = tensDigit - 10 * hundreds;
					if (hundreds > 0)
						result.Append(ones[hundreds] + "Hundred ");
					if (lastdigit > 0 || tensDigit > 0)
					{
						// "and" follows a hundreds part or precedes the units group when a higher
						// group exists, so 1005 reads "One Thousand and Five".
						if (hundreds > 0 || (i == 0 && levelindex > 0))
							result.Append("and ");
						if (tensDigit == 0)
							result.Append(ones[lastdigit]);
						else if (tensDigit == 1)
							result.Append(tens[lastdigit]);
						else
							result.Append(tenners[tensDigit - 2] + ones[lastdigit]);
					}
					if (i != 0)
						result.Append(levels[i - 1]);
				}
			}
			// Every word carries a trailing space, which TrimEnd removes from the end.
			return result.ToString().TrimEnd();
		}
	}
}
