/*
 * Wraps a Thread that runs a caller's delegate, either parameterless or taking an object, and
 * tracks whether it is running. It supports cooperative cancellation through the Cancel flag. Each
 * public constructor stores the delegate and creates the thread around RunThread or
 * RunThreadParam. Setup then names the thread, subscribes to MainForm.TerminationNotification and,
 * when there is an owner form, to its FormClosed event. Closing that form cancels the thread,
 * waits for it and unsubscribes. RunThread turns an uncaught exception into a bug report and, if
 * ExitOnError is set, a fatal message and Application.Exit. Wait, CancelWait and Cancel share a
 * lazily created semaphore, so a sleeping worker can be woken early.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace HQ
{
  class VALMEMEXThread : IDisposable
  {
    protected ConnMgr mConnMgr;

    protected Form mOwnerForm;

    /// <summary>
    /// Volatile because the worker writes these flags while other threads poll them, as in
    /// WaitForTermination.
    /// </summary>
    protected volatile bool mRunning = false;
    protected volatile bool mCancelThread = false;
    public bool ExitOnError { get; set; }

    protected ThreadStart mThreadStart;
    protected ParameterizedThreadStart mParamThreadStart;

    protected MainForm.TerminationNotificationType mTermProc;
    protected FormClosedEventHandler mFormClosedProc;

    protected Thread mThread = null;

    protected Semaphore mSemaphore;

    protected bool mUseObject = false;
    protected object mObject = null;

    /// <summary>
    /// For subclasses, which then call the Setup overload that takes a ThreadStart.
    /// </summary>
    protected VALMEMEXThread()
    {
    }

    public VALMEMEXThread(ThreadStart inTS, string inName, ConnMgr inConnMgr)
    {
      mThreadStart = inTS;
      mThread = new Thread(RunThread);

      Setup(inConnMgr, inName, null);
    }

    public VALMEMEXThread(ThreadStart inTS, string inName, ConnMgr inConnMgr, Form inOwnerForm)
    {
      mThreadStart = inTS;
      mThread = new Thread(RunThread);

      Setup(inConnMgr, inName, inOwnerForm);
    }

    public VALMEMEXThread(ThreadStart inTS, string inName, ConnMgr inConnMgr, Control inOwner)
    {
      mThreadStart = inTS;
      mThread = new Thread(RunThread);

      // FindForm returns null when the control is not on a form, and then no FormClosed handler is
      // attached.
      Setup(inConnMgr, inName, inOwner.FindForm());
    }

    public VALMEMEXThread(ParameterizedThreadStart inTS, string inName, ConnMgr inConnMgr)
    {
      mParamThreadStart = inTS;
      mThread = new Thread(RunThreadParam);

      Setup(inConnMgr, inName, null);
    }

    public VALMEMEXThread(ParameterizedThreadStart inTS, string inName, ConnMgr inConnMgr, Form inOwnerForm)
    {
      mParamThreadStart = inTS;
      mThread = new Thread(RunThreadParam);

      Setup(inConnMgr, inName, inOwnerForm);
    }

    public VALMEMEXThread(ParameterizedThreadStart inTS, string inName, ConnMgr inConnMgr, Control inOwner)
    {
      mParamThreadStart = inTS;
      mThread = new Thread(RunThreadParam);

      Setup(inConnMgr, inName, inOwner.FindForm());
    }

    protected void Setup(ThreadStart inTS, ConnMgr inConnMgr, string inName, Form inOwnerForm)
    {
      mThreadStart = inTS;
      mThread = new Thread(RunThread);

      Setup(inConnMgr, inName, inOwnerForm);
    }

    protected void Setup(ConnMgr inConnMgr, string inName, Form inOwnerForm)
    {
      mConnMgr = inConnMgr;

      // Defaults to true on every Setup, so callers change it only after construction.
      ExitOnError = true;
      mThread.Name = inName;

      mTermProc = new MainForm.TerminationNotificationType(MainForm_TerminationNotification);
      MainForm.TerminationNotification += mTermProc;

      mOwnerForm = inOwnerForm;

      if (mOwnerForm != null)
      {
        mFormClosedProc = new FormClosedEventHandler(mOwnerForm_FormClosed);
        mOwnerForm.FormClosed += mFormClosedProc;
      }
    }

    public void Dispose()
    {
      if (mSemaphore != null)
      {
        mSemaphore.Close();
        mSemaphore = null;
      }

      MainForm.TerminationNotification -= mTermProc;

      if (mOwnerForm != null)
      {
        mOwnerForm.FormClosed -= mFormClosedProc;
      }
    }

    public Thread Thread
    {
      get { return (mThread); }
    }

    public bool IsRunning
    {
      get { return (mRunning); }
    }

    public virtual void Start()
    {
      Start(false, null);
    }

    public virtual void Start(object inObject)
    {
      Start(true, inObject);
    }

    protected virtual void Start(bool inUseObject, object inObject)
    {
      mUseObject = inUseObject;
      mObject = inObject;

      if (mUseObject)
      {
        mThread.Start(mObject);
      }
      else
      {
        mThread.Start();
      }

      MainForm.TerminationNotification -= mTermProc;
    }

    protected virtual void RunThreadParam(object inObject)
    {
      // True if Start(object) was used or a non-null object arrived.
      mUseObject = mUseObject || (inObject != null);
      mObject = inObject;

      RunThread();
    }

    protected virtual void RunThread()
    {
      mRunning = true;

      try
      {
        if (mParamThreadStart != null)
        {
          // The parameterized delegate wins if set. It gets mObject, which is null when started
          // through Start().
          mParamThreadStart(mObject);
        }
        else
        {
          mThreadStart();
        }
      }
      catch (Exception e)
      {
        // A throw while cancellation is pending is treated as the expected end: no bug report and
        // no dialog.
        if (mCancelThread == true)
        {
          mRunning = false;
          return;
        }

        if (mConnMgr != null)
          DevSupport.Bugs.CreateBugReport(mConnMgr, e);

        // Without ExitOnError the exception is only reported, if mConnMgr is set, and the thread
        // ends normally.
        if (ExitOnError == true)
        {
          MessageBox.Show(null, CTranslator.TranslateInternal(
              "s_AppTermThread",
              "An unrecoverable error has occurred.  HQ will now quit."
            ) + "\n\n" +
            e.Message + "\n\n" + e.StackTrace,
            CTranslator.TranslateInternal(
              "s_AppTermThreadTitle",
              "HQ - Fatal Error"
            ),
            MessageBoxButtons.OK,
            MessageBoxIcon.Information);

          Application.Exit();
        }
      }

      mRunning = false;
    }

    /// <summary>
    /// Runs on the form's UI thread, which may block there up to 10 seconds per thread while the
    /// worker winds down.
    /// </summary>
    private void mOwnerForm_FormClosed(object sender, FormClosedEventArgs e)
    {
      SafeThreadCancel(this);

      Dispose();
    }

    private void MainForm_TerminationNotification()
    {
      // With no owner form only the flag is set; nothing waits for the thread to finish.
      if (mOwnerForm == null)
      {
        Cancel = true;
        return;
      }

      SafeThreadCancel(this);
    }

    public bool Wait(int inMSTimeout)
    {
      if (mSemaphore == null)
      {
        // Starts unsignalled with a maximum of 1. WaitOne returns true when woken by Release and
        // false on timeout.
        mSemaphore = new Semaphore(0, 1);
      }

      return (mSemaphore.WaitOne(inMSTimeout, false));
    }

    public void CancelWait()
    {
      if (mSemaphore == null)
      {
        return;
      }

      try
      {
        // Release throws when the count is already 1; that is ignored, so repeated wakes are
        // harmless.
        mSemaphore.Release(1);
      }
      catch
      {
      }
    }

    public bool Cancel
    {
      get { return (mCancelThread); }
      set
      {
        // Only a change from false to true releases the semaphore, so setting true twice wakes a
        // waiter once.
        if (mCancelThread == value)
        {
          return;
        }

        mCancelThread = value;

        if ((mCancelThread == true) && (mSemaphore != null))
        {
          try
          {
            mSemaphore.Release(1);
          }
          catch
          {
          }
        }
      }
    }

    public void WaitForTermination()
    {
      // Bounded to 10 seconds; the method returns either way, so callers must check IsRunning to
      // know if the thread stopped.
      DateTime _ToExpire = DateTime.Now.AddSeconds(10);

      Cancel = true;

      while ((IsRunning == true) && (DateTime.Now < _ToExpire))
      {
        Thread.Yield();
      }
    }

    public static void SafeThreadCancel(params VALMEMEXThread[] inThreads)
    {
      if ((inThreads == null) || (inThreads.Length <= 0))
      {
        return;
      }

      // All threads are flagged before any wait, so they wind down in parallel rather than one
      // after another.
      foreach (VALMEMEXThread _T in inThreads)
      {
        if (_T != null)
        {
          _T.Cancel = true;
        }
      }

      foreach (VALMEMEXThread _T in inThreads)
      {
        if (_T != null)
        {
          _T.WaitForTermination();
        }
      }
    }
  }
}
