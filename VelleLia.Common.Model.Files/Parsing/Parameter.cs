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
		ShaftSpeed,

		// Used by the visual components' value converter; no recording holds these
		PRODUCT_EXTRUDER_ACTUAL,
		PRODUCT_EXTRUDER_SPEED_ACTUAL,
		PRODUCT_ADDITION_SPEED_ACTUAL,
		PIPE_COOLING_1_IN,
		AMBIENT
	}
}
