using System;
using System.IO;
using System.Linq;

using Quavono.General.FileHandling;

using VelleLia.Common.ErrorHandling;
using VelleLia.Common.Model.Conversion;
using VelleLia.Common.Model.Files.Recordings.Data;
using VelleLia.Common.Model.SignalValues;

namespace VelleLia.Common.Model.Files.Parsing
{
	/// <summary>
	/// Helpers shared by the recording parsers: sample merging, aggregation and the acknowledgement
	/// state stored at a fixed byte offset in each file.
	/// </summary>
	public static class ParsingHelper
	{
		/// <summary>
		/// The recordings from the device indicates whether all data has been acknowledged using this offset in bytes. Every value
		/// has this offset in the respective file.
		/// </summary>
		private static readonly int FILE_STATE_OFFSET = 12;

		/// <summary>
		/// Sets the sample value for the provided timestamp, adjusted by the relative offset if within device instance
		/// </summary>
		/// <param name="parameter">the parameter</param>
		/// <param name="sampleTime">the sample time</param>
		/// <param name="max">the maximum output</param>
		/// <param name="mean">the mean output</param>
		/// <param name="min">the minimum output</param>
		public static void SetSample(ParameterData parameter, DateTime sampleTime,
									 double max,
									 double mean,
									 double min)
		{
			var newSample = new Sample(max, mean, min);

			// A sample at an existing timestamp replaces the old one only when any of max, mean or
			// min differs; identical values leave the dictionary untouched.
			if(parameter.Samples.ContainsKey(sampleTime))
			{
				var oldSample = parameter.Samples[sampleTime];
				if(oldSample.Max != newSample.Max || oldSample.Min != newSample.Min || oldSample.Mean != newSample.Mean)
				{
					System.Diagnostics.Debug.WriteLine("Overwriting " + parameter.FriendlyName + " sample at " + sampleTime + ". old=" + oldSample + ", new=" + newSample);
				}
				else
				{
					System.Diagnostics.Debug.WriteLine("Ignoring duplicate " + parameter.FriendlyName + " sample at " + sampleTime + ". value=" + oldSample);

					return;
				}
			}

			parameter.Samples[sampleTime] = newSample;
		}

		/// <summary>
		/// Called when all files in the file list have been parsed. Calculates the aggregated data and stores it in <see cref="Max"/>,
		/// <see cref="Min"/> and <see cref="Mean"/>.
		/// </summary>
		public static void FinishedBuilding(ParameterData parameter)
		{
			// A parameter without samples, as in a file with no records, has no aggregated values.
			if (parameter.Samples.Count == 0)
			{
				parameter.Max = parameter.Min = parameter.Mean = double.NaN;
				return;
			}

			// NaN fields fall back in order Max, Mean, Min, so a sample with only a mean still
			// counts towards the maximum.
			parameter.Max = parameter.Samples.Max(x => double.IsNaN(x.Value.Max) ? (double.IsNaN(x.Value.Mean) ? x.Value.Min : x.Value.Mean) : x.Value.Max);

			// A single light unit current sample takes its own mean as minimum.
			if(parameter.ParameterType == Parameter.LightUnitCurrent && parameter.Samples.Count == 1)
				//special case for LU current as read error gives a 0 state as min
				parameter.Min = parameter.Samples.Values.First().Mean;
			else
				parameter.Min = parameter.Samples.Min(x => double.IsNaN(x.Value.Min) ? (double.IsNaN(x.Value.Mean) ? x.Value.Max : x.Value.Mean) : x.Value.Min);

			// Per sample, the mean is used if present, otherwise the midpoint of max and min, e.g.
			// max 10 and min 4 give 7, otherwise whichever of the two exists.
			parameter.Mean = parameter.Samples.Average(x =>
													   {
														   if(!double.IsNaN(x.Value.Mean))
															   return x.Value.Mean;
														   if(!double.IsNaN(x.Value.Max) && !double.IsNaN(x.Value.Min))
															   return (x.Value.Max + x.Value.Min) / 2;
														   if(!double.IsNaN(x.Value.Min))
															   return x.Value.Min;

														   return x.Value.Max;
													   });

			// Rebuilt in timestamp order, as samples can arrive out of order from several files.
			// Max, Min and Average throw on an empty Samples, which is why it returned early above.
			parameter.Samples = parameter.Samples.OrderBy(kvp => kvp.Key)
										 .ToDictionary(kvp => kvp.Key,
													   kvp => kvp.Value);
		}

		/// <summary>
		/// Reads the state of the specified file.
		/// </summary>
		public static RecordingFileState ReadFileState(this FileInfo file)
		{
			using(var br = FileProvider.OpenBinaryFileForReadingOrWait(file))
			{
				// Skips the header bytes before the state field; the field is read as two bytes.
				br.ReadBytes(FILE_STATE_OFFSET);

				return UintToFileStatus(br.ReadUInt16());
			}
		}

		/// <summary>
		/// Sets the state to acknowledged for the specified file.
		/// </summary>
		/// <param name="file">file to set acknowledge on</param>
		/// <param name="time">time of confirm</param>
		/// <param name="name">name of technican who confirmed</param>
		public static void AcknowledgeFile(this FileInfo file, DateTime time, string name)
		{
			try
			{
				using(var bw = FileProvider.OpenBinaryFileForWritingOrWait(file))
				{
					bw.Seek(FILE_STATE_OFFSET, SeekOrigin.Begin);

					// set acknowledged (bit 1 of the state, as UintToFileStatus reads it)
					bw.Write((ushort) 2);

					// Acknowledgement time and name are appended at the end of the file, so each
					// acknowledgement adds 24 bytes: 4 for the seconds and 20 for the name.
					bw.Seek(0, SeekOrigin.End);
					// Seconds since START_DATE cast to uint; times before START_DATE or too far
					// after it do not fit.
					bw.Write((uint) (time - DefinedValues.START_DATE).TotalSeconds);
					// The name is padded with zero characters to 20; a longer name is written in
					// full and shifts the record length.
					bw.Write(System.Text.Encoding.ASCII.GetBytes(name.PadRight(20, '\0')));
					bw.Flush();
				}
			}
			catch(IOException)
			{
				System.Diagnostics.Debug.WriteLine("[" + DateTime.Now + "] File in use: " + file.Name);
			}
		}

		public static RecordingFileState UintToFileStatus(uint fileStatus)
		{
			// Bit 1 is tested before bit 2, so a value with both set reads as NotAcknowledged.
			if((fileStatus & 1u) != 0)
				return RecordingFileState.NotAcknowledged;
			if((fileStatus & 2u) != 0)
				return RecordingFileState.Acknowledged;

			return RecordingFileState.NotAnalyzed;
		}
	}
}
