/*
 * Passes every level-and-message log call straight to another logger, skipping this instance's own
 * level, active and section handling, so DoLog is never reached.
 */
using System;

namespace HQ.App;

/// <summary>
///     Redirect logging to another logger.
/// </summary>
public class RedirectLogger(Logger inLogger) : Logger
{
    public override void Log(ELogLevel inLevel, string inMessage, object? inContext = null)
    {
        mOutputLogger.Log(inLevel, inMessage, inContext);
    }

    protected Logger mOutputLogger = inLogger;

    protected override void DoLog(DateTime inTimestamp, string? inThread, ELogLevel inLevel, string inMessage,
        object? inContext)
    {
    }
}
