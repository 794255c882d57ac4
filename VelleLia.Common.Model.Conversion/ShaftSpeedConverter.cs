/*
 * Shows a shaft speed register value as RPM text and turns RPM text back into the register value.
 * Both directions go through CalculationHelper with the line count of
 * ApplicationState.DisplayDevice. Convert passes non-integer values through, shows "-" for the
 * error code and separates thousands with spaces.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using VelleLia.AdsDiagnostics.States;
using VelleLia.Common.Communication;
using VelleLia.Common.Model.Helpers;

namespace VelleLia.Common.Model.Conversion
{
	public class ShaftSpeedConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(value is uint || value is int))
				return value;

			try
			{
				// Compared as text, so an int or a uint with the error code's digits both match.
				if (value.ToString() == CommunicationConstants.ERROR_CODE.ToString())
					return "-";

				return CalculationHelper.CalculateRPM(value is int ? (uint) (int) value : (uint) value, ApplicationState.DisplayDevice.LineCount).ToString("#,0", CultureInfo.InvariantCulture).Replace(',', ' ');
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

			var stringRPM = value.ToString().Replace(" ", string.Empty);

			if (string.IsNullOrWhiteSpace(stringRPM))
				return null;

			var rpm = 0u;

			if (uint.TryParse(stringRPM, out rpm))
			{
				var hz = (uint) CalculationHelper.CalculateHz(rpm, ApplicationState.DisplayDevice.LineCount);
				var doubleHz = CalculationHelper.CalculateHz(rpm, ApplicationState.DisplayDevice.LineCount);

				// The fractional part is dropped, e.g. 12.7 becomes 12. The uint is returned only
				// when its digits equal the truncated double, so a result the cast cannot hold
				// unchanged returns the input text.
				if (hz.ToString() == Math.Truncate(doubleHz).ToString())
					return hz;
				return value;
			}

			return value;
		}
	}
}
