/*
 * Shows log entries in a LogWindow, created either at construction or on first Show or qualifying
 * entry. Entries at or above the auto-open level bring the window up. When the user closes it, the
 * reference is cleared so a later Show or qualifying entry makes a new one. Username changes are
 * passed to an open window.
 */
using System;
using System.Net.Mail;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace HQ.App
{
	public class WindowLogger : Logger
	{
		//--------------------------------------------------------------------------
		#region Declarations and Constructors
		//--------------------------------------------------------------------------
		private LogWindow mWindow;
		private string mTitle;
		/// <summary>
		/// Level at or above which DoLog opens or raises the window.
		/// </summary>
		private ELogLevel mAutoOpenLevel;
		public WindowLogger(string inWindowTitle,bool inDelayWindow=false,ELogLevel inAutoShowLevel=ELogLevel.eWarning)
		{
			mTitle=inWindowTitle;
			mAutoOpenLevel=inAutoShowLevel;
			// With inDelayWindow true, no window exists until Show or a qualifying entry.
			if(!inDelayWindow)
				CreateWindow();
		}
		//--------------------------------------------------------------------------
		#endregion
		//--------------------------------------------------------------------------
		#region Close
		//--------------------------------------------------------------------------
		public override string Username
		{
			get
			{
				return(base.Username);
			}
			set
			{
				// The window title keeps the name it was built with, since the title is composed
				// only in CreateWindow.
				base.Username=value;
				if(mWindow!=null)
					mWindow.Username=value;
			}
		}
		public override void Close()
		{
			if(mWindow==null)
				return;
			mWindow.Close();
			mWindow=null;
		}
		//--------------------------------------------------------------------------
		#endregion
		//--------------------------------------------------------------------------
		#region Show
		//--------------------------------------------------------------------------
		public void Show()
		{
			if(mWindow==null)
			{
				// CreateWindow already shows the new window, so nothing more is needed here.
				CreateWindow();
				return;
			}
			mWindow.Show();
			mWindow.BringToFront();
		}
		public void Hide()
		{
			mWindow?.Hide();
		}
		public bool IsVisible
		{
			get
			{
				return(mWindow!=null && mWindow.Visible);
			}
		}
		//--------------------------------------------------------------------------
		delegate void CreateWindowDelegate();
		private void CreateWindow()
		{
			if (mWindow!=null) return;
			// From a non-UI thread, re-run CreateWindow on the active form's thread through
			// Invoke.
			if(Form.ActiveForm!=null && Form.ActiveForm.InvokeRequired)
			{
				CreateWindowDelegate lDelegate=new CreateWindowDelegate(CreateWindow);
				Form.ActiveForm.Invoke(lDelegate);
				return;
			}
			// If creation fails, mWindow stays null and logging continues without a window.
			try
			{
				mWindow=new LogWindow(mTitle+" ("+(Username ?? "unknown user")+")");
				mWindow.FormClosed+=MWindow_FormClosed;
				mWindow.Username=Username;
				mWindow.SMTPServer=mSMTPServer;
				mWindow.Show();
			}
			catch
			{
			}
		}
		/// <summary>
		/// Clearing the reference lets Show and DoLog build a fresh window after the user closes
		/// this one.
		/// </summary>
		private void MWindow_FormClosed(object sender, FormClosedEventArgs e)
		{
			mWindow=null;
		}
		//--------------------------------------------------------------------------
		#endregion
		//--------------------------------------------------------------------------
		#region Log
		//--------------------------------------------------------------------------
		protected override void DoLog(DateTime inTimestamp,string inThread,Logger.ELogLevel inLevel,string inMessage,object inContext)
		{
			if (inLevel>=mAutoOpenLevel) Show();
			// Below the auto-open level, an entry reaches only an already open window and is
			// otherwise dropped.
			mWindow?.AddEntry(inTimestamp,inThread,inLevel,inMessage);
		}
		//--------------------------------------------------------------------------
		#endregion
		//--------------------------------------------------------------------------
	}
}
