namespace VelleLia.Common.Model.Files
{
	/// <summary>
	/// Values are the numbers used in file names; recordings are below 100000, log files at 100000
	/// and above.
	/// </summary>
	public enum FileType
	{
		Unknown = 0,
		HistoryLastHour = 10000,
		HistoryLast24Hours = 10001,
		HistoryLifetime = 10002,
		HistoryLastMonth = 10003,
		LogWarning = 20000,
		LogError = 30000,
		ManualRecording = 40000,
		GeneralRecording = 50000,
		SystemErrorFile = 60000,

		LogfileFlash = 100000,
		ErrorLogfile = 100001,
		SystemLogfile = 100003,
		LogfileRAM = 100002,
		SystemReport = 100004,

		// Log files that are requested with the log suffix
		LOG_ALARMS,
		LOG_IO_STATUS,

		// Used by the visual components; GetFileTypeFromID never returns these
		RecordingDay,
		MinMax,
		RecordingHour,
		Recording,
		STATIC_DATA,
		AmbientTemperatureAndHumidity
	}
}
