/*
 * Parses text to a double, treating a comma as the current culture's decimal separator, and
 * returns -1 when parsing fails, so callers can reject anything below zero.
 */
using System.Globalization;
using System.Linq;

namespace VelleLia.Common.Model.Conversion.Helpers
{
	internal static class StringToDoubleConverter
	{
		public static double Convert(string toDouble)
		{
			double result;

			if (toDouble.Contains(','))
				toDouble = toDouble.Replace(",", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);

			if (double.TryParse(toDouble, out result))
				return result;

			return -1;
		}
	}
}
