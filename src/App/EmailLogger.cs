/*
 * Sends each entry that passes the level filter as an error report email under a fixed title; by
 * default only warnings and above pass.
 */
using System;

namespace HQ.App;

public class EmailLogger : Logger
{
    private string mTitle;

    public EmailLogger(string inTitle, Logger.ELogLevel inLevel = Logger.ELogLevel.eWarning)
    {
        mTitle = inTitle;
        LogLevel = inLevel;
    }

    protected override void DoLog(DateTime inTimestamp, string? inThread, ELogLevel inLevel, string inMessage,
        object? inContext)
    {
        SendErrorReportEmail(inTimestamp, inThread, inLevel, mTitle, inMessage, inContext);
    }
}
