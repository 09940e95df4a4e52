/*
 * Writes log entries to a Windows event log named after the application plus "Log", and registers
 * the event source on construction when it is missing. On non-Windows platforms both registration
 * and writing are skipped. Failures in either step are swallowed, so neither the constructor nor
 * DoLog passes an exception on to the caller.
 */
using System;
using System.Diagnostics;
using System.Security;

namespace HQ.App;

public class EventLogger : Logger
{
    public EventLogger(string inApp)
    {
        mSource = inApp;
        mLogName = inApp + "Log";

        if (IsWindows())
        {
            try
            {
                if (!EventLog.SourceExists(mSource))
                    EventLog.CreateEventSource(mSource, mLogName);
            }
            catch (SecurityException)
            {
                // If checking for the source is refused for lack of permission, creation is still
                // tried directly; if that also fails, the logger carries on without a registered
                // source.
                try
                {
                    if (IsWindows())
                        EventLog.CreateEventSource(mSource, mLogName);
                }
                catch
                {
                    //nothing left to do
                }
            }
            catch
            {
                //nothing left to do
            }
        }
    }

    protected string mSource;
    protected string mLogName;

    protected override void DoLog(DateTime inTimestamp, string? inThread, ELogLevel inLevel, string inMessage,
        object? inContext)
    {
        if (IsWindows())
        {
            try
            {
                // Levels map as follows: debug and general become Information, warning becomes
                // Warning, and error and fatal become Error; any other level, such as eAll or
                // eNone, keeps the Error default.
                var etype = EventLogEntryType.Error;
                switch (inLevel)
                {
                    case ELogLevel.eDebug:
                        etype = EventLogEntryType.Information;
                        break;
                    case ELogLevel.eError:
                        etype = EventLogEntryType.Error;
                        break;
                    case ELogLevel.eFatal:
                        etype = EventLogEntryType.Error;
                        break;
                    case ELogLevel.eGeneral:
                        etype = EventLogEntryType.Information;
                        break;
                    case ELogLevel.eWarning:
                        etype = EventLogEntryType.Warning;
                        break;
                }

                var log = new EventLog(mLogName);
                log.Source = mSource;
                log.WriteEntry(inMessage, etype);
            }
            catch
            {
                //no status to report
            }
        }
    }
}
