/*
 * Lists, loads, creates and deletes sessions, each kept in a folder named after the device serial
 * number under the Sessions folder, and announces newly created sessions through SessionCreated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using VelleLia.Common.Configuration.Paths;
using System.Diagnostics.Contracts;

namespace VelleLia.AdsDiagnostics.Core.Sessions
{
  public static class SessionHandler
  {
    public static List<Session> ReadSessions()
    {
      DirectoryInfo sessionDir = new DirectoryInfo(PathSettings.GetFolder(AdsFolder.Sessions));
      List<Session> sessions = new List<Session>();
      // A new install has no Sessions folder yet: there are no sessions to list.
      if (!sessionDir.Exists)
        return sessions;

      foreach (var d in sessionDir.EnumerateDirectories())
      {
        uint serial = 0;
        // Folders whose names do not parse as an unsigned number are skipped; a numeric folder
        // with no state file gets its subfolders created and gives null, so it is left out.
        if (uint.TryParse(d.Name, out serial))
        {
          var s = GetSession(serial);
          if (s != null)
            sessions.Add(s);
        }
      }

      return sessions;
    }
    public static Session GetSession(uint serialNumber)
    {
      return Session.GetState(serialNumber);
    }
    public static Session GetOrCreateSession(VelleLia.Common.Model.IDetailedDeviceDescription device)
    {
      Session s = GetSession(device.SerialNumber);
      if (s != null)
        return s;

      // When the first lookup found nothing, GetOrCreateState looks again and otherwise builds a
      // new Session from the device; the event then fires with a null sender.
      s = Session.GetOrCreateState(device);

      if (SessionCreated != null)
        SessionCreated(null, new SessionEventArgs(s));

      return s;
    }
    public static event EventHandler<SessionEventArgs> SessionCreated;
    public static void DeleteSession(uint serialNumber)
    {
      // Removes the whole session root folder, the state file and subfolders alike.
      DirectoryInfo sessionDir = new DirectoryInfo(PathSettings.GetSessionFolder(serialNumber, AdsSessionFolder.Root));
      DeleteDirectory(sessionDir);

    }
    public static void DeleteDirectory(DirectoryInfo dir)
    {
      Quavono.General.FileHandling.FileProvider.DeleteOrWait(dir);
    }
  }
}
