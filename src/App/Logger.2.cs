/*
 * LogHolder keeps recent log entries in memory, drops old ones on a timer and can replay the
 * survivors to an IPlayback, oldest first. PruneLogs and Playback double-buffer: they swap in a
 * spare queue so that concurrent DoLog calls keep enqueuing. When done, they append whatever
 * arrived to the processed queue and swap back, so order is kept. LogAccumulator formats entries
 * into a text buffer and emails it as one message through SendErrorReportEmail. It sends on a
 * timer, when a count is reached or when an entry reaches ImmediateSend, but only once an entry
 * has reached MinimumForSend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
namespace HQ.App
{
	public class LogHolder : Logger
	{
		//--------------------------------------------------------------------------
		#region Declarations and Constructors
		//--------------------------------------------------------------------------
		protected int mTimeoutSeconds;
		protected System.Threading.Timer mTimer;
		/// <summary>
		/// Live queue that DoLog appends to; mEntries2 is the spare that takes new entries while
		/// PruneLogs or Playback works on the live one.
		/// </summary>
		protected Queue<LogEntry> mEntries;
		protected Queue<LogEntry> mEntries2;
		/// <summary>
		/// Serialises PruneLogs and Playback so only one of them swaps and merges the buffers at a
		/// time.
		/// </summary>
		private object mDoubleBufferLock=new object();
		protected class LogEntry
		{
			public DateTime TimeStamp { get; set; }
			public string Thread { get; set; }
			public Logger.ELogLevel LogLevel { get; set; }
			public string Message { get; set; }
			public object Context { get; set; }
		}

		/// <summary>
		/// An inPruneSeconds of 0 creates no timer, so entries are never pruned automatically.
		/// </summary>
		public LogHolder(int inTimeoutSeconds,int inPruneSeconds)
		{
			mTimeoutSeconds=inTimeoutSeconds;
			mEntries=new Queue<LogEntry>();
			mEntries2=new Queue<LogEntry>();
			this.SetPruneTime(inPruneSeconds);
		}
		public void SetPruneTime(int inSeconds)
		{
			if(inSeconds==0)
			{
				//No pruning -> Stop pruning
				this.Stop();
				return;
			}
			//This timer goes off and prunes the list.
			if(mTimer==null)
			{
				//Prune every inSeconds
				mTimer=new System.Threading.Timer(TimerCallBack_PruneLogs,null,inSeconds*1000,inSeconds*1000);
			}
			else
			{
				// Reschedules the existing timer rather than creating a second one.
				mTimer.Change(inSeconds*1000,inSeconds*1000);
			}
		}
		public void Stop()
		{
			if(mTimer!=null)
			{
				mTimer?.Change(-1,-1);  // stop the timer
				mTimer.Dispose();
				mTimer=null;
			}
		}
		//--------------------------------------------------------------------------
		#endregion
		//--------------------------------------------------------------------------
		#region Implementation of Log()
		//--------------------------------------------------------------------------
		protected override void DoLog(DateTime inTimestamp,string inThread,Logger.ELogLevel inLevel,string inMessage,object inContext)
		{
			LogEntry le=new LogEntry();
			le.TimeStamp=inTimestamp;
			le.Thread=inThread;
			le.LogLevel=inLevel;
			le.Message=inMessage;
			le.Context=inContext;
			// The queue object itself is the lock, which PruneLogs and Playback also take before
			// swapping or merging it.
			lock(mEntries)
			{
				mEntries.Enqueue(le);
			}
		}
		//--------------------------------------------------------------------------
		#endregion
		//--------------------------------------------------------------------------
		#region Automatic Logs Pruning
		//--------------------------------------------------------------------------
		protected void TimerCallBack_PruneLogs(object o)
		{
			PruneLogs();
		}
		public void PruneLogs()
		{
			LogEntry le;
			if(mEntries.Count==0)
				return;

			lock(mDoubleBufferLock)
			{
				// Cutoff instant: with a timeout of 300 at 10:05:00, entries stamped before
				// 10:00:00 are removed.
				DateTime mPruneTime=DateTime.Now.AddSeconds(-1 * mTimeoutSeconds);
				Queue<LogEntry> lEntries=mEntries;
				Queue<LogEntry> lEntries2=mEntries2;
				lock(lEntries)
				{
					lock(lEntries2)
					{
						// Swap roles so DoLog now writes into the spare queue while the old live
						// queue is trimmed.
						mEntries=lEntries2;
						mEntries2=lEntries;
					}
					while(lEntries.Count>0)
					{
						le=lEntries.Peek();
						// Entries are enqueued in arrival order, so the first one at or after the
						// cutoff ends the scan.
						if(le.TimeStamp >= mPruneTime)
							break; // List is ordered, we can stop.
						lEntries.Dequeue();
					}
					lock(lEntries2)
					{
						// Append entries that arrived during the trim behind the survivors, then
						// restore the original field roles.
						while(lEntries2.Count>0)
						{
							le=lEntries2.Dequeue();
							lEntries.Enqueue(le);
						}
						mEntries=lEntries;
						mEntries2=lEntries2;
					}
				}
			}
		}
		//--------------------------------------------------------------------------
		#endregion
		//--------------------------------------------------------------------------
		#region Player - replay logs messages to another logger
		//--------------------------------------------------------------------------
		public interface IPlayback
		{
			void StartPlayback(int inPlaybackEntriesCount);
			void LogPlayback(DateTime inTimestamp,string inThread,Logger.ELogLevel inLevel,string inMessage,object inContext);
			void StopPlayback();
		};
		/// <summary>
		/// Replays without removing anything; entries logged during playback go to the spare queue
		/// and are merged back afterwards, not replayed.
		/// </summary>
		public void Playback(IPlayback inLogger)
		{
			LogEntry le;
			if(mEntries.Count==0)
				return;

			lock(mDoubleBufferLock)
			{
				Queue<LogEntry> lEntries=mEntries;
				Queue<LogEntry> lEntries2=mEntries2;
				lock(lEntries)
				{
					lock(lEntries2)
					{
						mEntries=lEntries2;
						mEntries2=lEntries;
					};
					// Playback entries
					inLogger.StartPlayback(lEntries.Count);
					for(int i=0;i<lEntries.Count;i++)
					{
						le=lEntries.ElementAt(i);
						inLogger.LogPlayback(le.TimeStamp,le.Thread,le.LogLevel,le.Message,le.Context);
					}
					inLogger.StopPlayback();
					// Exchange buffers
					lock(lEntries2)
					{
						while(lEntries2.Count>0)
						{
							le=lEntries2.Dequeue();
							lEntries.Enqueue(le);
						}
						mEntries=lEntries;
						mEntries2=lEntries2;
					};
				}
			}
		}
		//--------------------------------------------------------------------------
		#endregion
		//--------------------------------------------------------------------------
	}
	public class LogAccumulator : Logger
	{
		/// <summary>
		/// Guards mBuffer, mCurCount and WillSend.
		/// </summary>
		protected object mLock=new object();
		protected string mTitle;
		protected System.Text.StringBuilder mBuffer;
		protected TimeSpan mPeriod;
		/// <summary>
		/// Number of buffered lines that forces a send regardless of the timer.
		/// </summary>
		protected int mMaxCount;
		protected int mCurCount;
		protected System.Threading.Timer mTimer;

		public LogAccumulator(string inTitle,TimeSpan inPeriod,int inMaxCount=int.MaxValue,DateTime? inFirstReport=null)
		{
			mTitle=inTitle ?? "Log Report (compilation)";
			mBuffer=new System.Text.StringBuilder();
			mPeriod=inPeriod;
			mMaxCount=inMaxCount;
			ImmediateSend=Logger.ELogLevel.eNone;
			// Lines below this level still accumulate but cannot trigger a send on their own; they
			// go out with the next qualifying batch.
			MinimumForSend=Logger.ELogLevel.eWarning;
			// Start timer
			if(mPeriod==TimeSpan.Zero)
				return;
			if(!inFirstReport.HasValue)
				inFirstReport=DateTime.Now+mPeriod;
			// With a one-hour period and no first report time, the first send is about 3600000 ms
			// away and repeats every 3600000 ms.
			int lFirstTimeout=(int)(inFirstReport.Value-DateTime.Now).TotalSeconds * 1000;
			int lTimeout=(int)mPeriod.TotalSeconds * 1000;
			mTimer=new System.Threading.Timer(TimerCallBack_SendLogs,null,lFirstTimeout,lTimeout);
		}
		public Logger.ELogLevel ImmediateSend {get;set;}
		public Logger.ELogLevel MinimumForSend {get;set;}
		/// <summary>
		/// Latches true once any entry reaches MinimumForSend and is cleared when a batch is sent.
		/// </summary>
		public bool WillSend {get;set;}
		protected void TimerCallBack_SendLogs(object o)
		{
			SendLogs();
		}
		protected override void DoLog(DateTime inTimestamp,string inThread,Logger.ELogLevel inLevel,string inMessage,object inContext)
		{
			string lLine=$"{inTimestamp.ToShortDateString()} {inTimestamp.ToShortTimeString()} {inLevel} {inThread} {inMessage}\r\n";
			lock(mLock)
			{
				WillSend=WillSend || (inLevel>=MinimumForSend);
				mCurCount++;
				mBuffer.Append(lLine);
				// SendLogs runs while mLock is held; C# locks are reentrant on the same thread, so
				// its own lock succeeds.
				if(mCurCount>=mMaxCount || inLevel>=ImmediateSend)
				{
					SendLogs();
				}
			}
		}
		public void SendLogs(string inTitle=null)
		{
			System.Text.StringBuilder lBuffer;
			lock(mLock)
			{
				// An empty or non-qualifying buffer is kept, so its lines go out with a later
				// batch.
				if(mCurCount==0 || !this.WillSend)
					return;
				WillSend=false;
				// Takes the buffer and starts a fresh one under the lock; when called from the
				// timer, the email is then sent outside the lock.
				lBuffer=mBuffer;
				mBuffer=new System.Text.StringBuilder();
				mCurCount=0;
			}
			string lMessage=$"Accumulated Logs:\r\n\r\n{lBuffer}";
			// inTitle replaces the stored title for this send only.
			SendErrorReportEmail(DateTime.Now,"",Logger.ELogLevel.eNone,inTitle ?? mTitle,lMessage,null);
		}
	}
}
