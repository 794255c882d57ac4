/*
 * Writes a recording to a semicolon-separated text file with two header rows followed by one row
 * per timestamp. The file type parsed from the file name picks the layout: for history-last-hour,
 * system-error, log-error and log-warning files most parameters get only a Mean column, while
 * every other type writes Min, Max and Mean. Only parameters flagged DisplayInAnalysisView are
 * written, and the rows follow the timestamps of the first entry in Parameters.
 */
using System.IO;
using System.Linq;
using VelleLia.Common.Model.Files.Parsing;
using VelleLia.Common.Model.Files.Recordings.Data;

namespace VelleLia.Common.Model.Files.Recordings {
    public static class RecordingFileWriter {
        /// <summary>
        ///     Writes all data in the Recording
        /// </summary>
        /// <param name="recording">Recording to be written</param>
        /// <param name="file">FileInfo that contains path to file to be written to</param>
        public static void WriteToFile(Recording recording, FileInfo file) {
            // The out call below overwrites both initial values. Only fileType is read afterwards,
            // and any type other than the four tested at the branch takes the Min/Max/Mean layout.
            var serialNumber = 0u;
            var fileType = FileType.Unknown;
            // ReSharper disable once UnusedVariable
            FileDefinitions.GetFileTypeFromFileName(file.Name, out serialNumber, out fileType);
            // FileMode.Create replaces an existing file. Disposing the writer at the end of the
            // using block also closes the file stream.
            using (var sw = new StreamWriter(file.Open(FileMode.Create, FileAccess.Write))) {
                if (fileType == FileType.HistoryLastHour ||
                    fileType == FileType.SystemErrorFile ||
                    fileType == FileType.LogError ||
                    fileType == FileType.LogWarning) {
                    // Skip the first two column headers for this file type.
                    sw.Write(";;");
                    // Write parameter names
                    foreach (var parameterData in recording.Parameters.Values) {
                        if (parameterData.DisplayInAnalysisView) {
                            // Each name cell plus its padding spans that parameter's value columns
                            // and one empty gap column. For example, Vibration is name, blank,
                            // blank over Max, Mean, gap, and SupplyVoltage's three blanks cover
                            // Min, Max, Mean and the gap.
                            if (parameterData.Name == "Vibration")
                                sw.Write(parameterData.FriendlyName + ";;;");
                            else if (parameterData.Name == "SupplyVoltage")
                                sw.Write(parameterData.FriendlyName + ";;;;");
                            else
                                sw.Write(parameterData.FriendlyName + ";;");
                        }
                    }
                    sw.Write(sw.NewLine);
                    // Write first column
                    sw.Write("Date (yyyy-mm-dd);Time");
                    // Write Min Mean and Max for all parameters
                    foreach (var parameterData in recording.Parameters.Values) {
                        if (parameterData.DisplayInAnalysisView) {
                            // The labels here must match, in count and order, what the data loop
                            // below writes for each parameter, or the columns shift.
                            if (parameterData.Name == "Vibration")
                                sw.Write(";Max;Mean;");
                            else if (parameterData.Name == "SupplyVoltage")
                                sw.Write(";Min;Max;Mean;");
                            else
                                sw.Write(";Mean;");
                        }
                    }
                    sw.Write(sw.NewLine);
                    // Write data
                    var firstParameter = recording.Parameters.First();
                    foreach (var timeStamp in firstParameter.Value.Samples.Keys) {
                        // The month and day are not zero-padded, so the third month's fifth day
                        // ends in -3-5 despite the header. FFF drops trailing zeros, so half a
                        // second prints as .5 and a whole second has no fraction at all.
                        sw.Write(timeStamp.Date.ToString("yyyy-M-d") + ";");
                        sw.Write(timeStamp.ToString("HH:mm:ss.FFF"));
                        foreach (var parameterData in recording.Parameters.Values) {
                            if (parameterData.DisplayInAnalysisView) {
                                var sample = parameterData.Samples[timeStamp];
                                if (parameterData.Name == "Vibration")
                                    sw.Write(string.Format(";{0};{1};", sample.Max, sample.Mean));
                                else if (parameterData.Name == "SupplyVoltage")
                                    sw.Write(string.Format(";{0};{1};{2};", sample.Min, sample.Max, sample.Mean));
                                else if (parameterData.Name == "ShaftSpeed")
                                    sw.Write(string.Format(";{0};", sample.Mean.ToString("#,0")));
                                else
                                    sw.Write(string.Format(";{0};", sample.Mean));
                            }
                        }
                        sw.Write(sw.NewLine);
                    }
                    sw.Flush();
                    sw.Close();
                } else {
                    // Skip the first two column headers for this file type.
                    sw.Write(";;");
                    // Write parameter names
                    foreach (var parameterData in recording.Parameters.Values) {
                        if (parameterData.DisplayInAnalysisView) {
                            // In this layout every parameter except Vibration has three value
                            // columns, so its name gets three padding cells plus the gap.
                            if (parameterData.Name == "Vibration")
                                sw.Write(parameterData.FriendlyName + ";;;");
                            else
                                sw.Write(parameterData.FriendlyName + ";;;;");
                        }
                    }
                    sw.Write(sw.NewLine);
                    // Write first column
                    sw.Write("Date (yyyy-mm-dd);Time");
                    // Write Min Mean and Max for all parameters
                    foreach (var parameterData in recording.Parameters.Values) {
                        if (parameterData.DisplayInAnalysisView) {
                            if (parameterData.Name == "Vibration")
                                sw.Write(";Max;Mean;");
                            else
                                sw.Write(";Min;Max;Mean;");
                        }
                    }
                    sw.Write(sw.NewLine);
                    // Write data
                    var firstParameter = recording.Parameters.First();
                    foreach (var timeStamp in firstParameter.Value.Samples.Keys) {
                        sw.Write(timeStamp.Date.ToString("yyyy-M-d") + ";");
                        sw.Write(timeStamp.ToString("HH:mm:ss.FFF"));
                        foreach (var parameterData in recording.Parameters.Values) {
                            if (parameterData.DisplayInAnalysisView) {
                                var sample = parameterData.Samples[timeStamp];
                                if (parameterData.Name == "Vibration")
                                    sw.Write(string.Format(";{0};{1};", sample.Max, sample.Mean));
                                else if (parameterData.Name == "ShaftSpeed")
                                    sw.Write(string.Format(";{0};{1};{2};", sample.Min.ToString("#,0"), sample.Max.ToString("#,0"), sample.Mean.ToString("#,0")));
                                else
                                    sw.Write(string.Format(";{0};{1};{2};", sample.Min, sample.Max, sample.Mean));
                            }
                        }
                        sw.Write(sw.NewLine);
                    }
                    sw.Flush();
                    sw.Close();
                }
            }
        }
    }
}
