/*
 * Static entry points that turn files on disk into model objects. ParseDeviceLog reads a text file
 * mapping file names to friendly names, while ParseRecording and GetAlarmInfo classify a file by
 * its name through FileDefinitions and hand it to the matching parser. Parse failures are reported
 * to ErrorHandler and turned into a null result. The timed methods write their duration to the
 * debug output from a finally block, so it is logged even when they throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model.Files.Parsing.Alarms;
using VelleLia.Common.Model.Files.Parsing.History;
using VelleLia.Common.Model.Files.Parsing.Scheduled;
using VelleLia.Common.Model.Files.Recordings;

namespace VelleLia.Common.Model.Files.Parsing
{
	public static class DeviceFileParser
	{
		/// <summary>
		/// Load name-filename mapping from device log file
		/// </summary>
		/// <param name="file">The file.</param>
		/// <returns></returns>
		public static DeviceLog ParseDeviceLog(FileSystemInfo file)
		{
			var deviceLog = new DeviceLog();
			var reader = new StreamReader(file.FullName);

			string line = null;
			while((line = reader.ReadLine()) != null)
			{
				// The first word is the key and every later non-blank word is written to it in
				// turn, so only the last word stays; e.g. "abc Pump 1" stores "abc" -> "1", and a
				// one-word line adds nothing.
				var words = line.Split(' ');

				// A repeated checksum (files with equal content) keeps the last name listed with it.
				for(var i = 1; i < words.Count(); i++)
					if(string.IsNullOrWhiteSpace(words[i]) == false)
						deviceLog.Files[words[0]] = words[i];
			}

			reader.Close();

			return deviceLog;
		}

		/// <summary>
		/// Parses specified file and returns the recording.
		/// </summary>
		public static Recording ParseRecording(FileInfo file)
		{
			// Missing files and files with another extension return null before any timing or
			// logging.
			if(file.Exists == false)
				return null;
			if(file.Extension != FileDefinitions.SUFFIX)
				return null;

			// Taken before the try so the finally block can report elapsed time even when a throw
			// happens.
			var beforeTimestamp = DateTime.Now;

			try
			{
				System.Diagnostics.Debug.WriteLine("[" + DateTime.Now + "] Parsing full file: " + file.FullName);

				IParser parser = null;
				// The type comes from the file name alone. Types without a case here throw
				// NotImplementedException, and since the outer try has only a finally, those reach
				// the caller instead of becoming null.
				switch(GetFileType(file.Name))
				{
					case FileType.HistoryLastHour:
						parser = new HistoryParserHour();
						break;

					case FileType.HistoryLast24Hours:
						parser = new HistoryParserDay();
						break;

					case FileType.HistoryLifetime:
						parser = new HistoryParserYear();
						break;

					case FileType.HistoryLastMonth:
						parser = new HistoryParserMonth();
						break;

					case FileType.LogError:
						parser = new AlarmParser();
						break;

					case FileType.LogWarning:
						parser = new WarningParser();
						break;

					case FileType.ManualRecording:
						parser = new ManualRecordingParser();
						break;

					case FileType.SystemErrorFile:
						parser = new SystemErrorParser();
						break;

					case FileType.Unknown:
						throw new NotImplementedException("Unknown file type: " + file.Name);
					case FileType.LogfileFlash:
						throw new NotImplementedException("FileType.LogfileFlash is not a recording!");
					case FileType.LogfileRAM:
						throw new NotImplementedException("FileType.LogfileRAM is not a recording!");
					default:
						throw new NotImplementedException("Unknown file type: " + file.Name);
				}

				try
				{
					// Only failures inside Parse are caught, reported and turned into null.
					return parser.Parse(file);
				}
				catch(Exception exp)
				{
					ErrorHandler.HandleError(exp, "DeviceFileParser.ParseRecording", "Failed to parse " + GetFileType(file.Name) + " " + file.Name, true, false, false);
					return null;
				}
			}
			finally
			{
				System.Diagnostics.Debug.WriteLine("[" + DateTime.Now + "] Parsed file in " + (DateTime.Now - beforeTimestamp));
			}
		}

		public static List<Alarm> GetAlarmInfo(FileInfo file)
		{
			var beforeTimestamp = DateTime.Now;

			try
			{
				System.Diagnostics.Debug.WriteLine("[" + DateTime.Now + "] Reading alarm info from file: " + file.FullName);

				// System error files have their own reader; every other type goes to the alarm
				// reader.
				if(GetFileType(file.Name) == FileType.SystemErrorFile)
					return SystemErrorParser.ReadSystemErrorsFromFile(file);

				return AlarmParser.ReadAlarmsFromFile(file);
			}
			catch(Exception exp)
			{
				// Unlike ParseRecording, any failure here, including the file type lookup, is
				// reported and returns null.
				ErrorHandler.HandleError("GetAlarmInfo", "Failed to parse file '" + file.Name + "'. Error: " + exp.Message, true, true, false);

				return null;
			}
			finally
			{
				System.Diagnostics.Debug.WriteLine("[" + DateTime.Now + "] Finished in " + (DateTime.Now - beforeTimestamp));
			}
		}

		/// <summary>
		/// Reads the local time of the alarm from the specified file.
		/// </summary>
		public static DateTime ReadTimeOfAlarm(FileInfo file)
		{
			// No try here, so read errors reach the caller.
			return AlarmParser.ReadLocalTimeOfAlarmFromFile(file);
		}

		public static FileType GetFileType(string filename)
		{
			FileType type;
			uint    deviceId;
			// The device id parsed from the name is discarded; only the type is returned.
			FileDefinitions.GetFileTypeFromFileName(filename, out deviceId, out type);
			return type;
		}
	}
}
