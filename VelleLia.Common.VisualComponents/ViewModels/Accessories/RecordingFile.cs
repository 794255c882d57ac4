/*
 * Builds a display entry for one device file. The constructor derives the file type, a friendly
 * name and an ID from the file name, and one of the Update methods later fills in a one-line
 * description. Manual recordings are parsed, and the parsed Recording is kept so later updates
 * skip parsing. Warning, error and system error files get the friendly name plus their alarm time.
 * Other types reuse the friendly name. The synchronous and asynchronous paths end in the same two
 * callbacks; the asynchronous path also passes the UI dispatcher from application state to the
 * parser.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using VelleLia.Common.Model.Conversion;
using VelleLia.Common.Model.Files;
using VelleLia.Common.Model.Files.Parsing;
using VelleLia.Common.Model.Files.Recordings;
using VelleLia.AdsDiagnostics.States;

#endregion

namespace VelleLia.Common.VisualComponents.ViewModels.Accessories
{
  /// <summary>
  /// Wraps a recorded device file with its display name, type and ID. FriendlyInfo stays null until
  /// one of the Update methods sets it, which raises PropertyChanged.
  /// </summary>
  public class RecordingFile : INotifyPropertyChanged
  {
    private Recording _recording;
    private string _friendlyName;
    private string _friendlyInfo;

    public event PropertyChangedEventHandler PropertyChanged;

    public RecordingFile(FileInfo file)
    {
      File = file;
      FileType = DeviceFileParser.GetFileType(File.Name);
      _friendlyName = RecordingFileNameConverter.GetFriendlyNameFromFileName(File.Name);
      FriendlyName = _friendlyName;
      ID = FileDefinitions.GetIDFromFileName(file.Name);
      // Recording starts unset; the ManualRecording branches use this to decide whether to parse.
      Recording = null;
    }

    public FileInfo File
    {
      get;
      private set;
    }

    public string FriendlyName
    {
      get;
      private set;
    }

    /// <summary>
    /// Raises PropertyChanged on every set, even when the value is unchanged. None of the other
    /// properties notify.
    /// </summary>
    public string FriendlyInfo
    {
      get { return _friendlyInfo; }
      private set
      {
        _friendlyInfo = value;
        if (PropertyChanged != null)
          PropertyChanged(this, new PropertyChangedEventArgs("FriendlyInfo"));
      }
    }

    public FileType FileType
    {
      get;
      private set;
    }

    public int ID
    {
      get;
      private set;
    }

    public Recording Recording
    {
      get
      {
        return _recording;
      }

      set
      {
        _recording = value;
      }
    }

    /// <summary>
    /// Asynchonous parsing of recordings. 
    /// </summary>
    public void UpdateFriendlyInfoAsync()
    {
      #region Get friendly info for recording files (alarms, warnings)

      switch (FileType)
      {
        case FileType.ManualRecording:
          // Once a Recording is stored, a repeated call leaves FriendlyInfo as it is. A null parse
          // result leaves Recording unset, so the next call parses again.
          if (Recording == null)
          {
            // The result arrives later through OnRecordingParsed, which sets both Recording and
            // FriendlyInfo.
            AsyncDeviceFileParser.ParseRecording(File, OnRecordingParsed, ApplicationState.UIThreadDispatcher);
          }
          break;

        case FileType.LogWarning:
        case FileType.LogError:
        case FileType.SystemErrorFile:
          // Only the alarm time is read. OnAlarmTimeRead turns it into the description.
          AsyncDeviceFileParser.ReadTimeOfAlarm(File, OnAlarmTimeRead, ApplicationState.UIThreadDispatcher);
          break;

        default:
          // These types need no parsing, so the description is set at once.
          FriendlyInfo = FriendlyName;
          break;
      }

      #endregion
    }

    /// <summary>
    /// Synchonous parsing of recordings. 
    /// </summary>
    public void UpdateFriendlyInfo()
    {
      #region Get friendly info for recording files (alarms, warnings)

      switch (FileType)
      {
        case FileType.ManualRecording:
          if (Recording == null)
          {
            // The same callback as the asynchronous path runs inline here, so FriendlyInfo is set
            // before this method returns.
            OnRecordingParsed(DeviceFileParser.ParseRecording(File));
          }
          break;

        case FileType.LogWarning:
        case FileType.LogError:
        case FileType.SystemErrorFile:
          OnAlarmTimeRead(DeviceFileParser.ReadTimeOfAlarm(File));
          break;

        default:
          FriendlyInfo = FriendlyName;
          break;
      }

      #endregion
    }

    private void OnAlarmTimeRead(DateTime alarmTime)
    {
      #region Create converters

      DateTimeDaysConverter dateTimeDaysConverter = new DateTimeDaysConverter();

      #endregion

      // The result is the friendly name, a comma and a space, then the date text from
      // DateTimeDaysConverter in the current culture, for example "Warning 3, " followed by that
      // text.
      FriendlyInfo = FriendlyName + ", " + dateTimeDaysConverter.Convert(alarmTime, typeof(DateTime), null, CultureInfo.CurrentCulture);
    }

    private void OnRecordingParsed(Recording recording)
    {
      // The result is stored first so the null check in the Update methods sees it. The null
      // branch shows "Invalid file (name)". The recording separator here is a comma and two
      // spaces.
      Recording = recording;

      #region Create converters

      DateTimeDaysConverter dateTimeDaysConverter = new DateTimeDaysConverter();

      #endregion

      if (Recording != null)
        FriendlyInfo = Recording.RecordingName + ",  " + dateTimeDaysConverter.Convert(Recording.StartTime, typeof(DateTime), null, CultureInfo.CurrentCulture);
      else
        FriendlyInfo = string.Format("Invalid file ({0})", File.Name);
    }
  }
}
