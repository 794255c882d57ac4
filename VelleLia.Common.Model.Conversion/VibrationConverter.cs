/*
 * Converts a raw integer vibration value for display as value × FACTOR / 1000 × G with one
 * decimal, and converts entered text back with the inverse formula.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using VelleLia.Common.Communication;
using VelleLia.Common.Communication.ValueConversion;

namespace VelleLia.Common.Model.Conversion
{
	public class VibrationConverter : IValueConverter
	{
		private static readonly double G = 9.8066;
		private static readonly double FACTOR = 3.8;

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is int))
				return value;

			// Example: 100 gives 100 × 3.8 / 1000 × 9.8066 = 3.7265, shown as "3.7".
			return value.Equals(CommunicationConstants.ERROR_CODE) ? "-" : VibrationToMpS((int) value).ToString("0.0");
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return null;

			var stringVibration = value.ToString();
			var vibration = 0;
			var sigvalue = 0.0;

			// The -1 returned for unparsable text makes the check below return the original text.
			// The comma handling also accepts the decimal comma that "0.0" may produce under the
			// current culture.
			sigvalue = Helpers.StringToDoubleConverter.Convert(stringVibration);

			if (string.IsNullOrWhiteSpace(stringVibration))
				return null;

			if (sigvalue >= 0)
			{
				// Rounding loses precision: "3.7" gives 3.7 / 9.8066 × 1000 / 3.8 ≈ 99.29, so 99,
				// not the original 100.
				vibration = (int) Math.Round(MpsToVibration(sigvalue));
				if (vibration.ToString() == Math.Round(MpsToVibration(sigvalue)).ToString())
					return vibration;
			}
			return value;
		}

		public static double VibrationToMpS(int value)
		{
			if (value == CommunicationConstants.ERROR_CODE)
				return -1;

			return value*FACTOR/1000*G;
		}

		public static double MpsToVibration(double value)
		{
			return value/G*1000/FACTOR;
		}
	}
}
