/*
 * Fans each log call out to a list of child loggers, guarding the list with a lock, so one entry
 * reaches several destinations. Each child applies its own level, active flag and indentation. An
 * exception from one child is swallowed so the others still receive the entry.
 */
using System;
using System.Collections.Generic;

namespace HQ.App;

/// <summary>
///     Allow multiple output loggers.
/// </summary>
public class MultiLogger : Logger
{
    public override string Username
    {
        get => base.Username;
        set
        {
            base.Username = value;
            foreach (var log in mOutputLoggers)
                log.Username = value;
        }
    }

    public MultiLogger()
    {
        mOutputLoggers = [];
    }

    public override void SetEmailOptions(string inSMTPServer, string inFrom, string inTo)
    {
        lock (mOutputLoggers)
        {
            foreach (var l in mOutputLoggers)
            {
                try
                {
                    l.SetEmailOptions(inSMTPServer, inFrom, inTo);
                }
                catch
                {
                }
            }
        }
    }

    public void AddOutputLogger(Logger inLogger)
    {
        lock (mOutputLoggers)
        {
            mOutputLoggers.Add(inLogger);
        }

        // The current username and this instance's mail fields are copied to the new child. The
        // SetEmailOptions override here only forwards to existing children, so those fields keep
        // their initial values.
        inLogger.Username = Username;
        inLogger.SetEmailOptions(mSMTPServer, mMailFromAddress, mMailToAddress);
    }

    public void RemoveOutputLogger(Logger inLogger)
    {
        lock (mOutputLoggers)
        {
            mOutputLoggers.Remove(inLogger);
        }
    }

    /// <summary>
    /// Every base helper routes through this override, so this instance's own level, Active flag
    /// and section never filter anything.
    /// </summary>
    public override void Log(ELogLevel inLevel, string inMessage, object? inContext = null)
    {
        lock (mOutputLoggers)
        {
            foreach (var l in mOutputLoggers)
            {
                try
                {
                    l.Log(inLevel, inMessage, inContext);
                }
                catch
                {
                }
            }
        }
    }

    protected List<Logger> mOutputLoggers;

    /// <summary>
    /// DoLog is never reached, because Log no longer calls it.
    /// </summary>
    protected override void DoLog(DateTime inTimestamp, string? inThread, ELogLevel inLevel, string inMessage,
        object? inContext)
    {
    }
}
