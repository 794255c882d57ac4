/*
 * Shows a raw frequency value as a whole number with spaces between thousands groups, and parses
 * such text back to a uint. Values other than int or uint pass through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using VelleLia.Common.Communication;
using VelleLia.Common.Model.Helpers;

namespace VelleLia.Common.Model.Conversion
{
	public class FrequencyConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is uint || value is int))
				return value;

			try
			{
				// "#,0" rounds to an integer and the commas become spaces, e.g. 12345.6 becomes
				// "12 346".
				return FormatFrequencyValue(value is int ? (uint) (int) value : (uint) value).ToString("#,0", CultureInfo.InvariantCulture).Replace(',', ' ');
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

			var stringHertz = value.ToString().Replace(" ", string.Empty);
			var hertz = 0u;

			if (string.IsNullOrWhiteSpace(stringHertz))
				return null;

			if (uint.TryParse(stringHertz, out hertz))
			{
				// Only a canonical number is accepted: "0050" parses to 50, but "50" differs from
				// "0050", so the original text is returned.
				if (hertz.ToString() == stringHertz)
					return hertz;
				return value;
			}

			return value;
		}

		public static double FormatFrequencyValue(uint value)
		{
			// The error code becomes -1, which Convert then shows as "-1".
			if (value == CommunicationConstants.ERROR_CODE)
				return -1;

			return CalculationHelper.CalculateFrequency(value);
		}
	}
}
