/*
 * Maps a device file name to a display name by first classifying it with
 * DeviceFileParser.GetFileType. History, manual recording and error log types get fixed localized
 * resource strings. Warnings and alarms are formatted with a number taken from the file name. Any
 * other type falls back to the file name without its extension.
 */
#region Using directives

using System;
using VelleLia.Common.Model.Files;
using VelleLia.Common.Model.Files.Parsing;
using VelleLia.AdsDiagnostics.Language.Properties;

#endregion

namespace VelleLia.Common.VisualComponents.ViewModels.Accessories
{
  internal static class RecordingFileNameConverter
  {
    public static string GetFriendlyNameFromFileName(string fileName)
    {
      FileType fileType = DeviceFileParser.GetFileType(fileName);
      string fileDescription = "";

      switch (fileType)
      {
        case FileType.HistoryLast24Hours:
          fileDescription = LAST_24H_FRIENDLY_NAME;
          break;

        case FileType.HistoryLastMonth:
          fileDescription = LAST_MONTH_FRIENDLY_NAME;
          break;

        case FileType.HistoryLastHour:
          fileDescription = LAST_HOUR_FRIENDLY_NAME;
          break;

        case FileType.HistoryLifetime:
          fileDescription = LIFETIME_FRIENDLY_NAME;
          break;

        case FileType.ManualRecording:
          fileDescription = MANUAL_RECORDING_FRIENDLY_NAME;
          break;
 
        case FileType.ErrorLogfile:
          fileDescription = ERROR_LOGFILE_FRIENDLY_NAME;
          break;

        case FileType.LogWarning:
          try
          {
            // If the number read from the file name is 3, this yields "Warning 3".
            fileDescription = string.Format(WARNING_FRIENDLY_NAME, FileDefinitions.GetIDNoFromFileName(fileName));
          }
          catch (Exception)
          {
            // Any exception, not only a parse failure, falls back to the file name without its
            // extension.
            fileDescription = System.IO.Path.GetFileNameWithoutExtension(fileName);
          }
          break;

        case FileType.LogError:
          try
          {
            fileDescription = string.Format(ALARM_FRIENDLY_NAME, FileDefinitions.GetIDNoFromFileName(fileName));
          }
          catch (Exception)
          {
            fileDescription = System.IO.Path.GetFileNameWithoutExtension(fileName);
          }
          break;

        default:
          fileDescription = System.IO.Path.GetFileNameWithoutExtension(fileName);
          break;
      }

      return fileDescription;
    }

    #region Fields

    /// <summary>
    /// These static readonly fields read the resource strings once, when the class is first used,
    /// so a later culture change does not alter them.
    /// </summary>
    private static readonly string LAST_24H_FRIENDLY_NAME = Resources.Last24Hours;
    private static readonly string LAST_MONTH_FRIENDLY_NAME = Resources.LastMonth;
    private static readonly string LAST_HOUR_FRIENDLY_NAME = Resources.LastHour;
    private static readonly string LIFETIME_FRIENDLY_NAME = Resources.EncoderLifetime;

    /// <summary>
    /// The warning and alarm formats are fixed English text, not resource strings, and expect one
    /// placeholder for the number.
    /// </summary>
    private static readonly string WARNING_FRIENDLY_NAME = "Warning {0}";
    private static readonly string ALARM_FRIENDLY_NAME = "Alarm {0}";
    private static readonly string MANUAL_RECORDING_FRIENDLY_NAME = Resources.Recording;
    private static readonly string ERROR_LOGFILE_FRIENDLY_NAME = Resources.ErrorLogFile;

    #endregion Fields 
  }
}
