using VelleLia.Common.Model.SignalValues;

namespace VelleLia.Common.Model.Files.Parsing
{
	/// <summary>
	/// Kinds of measured parameters a recording can hold.
	/// </summary>
	public enum Parameter
	{
		Vibration,
		Temperature,
		SupplyVoltage,
		Frequency,
		LightUnitCurrent,
		ShaftSpeed
	}
}
