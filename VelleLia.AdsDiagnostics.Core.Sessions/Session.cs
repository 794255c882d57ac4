/*
 * Ties a DeviceState to its folder on disk, keyed by serial number. GetState loads a saved state
 * file if there is one, and otherwise creates the session subfolders and returns null;
 * GetOrCreateState falls back to a new Session built from a device description. Save refreshes the
 * DeviceState from a live Device and writes the whole Session to the state file.
 */
using System;
using System.IO;
using Quavono.General.FileHandling;
using VelleLia.Common.Model;
using VelleLia.Common.Configuration.Paths;

namespace VelleLia.AdsDiagnostics.Core.Sessions
{
  [Serializable]
  public class Session
  {
    public Session()
    {
      DeviceState = new DeviceState();
    }
    public Session(IDetailedDeviceDescription device)
    {
      DeviceState = new DeviceState(device);
    }


    public static Session GetState(uint serialNumber)
    {
      // A state file that deserializes to null is deleted, so the next call treats the serial as
      // having no saved state.
      if (File.Exists(PathSettings.GetSessionStateFile(serialNumber)))
      {
        Session session = FileTools.DeserializeFile<Session>(PathSettings.GetSessionStateFile(serialNumber));
        if (session != null)
        {
          return session;
        }
        else
        {
          FileProvider.DeleteOrWait(new FileInfo(PathSettings.GetSessionStateFile(serialNumber)));
          return null;
        }
      }
      else
      {
        // Runs on every lookup that finds no state file, including those from
        // SessionHandler.ReadSessions; CreateDirectory does nothing for folders that already
        // exist.
        Directory.CreateDirectory(PathSettings.GetSessionFolder(serialNumber, AdsSessionFolder.Communiction));
        Directory.CreateDirectory(PathSettings.GetSessionFolder(serialNumber, AdsSessionFolder.Diagnostics));
        Directory.CreateDirectory(PathSettings.GetSessionFolder(serialNumber, AdsSessionFolder.Exports));
        Directory.CreateDirectory(PathSettings.GetSessionFolder(serialNumber, AdsSessionFolder.Reports));
        return null;
      }
    }
    public static Session GetOrCreateState(IDetailedDeviceDescription device)
    {
      Session s = GetState(device.SerialNumber);
      // The new Session is not written here; it reaches disk only when Save is called.
      if (s == null)
        s = new Session(device);
      return s;
    }
    public void Save(Device device)
    {
      // The in-memory state is updated even when the folder is missing and nothing gets written.
      DeviceState.UpdateFromDevice(device);
      DirectoryInfo dir = new DirectoryInfo(PathSettings.GetSessionFolder(DeviceState.SerialNumber, AdsSessionFolder.Root));

      if (dir.Exists)
        FileTools.SerializeObject<Session>(PathSettings.GetSessionStateFile(DeviceState.SerialNumber), this);
    }
    public DeviceState DeviceState
    {
      get { return _deviceState; }
      set { _deviceState = value; }
    }
    DeviceState _deviceState;
  }
}
