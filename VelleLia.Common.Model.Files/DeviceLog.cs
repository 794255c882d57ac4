using System.Collections.Generic;
using System.Runtime.CompilerServices;

using VelleLia.Common.Model.SignalValues;

namespace VelleLia.Common.Model.Files
{
	public class DeviceLog
	{
		public DeviceLog()
		{
			this.Files = new Dictionary<string, string>();
		}

		/// <summary>
		/// filename / friendly name
		/// gets or sets the files
		/// </summary>
		/// <value>
		/// The files.
		/// </value>
		public Dictionary<string, string> Files { get; private set; }

		/// <summary>
		/// Builds the flash log file name: serial number, separator, the numeric LogfileFlash
		/// value, and a .bin extension.
		/// </summary>
		public static string GetFileName(uint serialNumber)
		{
			return $"{serialNumber}{FileDefinitions.SEPARATOR}{(uint) FileType.LogfileFlash}{FileDefinitions.SUFFIX}";
		}
	}
}
