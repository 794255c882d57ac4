/*
 * Shows a duration as its total seconds and turns typed whole seconds back into a TimeSpan; int
 * readings become a TimeSpan first, and other values, including null, pass through unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using VelleLia.Common.Communication.ValueConversion;

namespace VelleLia.Common.Model.Conversion
{
	public class TimeSpanSecondsConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return value;

			if (value is int)
				value = ValueConverter.UIntToTimeSpan((uint) (int) value);

			// TotalSeconds is returned as an unformatted double, so a span of 90.5 seconds gives
			// 90.5 rather than grouped text.
			if (value is TimeSpan)
				return ((TimeSpan) value).TotalSeconds;

			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return null;

			var stringSeconds = value.ToString();
			var seconds = 0;

			if (string.IsNullOrWhiteSpace(stringSeconds))
				return null;

			// Only whole seconds are accepted; other text is returned unchanged.
			if (int.TryParse(stringSeconds, out seconds))
				return TimeSpan.FromSeconds(seconds);

			return value;
		}
	}
}
