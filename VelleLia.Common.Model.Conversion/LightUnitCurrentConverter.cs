/*
 * Converts a light unit current for WPF bindings: Convert shows the device error code as "-",
 * passes strings through and formats other numbers as whole mA values, while ConvertBack parses
 * text back to uint.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using VelleLia.Common.Communication;

namespace VelleLia.Common.Model.Conversion
{
	public class LightUnitCurrentConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return null;
			// Compared as text, so the error code matches whatever numeric type carries it.
			if (value.ToString() == CommunicationConstants.ERROR_CODE.ToString())
				return "-";

			try
			{
				if (value is string)
					return value;

				// The raw value is in mA.
				return FormatValue(System.Convert.ToUInt16(value)).ToString("0");
			}
			catch {
				// Values that are not numeric or fall outside 0 to 65535 are shown unchanged.
				return value;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
				return null;

			uint current;
			// Text that does not parse is handed back unchanged so the binding can flag it.
			if (uint.TryParse(value.ToString(), out current))
				return current;

			return value;
		}

		public static double FormatValue(ushort value)
		{
			if (value == CommunicationConstants.ERROR_CODE)
				return -1;

			return value;
		}
	}
}
