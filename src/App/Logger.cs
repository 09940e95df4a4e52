/*
 * Base class for the loggers. It filters by level and by an Active flag, indents messages by
 * section depth and counts errors, then hands the finished text to the subclass's DoLog. The
 * debug, warning and error helpers and the exception overloads all funnel into Log(level,
 * message). The process-wide logger lives in gLogger and starts as a discard-all instance. Helpers
 * for appending to daily files and sending error report emails are shared with subclasses such as
 * the file and email loggers.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Threading;

namespace HQ.App;

public abstract class Logger
{
    public enum ELogLevel
    {
        eAll,
        eDebug,
        eGeneral,
        eWarning,
        eError,
        eFatal,
        eNone
    }

    /// <summary>
    /// Callers log through this static field, so replacing it redirects logging everywhere; until
    /// then, every entry is discarded.
    /// </summary>
    public static Logger gLogger = new NullLogger();

    public virtual ELogLevel LogLevel { get; set; }
    public int Errors { get; set; }
    protected bool IndentSections { get; set; }
    protected int Section { get; set; }
    /// <summary>
    /// These mail defaults are used until SetEmailOptions or LoadDefaultEmailOptions replaces them.
    /// </summary>
    protected string mSMTPServer = "mail.company.example";
    protected string mMailFromAddress = "it@company.example";
    protected string mMailToAddress = "it@company.example";

    public virtual bool Active { get; set; }

    public Logger()
    {
        LogLevel = ELogLevel.eAll;
        IndentSections = true;
        Active = true;
    }

    protected static bool IsWindows()
    {
        return Environment.OSVersion.Platform == PlatformID.Win32NT;
    }

    public virtual void StartSection()
    {
        Section++;
    }

    public virtual void StopSection()
    {
        Section--;
        if (Section < 0) Section = 0;
    }

    public virtual void ResetSection()
    {
        Section = 0;
    }

    public virtual string Username { get; set; }

    /// <summary>
    /// An inner exception adds its message and stack trace after a separator. Only one level of
    /// nesting is written, and a null exception leaves its message and trace lines empty.
    /// </summary>
    public virtual void Log(ELogLevel inLevel, Exception inErr, string inMessage, object? inContext = null)
    {
        if (inErr?.InnerException != null)
        {
            Log(inLevel,
                string.Format("{0}\r\n{1}\r\n\r\n{2}\r\n\r\n---INNER EXCEPTION---\r\n{3}\r\n\r\n{4}", inMessage,
                              inErr.Message, inErr.StackTrace, inErr.InnerException.Message,
                              inErr.InnerException.StackTrace), inContext);
        }
        else
        {
            Log(inLevel, string.Format("{0}\r\n{1}\r\n\r\n{2}", inMessage, inErr?.Message, inErr?.StackTrace), inContext);
        }
    }

    public virtual void Log(ELogLevel inLevel, string inMessage, object? inContext = null)
    {
        if (!Active) return;
        // A level is kept when it is at or above LogLevel. With LogLevel at eWarning, eGeneral is
        // dropped while eError passes; eNone as LogLevel drops everything below it.
        if (LogLevel > inLevel) return;
        var lMessage = inMessage;
        // Each section level adds four spaces. Section 2 prefixes eight spaces from the table, and
        // section 6 builds twenty-four in the loop.
        if (IndentSections && Section > 0)
        {
            lMessage = "";
            // Slot 0 is never read because this branch requires Section above zero.
            string[] spaces = [null, "    ", "        ", "            ", "                "];
            if (Section < spaces.Length)
            {
                lMessage = spaces[Section];
            }
            else
            {
                for (var i = 0; i < Section; i++)
                    lMessage += "    ";
            }

            lMessage += inMessage;
        }

        // Only eError entries that got past the filters are counted; eFatal is not counted.
        if (inLevel == ELogLevel.eError)
            Errors++;
        // Thread.Name is null for unnamed threads, so DoLog implementations receive a possibly
        // null thread.
        DoLog(DateTime.Now, Thread.CurrentThread.Name, inLevel, lMessage, inContext);
    }

    public virtual void Log(string inMessage, object? inContext = null)
    {
        Log(ELogLevel.eGeneral, inMessage, inContext);
    }

    public virtual void Log(Exception inErr, string inMessage, object? inContext = null)
    {
        Log(ELogLevel.eGeneral, inErr, inMessage, inContext);
    }

    public virtual void Debug(string inMessage, object? inContext = null)
    {
        Log(ELogLevel.eDebug, inMessage, inContext);
    }

    public virtual void Debug(Exception inErr, string inMessage, object? inContext = null)
    {
        Log(ELogLevel.eDebug, inErr, inMessage, inContext);
    }

    public virtual void Warning(string inMessage, object? inContext = null)
    {
        Log(ELogLevel.eWarning, inMessage, inContext);
    }

    public virtual void Warning(Exception inErr, string inMessage, object? inContext = null)
    {
        // Unlike the other exception overloads, this one formats the text itself and leaves out
        // any inner exception.
        Log(ELogLevel.eWarning, string.Format("{0}\r\n{1}\r\n\r\n{2}", inMessage, inErr?.Message, inErr?.StackTrace),
            inContext);
    }

    public virtual void Error(string inMessage, object? inContext = null)
    {
        Log(ELogLevel.eError, inMessage, inContext);
    }

    public virtual void Error(Exception inErr, string inMessage, object? inContext = null)
    {
        Log(ELogLevel.eError, inErr, inMessage, inContext);
    }

    /// <summary>
    /// Each byte is written in hex with no padding or separator. The bytes 0x0A and 0xFF give
    /// "AFF", so byte boundaries cannot be recovered.
    /// </summary>
    public virtual void Debug(string inMessage, byte[] inBytes)
    {
        var sb = new System.Text.StringBuilder(inMessage);
        sb.AppendFormat(" - {0} Bytes: ", inBytes.Length);
        foreach (var b in inBytes)
            sb.AppendFormat("{0:X}", b);
        Debug(sb.ToString());
    }

    protected abstract void DoLog(DateTime inTimestamp, string? inThread, ELogLevel inLevel, string inMessage,
        object? inContext);

    /// <summary>
    /// The base returns the same instance, so every thread shares one logger unless a subclass
    /// overrides this.
    /// </summary>
    public virtual Logger GetThreadLogger(string inName)
    {
        return this;
    }

    public virtual void Close()
    {
    }

    public virtual string GetLevel(ELogLevel inLevel)
    {
        return inLevel switch
        {
            ELogLevel.eAll => "All Levels",
            ELogLevel.eDebug => "Debug",
            ELogLevel.eGeneral => "Info",
            ELogLevel.eWarning => "Warning",
            ELogLevel.eError => "Error",
            ELogLevel.eFatal => "Fatal",
            ELogLevel.eNone => "No Levels",
            _ => "<Unknown>"
        };
    }

    public virtual void LogToFile(string? inPrefix, DateTime inTimestamp, string? inThread, ELogLevel inLevel,
        string inMessage, object? inContext = null)
    {
        try
        {
            var str = $"{inTimestamp.ToString("HH:mm:ss.ff")} {GetLevel(inLevel)}  {inMessage}";
            // The path is relative to the current directory. Prefix "App" and thread "Worker" give
            // "App yyyy-MM-dd Worker.log" in the Logs folder.
            var path = $".\\Logs\\{(inPrefix ?? "")}{(inPrefix == null ? "" : " ")}{DateTime.Today:yyyy-MM-dd}{(inThread == null ? "" : " ")}{(inThread ?? "")}.log";
            lock (this)
            {
                // The file is opened and closed on every call, and the lock keeps two writers in
                // one instance from clashing.
                var writer = new StreamWriter(path, true);
                writer.WriteLine(str);
                writer.Close();
            }
        }
        catch
        {
            //this is all there is
        }
    }

    public virtual void LoadDefaultEmailOptions(ConnMgr inConnMgr)
    {
        // Without a connection or a login name, the current mail settings stay as they are. Each
        // value falls back to the present field when the server has none.
        if (inConnMgr == null || string.IsNullOrEmpty(inConnMgr.LoginName))
            return;
        SetEmailOptions(
            inConnMgr.GetServerValue("MAIL_SMTPServer", mSMTPServer, false),
            inConnMgr.GetServerValue("MAIL_Username", mMailFromAddress, false),
            inConnMgr.GetServerValue("MAIL_ReportTo", mMailToAddress, false));
    }

    public virtual void SetEmailOptions(string inSMTPServer, string inFrom, string inTo)
    {
        mSMTPServer = inSMTPServer;
        mMailFromAddress = inFrom;
        mMailToAddress = inTo;
    }

    public virtual void SendErrorReportEmail(DateTime inTimestamp, string? inThread, ELogLevel inLevel,
        string inTitle, string inMessage, object? inContext = null)
    {
        try
        {
            var client = new SmtpClient(mSMTPServer);
            // The thread name, placeholder 3, comes first, followed by the time, level and
            // message.
            const string template = "An error has occurred while processing:\r\n\r\n{3}\r\n{0} {1}  {2}";
            var str = string.Format(template, inTimestamp.ToString("HH:mm:ss.ff"), GetLevel(inLevel), inMessage,
                                    inThread);
            if (Username != null)
                str = "User: " + Username + "\r\n\r\n" + str;
            // SendAsync returns without waiting for delivery, so the catch only covers failures
            // raised while starting the send.
            client.SendAsync(mMailFromAddress, mMailToAddress, inTitle, str, null);
        }
        catch
        {
            //this is all there is
        }
    }
}
