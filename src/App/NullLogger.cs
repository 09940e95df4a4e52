using System;

namespace HQ.App;

/// <summary>
///     Disgards all logging requests
/// </summary>
public class NullLogger : Logger
{
    /// <summary>
    /// Does nothing, so the base class still does filtering and error counting but produces no
    /// output.
    /// </summary>
    protected override void DoLog(DateTime inTimestamp, string? inThread, ELogLevel inLevel, string inMessage,
        object? inContext)
    {
    }
}
