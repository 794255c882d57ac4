using System;
using System.Globalization;
using System.Windows.Data;

namespace VelleLia.Common.Model.Conversion
{
	public class RevolutionsConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Non-integer values pass through unchanged, so text already formatted is not
			// converted twice.
			if (!(value is ulong || value is uint || value is int))
				return value;

			return System.Convert.ToUInt64(value).ToString("0");
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
				return null;

			ulong revolutions;
			// Text that does not parse is handed back unchanged so the binding can flag it.
			if (ulong.TryParse(value.ToString(), out revolutions))
				return revolutions;

			return value;
		}
	}
}
