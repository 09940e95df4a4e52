/*
 * Writes each entry to System.Diagnostics.Trace as the time, the thread in brackets, the level and
 * the message, indented by the current section depth.
 */
using System;
using System.Diagnostics;

namespace HQ.App;

public class TraceLogger : Logger
{
    public TraceLogger()
    {
    }

    protected override void DoLog(DateTime inTimestamp, string? inThread, ELogLevel inLevel, string inMessage,
        object? inContext)
    {
        var str = string.Format("{0} [{1}] {2}: {3}", inTimestamp.ToShortTimeString(), inThread, GetLevel(inLevel),
                                inMessage);
        Trace.IndentLevel = Section;
        Trace.WriteLine(str);
    }
}
