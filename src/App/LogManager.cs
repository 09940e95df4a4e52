/*
 * Runs a background loop that moves old .log files into a dated zip in the log folder, deletes the
 * originals and then sleeps until the next hour. The folder comes either from the logger's
 * LogsPath, read again on every pass, or from a fixed path. Shutdown sets Cancel, and the loop
 * tests it before each pass.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace HQ.App
{
    internal class LogManager : VALMEMEXThread
    {
        protected FileLogger mFileLogger = null;
        protected string mLogPath = null;
        protected int mDaysToKeep;

        public LogManager(ConnMgr inConnMgr, FileLogger inLogger, int inDaysToKeep = 7)
        {
            mFileLogger = inLogger;
            mDaysToKeep = inDaysToKeep;
            Setup(Run, inConnMgr, "Log Manager", null);
            Start();
        }

        public LogManager(ConnMgr inConnMgr, string inLogPath, int inDaysToKeep = 7)
        {
            mLogPath = inLogPath;
            mDaysToKeep = inDaysToKeep;
            Setup(Run, inConnMgr, "Log Manager", null);
            Start();
        }

        public void Shutdown()
        {
            Cancel = true;
        }

        /// <summary>
        /// Main thread body, check once an hour for log files that should be purged
        /// </summary>
        protected void Run()
        {
            while (!Cancel)
            {
                // With the default 7 days and today being the 10th, files last written at or
                // before midnight starting the 3rd are archived.
                DateTime dtCutoff = DateTime.Today.AddDays(-1 * mDaysToKeep);
                ZipArchive archive = null;

                DirectoryInfo di = new DirectoryInfo(
                    mFileLogger == null ? mLogPath : mFileLogger.LogsPath);
                if (!di.Exists)
                    di.Create();

                FileInfo[] fis = di.GetFiles("*.log");
                foreach(FileInfo fi in fis)
                {
                    if (fi.LastWriteTime <= dtCutoff)
                    {
                        // The zip is opened only once an old file is found, so a pass with nothing
                        // to purge creates no archive; if creating it throws, as when that day's
                        // zip already exists, it is reopened in Update mode.
                        if (archive == null)
                        {
                            try
                            {
                                archive = ZipFile.Open(string.Format("{0}\\Archived {1:yyyy-MM-dd}.zip", 
                                    di.FullName, DateTime.Now), ZipArchiveMode.Create);
                            }
                            catch
                            {
                                archive = ZipFile.Open(string.Format("{0}\\Archived {1:yyyy-MM-dd}.zip",
                                    di.FullName, DateTime.Now), ZipArchiveMode.Update);
                            }
                        }

                        // The file is deleted only after its entry has been added to the archive.
                        archive.CreateEntryFromFile(fi.FullName, fi.Name);
                        fi.Delete();
                    }
                }

                if (archive != null)
                    archive.Dispose();

                // Sleeps for the minutes left in the hour; at 14:25 that is 35 × 60,000 =
                // 2,100,000 ms.
                Wait(1 * 60 * 1000 * (60 - DateTime.Now.Minute));
            }
        }
    }
}
