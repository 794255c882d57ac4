/*
 * Shows a raw voltage value divided by FACTOR with one decimal, and parses entered text back to
 * the raw value multiplied by FACTOR, e.g. 125 becomes "12.5" and back. Strings pass through
 * unchanged. Values that cannot be converted to uint are returned as they are by the catch.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using VelleLia.Common.Communication;

namespace VelleLia.Common.Model.Conversion
{
	public class VoltageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return null;
			if (value.ToString() == CommunicationConstants.ERROR_CODE.ToString())
				return "-";

			try
			{
				if (value is string)
					return value;

				return FormatValue(System.Convert.ToUInt32(value)).ToString("0.0");
			}
			catch {
				return value;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return null;

			var stringVoltage = value.ToString();
			var voltage = Helpers.StringToDoubleConverter.Convert(stringVoltage);

			if (string.IsNullOrWhiteSpace(stringVoltage))
				return null;

			// Negative text and unparsable text both fail this check, because the helper returns
			// -1 when parsing fails, and the input is returned.
			if (voltage >= 0)
			{
				// Rounded to the nearest raw step, e.g. "12.34" gives 123.4, which becomes 123.
				var result = (uint) Math.Round(voltage*FACTOR);
				if (result.ToString() == Math.Round(voltage*FACTOR).ToString())
					return result;
			}
			return value;
		}

		public static double FormatValue(uint value)
		{
			if (value == CommunicationConstants.ERROR_CODE)
				return -1;

			return value/FACTOR;
		}

		private static readonly double FACTOR = 10;
	}
}
