/*
 * Keeps a locked list of open connections and, each time one is opened or closed, logs and drops
 * any that are still connected more than mDelay minutes after their OpenTime, along with the last
 * SQL they prepared. Open and Close do nothing while Watch is false, whereas Ignore removes
 * regardless. SetLogger swaps logger and delay; UseDefaultLogger restores the constructor's logger
 * but keeps the current delay. Checks run only as a side effect of Open and Close.
 */
using HQ.App;

namespace HQ
{
  public class
Connwatcher
  {
  public
Connwatcher(
      bool        inWatch,
      Logger      inLogger,
      int         inDelay = 1)
    {
    mDefLogger = mLogger = inLogger;
    mDelay = inDelay;
    mOpenConns = new System.Collections.Generic.List<Connection>();
    Watch = inWatch;
    }

  public bool           Watch
    { get; set; }

  public void
UseDefaultLogger(
    bool inWatch = true)
    {
    mLogger = mDefLogger;
    Watch = inWatch;
    }

  public void
SetLogger(
    Logger                      inLogger,
    int                         inDelay = 1,
    bool                        inWatch = true)
  {
    mLogger = inLogger;
    mDelay  = inDelay;
    Watch   = inWatch;
  }

  public void
Open(
    Connection                  inConn)
    {
    if (!Watch)
      return;

    lock (mOpenConns)
      {
      // The Contains check keeps a connection listed once even though it registers both on
      // construction and on Open.
      if (!mOpenConns.Contains(inConn))
        mOpenConns.Add(inConn);

      CheckForOrphanedConns();
      }
    }

  public void
Close(
    Connection                  inConn)
    {
    if (!Watch)
      return;

    lock (mOpenConns)
      {
      mOpenConns.Remove(inConn);
      CheckForOrphanedConns();
      }
    }

  public void
Ignore(
    Connection                  inConn)
    {
    // Unlike Open and Close this ignores Watch, so a connection can be dropped even while watching
    // is off.
    lock (mOpenConns)
      mOpenConns.Remove(inConn);
    }

  /********************************************************************/

  protected void
CheckForOrphanedConns()
    {
    System.DateTime             qualifier;

    // mDelay is in minutes: with mDelay 1 and the time now 10:05, qualifier is 10:04, so a
    // connected entry stamped 10:03 is reported.
    qualifier = System.DateTime.Now.AddMinutes(-1 * mDelay);

    System.Collections.Generic.List<Connection> postOnes = null;

    lock (mOpenConns)
      {
      foreach (Connection on in mOpenConns)
        {
        if (on.OpenTime == null)
          continue;                           // should never happen

        if (on.OpenTime < qualifier && on.Connected)
          {
          string                tmp =
            $"ConnWatcher - Open Connection after {mDelay} minutes\r\n\r\n"
            + on.SQL;

          mLogger.Error(tmp, null);

          if (postOnes == null)
            postOnes = new System.Collections.Generic.List<Connection>();

          postOnes.Add(on);
          }
        }

      if (postOnes == null)
        return;

      // Reported entries are removed after the loop, since removing from a List during foreach
      // throws; each is therefore logged once until it registers again.
      postOnes.ForEach(c => mOpenConns.Remove(c));
      }
    }

  /********************************************************************/

  protected System.Collections.Generic.List<Connection> mOpenConns;
  protected Logger              mLogger;
  protected Logger              mDefLogger;
  protected int                 mDelay;
  }
}
