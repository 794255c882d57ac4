/*
 * Formats a DateTime for display and parses text back to a UTC DateTime. Convert returns null for
 * non-DateTime input and "-" for the minimum value or the error code. Dates after START_DATE are
 * shown in local time, and any other date gives an empty string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using VelleLia.Common.Communication;
using VelleLia.Common.Model.SignalValues;

namespace VelleLia.Common.Model.Conversion
{
	public class DateTimeDaysConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is DateTime))
				return null;

			var dateTime = (DateTime) value;
			if (dateTime == DateTime.MinValue || dateTime.ToString() == CommunicationConstants.ERROR_CODE.ToString())
				return "-";


			if (dateTime > DefinedValues.START_DATE)
			{
				dateTime = dateTime.ToLocalTime();
				return dateTime.ToString("dd MMM yyyy HH:mm", CultureInfo.InvariantCulture.DateTimeFormat);
			}

			return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Empty text maps back to START_DATE. Other text is parsed with the invariant culture
			// and converted to UTC, which undoes the ToLocalTime in Convert.
			return string.IsNullOrEmpty(value.ToString()) ? DefinedValues.START_DATE : DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture.DateTimeFormat).ToUniversalTime();
		}
	}
}
