/*
 * Appends log entries to a text file under a per-application logs folder. The writer is closed and
 * reopened when the calendar day changes, so each day gets its own file. The thread name goes into
 * each line, or into the file name instead when UseThreadAsName is set. One writer stays open
 * between calls, and all access to it is serialized by locking the instance.
 */
using System;
using System.IO;

namespace HQ.App;

/// <summary>
///     Logs to a file.
///     Starts a new log file each day.
/// </summary>
public class FileLogger : Logger
{
    public FileLogger(string inPrefix, string inAppName, bool inUseThreadAsName = true)
    {
        mUseThreadAsName = inUseThreadAsName;
        mPrefix = inPrefix;
        // Assigning through the property, not the field, creates the directory straight away.
        LogsPath = @"C:\Logs\" + inAppName;
    }

    public bool UseThreadAsName
    {
        get => mUseThreadAsName;
        set => mUseThreadAsName = value;
    }

    public string LogsPath
    {
        get => mPath;
        set
        {
            mPath = value;
            Directory.CreateDirectory(mPath);
        }
    }

    protected override void DoLog(DateTime inTimestamp, string inThread, ELogLevel inLevel, string inMessage,
        object? inContext)
    {
        LogToFile(mPrefix, inTimestamp, inThread, inLevel, inMessage, inContext);
    }

    public override void LogToFile(string? inPrefix, DateTime inTimestamp, string inThread, ELogLevel inLevel,
        string inMessage, object? inContext = null)
    {
        try
        {
            // With UseThreadAsName off, a line reads like
            // "Worker<tab>14:03:07.25<tab>Info<tab>message". With it on, the thread name and its
            // tab are dropped from the line.
            var logMessage = string.Format("{0}{1}{2}\t{3}\t{4}",
                                           mUseThreadAsName ? "" : inThread, mUseThreadAsName ? "" : "\t",
                                           inTimestamp.ToString("HH:mm:ss.ff"), GetLevel(inLevel), inMessage);

            lock (this)
            {
                // A change of date closes the open writer, so the block below opens a file stamped
                // with the new date.
                if (mLogWriter != null && mCurrentDate != DateTime.Today)
                {
                    mLogWriter.Close();
                    mLogWriter = null;
                }

                if (mLogWriter == null)
                {
                    mCurrentDate = DateTime.Today;
                    // For prefix "App" and thread "Worker" with UseThreadAsName on, the name is
                    // "App yyyy-MM-dd Worker.log". The file is opened for append, so a restart on
                    // the same day continues the existing file.
                    var filePath = string.Format("{0}\\{1}{2}{3:yyyy-MM-dd}{4}{5}.log",
                                                 mPath, inPrefix == null ? "" : inPrefix, inPrefix == null ? "" : " ",
                                                 mCurrentDate, mUseThreadAsName && inThread != null ? " " : "",
                                                 mUseThreadAsName && inThread != null ? inThread : "");
                    mLogWriter = new StreamWriter(filePath, true);
                }

                mLogWriter.WriteLine(logMessage);
                mLogWriter.Flush();
            }
        }
        catch
        {
            //this is all there is
        }
    }

    private string mPrefix;
    private string mPath;

    private DateTime mCurrentDate;
    private bool mUseThreadAsName;
    private StreamWriter? mLogWriter;
}
