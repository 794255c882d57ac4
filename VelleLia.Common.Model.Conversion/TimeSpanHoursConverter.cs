/*
 * Shows a duration as whole hours with space-grouped digits and turns typed hours back into a
 * TimeSpan; Convert accepts an int reading or a TimeSpan, and anything else passes through
 * unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using VelleLia.Common.Communication.ValueConversion;

namespace VelleLia.Common.Model.Conversion
{
	public class TimeSpanHoursConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is int)
				value = ValueConverter.UIntToTimeSpan((uint) (int) value);

			// Hours are floored, not rounded, so 1234.9 hours shows as "1 234"; the leftover
			// minutes are dropped and do not survive a round trip.
			if (value is TimeSpan)
				return Math.Floor(((TimeSpan) value).TotalHours).ToString("#,0", CultureInfo.InvariantCulture).Replace(',', ' ');

			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return null;

			// Spaces are removed first so the grouped text that Convert produces parses back.
			var stringHours = value.ToString().Replace(" ", string.Empty);
			var hours = 0;

			if (string.IsNullOrWhiteSpace(stringHours))
				return null;

			if (int.TryParse(stringHours, out hours))
				return TimeSpan.FromHours(hours);

			return value;
		}
	}
}
