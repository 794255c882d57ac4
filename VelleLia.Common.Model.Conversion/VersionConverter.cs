/*
 * Turns a uint version number into dotted text built from its bytes. ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace VelleLia.Common.Model.Conversion
{
	public class VersionConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A direct unboxing cast, so any value that is not a boxed uint throws.
			var softwareVersion = (uint) value;
			var byteArray = BitConverter.GetBytes(softwareVersion);
			string version = null;

			// BitConverter byte order follows the machine. On little-endian, 0x00010203 gives
			// bytes 03 02 01 00, the loop visits indexes 2, 1, 0 and yields "1.2.3".
			for (var i = byteArray.Length-2; i >= 0; i--)
			{
				if (i != 0)
					version += byteArray[i] + ".";
				else
					version += byteArray[i];
			}

			return version;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
