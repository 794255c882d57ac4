/*
 * Carries the Session passed to SessionHandler.SessionCreated; the session is fixed once the
 * arguments are built.
 */
using System;

namespace VelleLia.AdsDiagnostics.Core.Sessions
{
  public class SessionEventArgs : EventArgs
  {
    public SessionEventArgs(Session session)
    {
      this.Session = session;
    }
    public Session Session
    {
      get { return _session; }
      private set { _session = value; }
    }
    private Session _session;
  }
}
