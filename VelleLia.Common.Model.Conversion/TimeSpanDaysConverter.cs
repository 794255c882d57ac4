/*
 * Shows a duration as a whole number of days and parses day counts back to a TimeSpan. An int
 * register value is first turned into a TimeSpan through ValueConverter.UIntToTimeSpan.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using VelleLia.Common.Communication.ValueConversion;

namespace VelleLia.Common.Model.Conversion
{
	public class TimeSpanDaysConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is int)
				value = ValueConverter.UIntToTimeSpan((uint) (int) value);

			if (value is TimeSpan)
				return Math.Round(((TimeSpan) value).TotalDays);

			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return null;

			var stringDays = value.ToString();
			var days = 0;

			if (string.IsNullOrWhiteSpace(stringDays))
				return null;

			// A fractional count such as "1.5" fails int parsing and returns the input text.
			if (int.TryParse(stringDays, out days))
				return TimeSpan.FromDays(days);

			return value;
		}
	}
}
