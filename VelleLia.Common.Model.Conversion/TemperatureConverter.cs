/*
 * Shows an int or uint temperature as whole-number text and parses integer text back to an int.
 * Other types pass through unchanged, and the error code shows as "-".
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using VelleLia.Common.Communication;
using VelleLia.Common.Model.SignalValues;

namespace VelleLia.Common.Model.Conversion
{
	public class TemperatureConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is uint || value is int))
				return value;

			if (value.ToString() == CommunicationConstants.ERROR_CODE.ToString())
				return "-";

			try
			{
				return System.Convert.ToInt32(value).ToString("0");
			}

			catch (InvalidCastException)
			{
				return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return null;

			var stringTemperature = value.ToString();
			var temperature = 0;

			if (string.IsNullOrWhiteSpace(stringTemperature))
				return null;

			// Text such as "21.5" or "-" fails int parsing, so the input is returned unchanged
			// instead of a number.
			if (int.TryParse(stringTemperature, out temperature))
				return temperature;

			return value;
		}
	}
}
