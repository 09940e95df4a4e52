/*
 * Turns each logged message into a new bug report through HQ.DevSupport.Bugs, with the title given
 * at construction and the message as the description. It then attaches a note giving the executing
 * assembly's version and the logging thread.
 */
using System;
using System.IO;
using System.Reflection;

namespace HQ.App
{
	public class BugReportLogger : Logger
	{
		private ConnMgr mConnMgr;
		private string mReportTitle;
		public BugReportLogger(ConnMgr inConnMgr,string inReportTitle)
		{
			mConnMgr=inConnMgr;
			mReportTitle=inReportTitle;
		}
		protected override void  DoLog(DateTime inTimestamp, string inThread, Logger.ELogLevel inLevel, string inMessage,object inContext)
		{
			// Any exception from creating the report or adding the note is swallowed, so a failed
			// report never propagates out of DoLog.
			try
			{
				FileInfo lExe=new FileInfo(System.Windows.Forms.Application.ExecutablePath);
				Version lVersion=System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
				PrimaryKey lNewBugReportId=HQ.DevSupport.Bugs.CreateBugReport(mConnMgr,mReportTitle/*User entered title*/,inMessage/*Description*/);
				HQ.DevSupport.Bugs.AddNote(mConnMgr,lNewBugReportId,
					"By BugReportLogger\r\n"+
					"App Version: "+lVersion.ToString()+"\r\n"+
					"Thread: "+inThread,false);
			}
			catch
			{
			}
		}
	}
}
