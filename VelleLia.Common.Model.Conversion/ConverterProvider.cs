/*
 * Picks a WPF value converter for a signal by checking which configured device data group lists
 * the signal's MIB name, and caches the result. GetConverter first checks the static cache. It
 * then tests the groups in a fixed order against the shared configuration singleton, stores a
 * converter for the first match and returns it. Names that match no group get null and are not
 * cached, so they are looked up again on every call.
 */
using System.Collections.Generic;
using System.Windows.Data;
using VelleLia.Common.Configuration;
using VelleLia.Common.Communication.ValueConversion;
using VelleLia.Common.Model.SignalValues;

namespace VelleLia.Common.Model.Conversion
{
	public class ConverterProvider
	{
		/// <summary>
		/// Keyed by MIB name. Entries are added once and never removed, so later configuration
		/// changes do not affect names already cached.
		/// </summary>
		private static Dictionary<string, IValueConverter> _map = new Dictionary<string, IValueConverter>();

		public static IValueConverter GetConverter(Signal signal)
		{
			if (signal.MibName == null)
				return null;

			if (_map.ContainsKey(signal.MibName))
				return _map[signal.MibName];

			// The order of the tests matters: a name listed in several groups gets the converter
			// of the first group tested.
			if (Config.Instance.DeviceConfiguration.Data.Vibration.ContainsMib(signal.MibName))
				_map.Add(signal.MibName, new VibrationConverter());
			else if (Config.Instance.DeviceConfiguration.Data.Frequency.ContainsMib(signal.MibName))
				_map.Add(signal.MibName, new FrequencyConverter());
			else if (Config.Instance.DeviceConfiguration.Data.LightUnitCurrent.ContainsMib(signal.MibName))
				_map.Add(signal.MibName, new LightUnitCurrentConverter());
			else if (Config.Instance.DeviceConfiguration.Data.MeasuredSupplyVoltage.ContainsMib(signal.MibName))
				_map.Add(signal.MibName, new VoltageConverter());
			else if (Config.Instance.DeviceConfiguration.Data.OperatingTemperature.ContainsMib(signal.MibName))
				_map.Add(signal.MibName, new TemperatureConverter());
			else if (Config.Instance.DeviceConfiguration.Data.Revolutions.ContainsMib(signal.MibName))
				_map.Add(signal.MibName, new RevolutionsConverter());
			else if (Config.Instance.DeviceConfiguration.Data.ShaftSpeed.ContainsMib(signal.MibName))
				_map.Add(signal.MibName, new ShaftSpeedConverter());
			else if (Config.Instance.DeviceConfiguration.Data.TimeInMotion.ContainsMib(signal.MibName))
				_map.Add(signal.MibName, new TimeSpanHoursConverter());
			else if (Config.Instance.DeviceConfiguration.Data.TimePowered.ContainsMib(signal.MibName))
				_map.Add(signal.MibName, new TimeSpanHoursConverter());

			// Re-reads the cache so the converter just added is returned, or null when no group
			// matched.
			return _map.ContainsKey(signal.MibName) ? _map[signal.MibName] : null;
		}
	}
}
