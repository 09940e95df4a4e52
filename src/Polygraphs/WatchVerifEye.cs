/*
 * Shows a small always-on-top window per test series that polls until the exam is scored, tracking
 * progress through the EState values. The static sWatchers list holds the open windows:
 * SetupWatcher reuses a window whose key matches, or creates, registers and shows a new one, and
 * FormClosing removes it again. A WinForms timer drives OnTimer, which steps the progress bar.
 * Once the bar is full, OnTimer stops the timer and runs one step of the state machine, loading
 * the test with GetHQTest, polling the queue with CheckConverus or reading the lock flags with
 * CheckHQ. It restarts the timer only while polling should continue. The ShowStatus overloads set
 * mState and the status label, and everything else calls them to do so.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HQ.Polygraphs
  {
    internal partial class WatchVerifEye : Form
      {
        //---------------------------------
        //  State information
        //---------------------------------
        private static List<WatchVerifEye> sWatchers = new List<WatchVerifEye>();
        /// <summary>
        /// Linear search using PrimaryKey's == operator; returns the first window for the key, or
        /// false with a null watcher when none is open.
        /// </summary>
        internal static Boolean GetCachedWatcher(PrimaryKey        inTestSeriesKey,
                                                 out WatchVerifEye outWatcher)
          {
            outWatcher = null;

            foreach (WatchVerifEye wve in sWatchers)
              {
                if (wve.mTestSeriesKey == inTestSeriesKey)
                  {
                    outWatcher = wve;
                    return true;
                  }
              }

            return false;
          }


        //-----------------------------------
        internal static void SetupWatcher(ConnMgr    inConnMgr,
                                          PrimaryKey inTestSeriesKey)
          {
            WatchVerifEye wve;
            if (GetCachedWatcher(inTestSeriesKey, out wve))
              {
                // We should bring it to the front.
                // We don't need to do anything else as Test Data should be current.
                wve.BringToFront();
              }
            else
              {
                wve = new WatchVerifEye(inConnMgr, inTestSeriesKey);
                // The window is added to sWatchers before it is shown, so a repeated call for the
                // same series finds it instead of opening a second one.
                sWatchers.Add(wve);
                wve.Show();
              }
          }

        //------------------------------
        internal static void SetupWatcher(ConnMgr inConnMgr, VerifEyeSupport.HQTest inTest)
          {
            WatchVerifEye wve;
            if (GetCachedWatcher(inTest.TestSeriesKey, out wve))
              {
                // We should bring it to the front.
                // We don't need to do anything else as Test Data should be current.
                wve.BringToFront();
              }
            else
              {
                // Passing the already loaded test lets GetHQTest return at once instead of reading
                // the test data again.
                wve = new WatchVerifEye(inConnMgr, inTest.TestSeriesKey, inTest);
                sWatchers.Add(wve);
                wve.Show();
              }
          }

        //-----------------------------------
        //  Instance functions
        //---------------------------------
        enum EState
          {
            /// <summary>
            /// Declaration order matters: GetHQTest and WatchVerifEye_Deactivate compare with &lt;,
            /// treating eComplete and eError, the last two values, as the finished states.
            /// </summary>
            eSetup = 0,   // In the process of setting up the watcher
            ePending,
            eConverus, // Waiting for Converus to score the exam
            eHQSetup, // Preparing to watch HQ scoring the exam
            eHQChecking, // Look for completion of AES scoring
            eComplete, // Complete
            eError // Error exit
          }
        //------------------------------
        ConnMgr mConnMgr;
        EState mState;
        VerifEyeSupport.HQTest mHQTest = null;
        PrimaryKey mTestSeriesKey = null;
        /// <summary>
        /// Both shortcuts are null until mHQTest has been loaded.
        /// </summary>
        VerifEyeSupport.VEQueuedTest QueuedTest => mHQTest?.QueuedTest;
        VerifEyeSupport.VECompletedTest CompletedTest => mHQTest?.CompletedTest;

        Tests.ELockStatus mStatus;

        System.Windows.Forms.Timer mTimer;
        /// <summary>
        /// With the designer's pb_Timer Maximum of 300 and the ProgressBar default Step of 10, the
        /// bar fills after 30 ticks, so at 1000 ms per tick polls are about 30 seconds apart.
        /// </summary>
        const int kTimerInterval = 1000;

        //-------------------------
        protected WatchVerifEye(ConnMgr    inConnMgr,
                                PrimaryKey inTestSeriesKey,
                                VerifEyeSupport.HQTest inHQTest = null)
          {
            InitializeComponent();
            mConnMgr = inConnMgr;
            mHQTest = inHQTest;
            // A key carried by the supplied test takes precedence over the parameter.
            mTestSeriesKey = mHQTest?.TestSeriesKey ?? inTestSeriesKey;

            // When a queued test is already known, the window starts in eConverus and skips the
            // loading step.
            ShowStatus(QueuedTest == null ? EState.eSetup : EState.eConverus);
            ShowName();

            if (mState == EState.eSetup)
              {
                //  If we are setting it up, set the progress bar to complete so we don't
                // pulsate when loading.
                pb_Timer.Value = pb_Timer.Maximum;
              }

            mTimer = new System.Windows.Forms.Timer();
            // A 1 ms interval makes the first tick arrive soon; only the eSetup branch of OnTimer
            // raises the interval to kTimerInterval.
            mTimer.Interval = 1;
            mTimer.Tick += OnTimer;
            mTimer.Start();
          }

        //-------------------------------
        private void ShowName()
          {
            string name = null;
            string template = null;
            // Names come from the queued test when one exists, otherwise from the completed test.
            // Empty results leave the labels unchanged.
            if (QueuedTest != null)
              {
                if (QueuedTest.Subject != null)
                  {
                    name = QueuedTest.Subject.subjectName;
                  }
                if (QueuedTest.ExamTemplate != null)
                  {
                    template = QueuedTest.ExamTemplate.examName;
                  }
              }
            else if (CompletedTest != null)
              {
                if (CompletedTest.Subject != null)
                  {
                    name = CompletedTest.Subject.subjectName;
                  }
                if (CompletedTest.ExamTemplate != null)
                  {
                    template = mHQTest.CompletedTest.ExamTemplate.examName;
                  }
              }

            if (!string.IsNullOrEmpty(name))
              {
                l_Examinee.Text = name;
                // Each call with a non-empty name appends it to the window title.
                this.Text += " - " + name;
              }

            if (!string.IsNullOrEmpty(template))
              {
                l_ExamType.Text = template;
              }
          }
        //-------------------------------
        private void ShowError(string inMessage)
          {
            ShowStatus(inMessage, EState.eError);
          }

        //-------------------------------
        private void ShowStatus(string inMessage)
          {
            ShowStatus(inMessage: inMessage, inStatus: null);
          }
        //-------------------------------
        private void ShowStatus(EState? inStatus)
          {
            ShowStatus(inStatus: inStatus, inMessage: null);
          }

        //-------------------------------
        private void ShowStatus(string  inMessage = null,
                                EState? inStatus = null)
          {
            // A null inStatus keeps the current state. ShowStatus called with only a message, or
            // with nothing, therefore just refreshes the label for mState.
            if (inStatus != null)
              mState = (EState)inStatus;

            // eHQChecking has no case, so entering it leaves the colour and text set for eHQSetup,
            // which OnTimer always passes through first.
            switch (mState)
              {
                case EState.eSetup:
                  {
                    l_Status.ForeColor = System.Drawing.Color.Black;
                    inMessage ??= "Loading test data...";
                    break;
                  }
                case EState.ePending:
                  {
                    l_Status.ForeColor = System.Drawing.Color.DarkGreen;
                    inMessage ??= "Waiting for test creation...";
                    break;
                  }
                case EState.eConverus:
                  {
                    l_Status.ForeColor = System.Drawing.Color.DarkBlue;
                    // In eConverus the default text is the queued test's StatusCodeString, so
                    // calling ShowStatus() on each poll shows the latest queue status.
                    inMessage ??= QueuedTest?.StatusCodeString;
                    break;
                  }
                case EState.eHQSetup:
                  {
                    l_Status.ForeColor = System.Drawing.Color.Blue;
                    inMessage ??= "Waiting for AES scoring...";
                    break;
                  }
                case EState.eComplete:
                  {
                    l_Status.ForeColor = System.Drawing.Color.DarkGreen;
                    pb_Complete.Visible = true;
                    pb_Error.Visible = false;
                    inMessage ??= "Complete";
                    this.BackColor = System.Drawing.Color.FromArgb(240, 255, 240);
                    this.BringToFront();
                    break;
                  }
                case EState.eError:
                  {
                    l_Status.ForeColor = System.Drawing.Color.Red;
                    pb_Error.Visible = true;
                    pb_Complete.Visible = false;
                    inMessage ??= "Error";
                    this.BackColor = System.Drawing.Color.FromArgb(255, 240, 240);
                    this.BringToFront();
                    break;
                  }
              }

            // A null message leaves the previous label text in place. This happens when a state
            // has no default text or when StatusCodeString is null.
            if (inMessage != null)
              {
                l_Status.Text = inMessage;
              }
          }

        //--------------------------------
        private async Task<Boolean> GetHQTest()
          {
            // A test supplied to the constructor is used as it is, so none of the validity checks
            // below run for it.
            if (mHQTest != null)
              {
                return true;
              }

            if (mTestSeriesKey == null)
              {
                ShowError("Internal error - no test specified.");
                return false;
              }

            mHQTest = new VerifEyeSupport.HQTest(mConnMgr, mTestSeriesKey);
            await mHQTest.GetTestData();

            // Only the first matching condition is reported. A valid test that is queued,
            // completed, or past pre-test and not yet scored leaves mState unchanged.
            if (!mHQTest.IsValidVerifEyeTest)
              {
                ShowError("The selected exam is not a valid VerifEye test.");
              }              
            else if (QueuedTest == null
                  && CompletedTest == null
                  && (mHQTest.Status & Tests.ELockStatus.ePretestComplete) == 0)
              {
                ShowError("The selected exam is not queued. Complete Pre-Test first.");
              }
            else if ((mHQTest.Status & Tests.ELockStatus.eExamComplete) != 0)
              {
                ShowStatus("Complete - The exam has already been scored", EState.eComplete);
              }

            ShowName();

            // Returns false once an error or completion has been shown, which tells OnTimer to
            // stop polling.
            return mState < EState.eComplete;
          }

        //--------------------------------
        private async void OnTimer(object sender, EventArgs e)
          {
            pb_Timer.PerformStep();
            // Ticks only step the bar until it reaches Maximum; the state work runs once per full
            // bar.
            if (pb_Timer.Value < pb_Timer.Maximum)
              {
                return; // not ready to do anything
              }

            // At completion get ready to raise the event
            mTimer.Stop();
            // The timer is stopped before the awaits below, so further ticks cannot start another
            // pass while this one waits. cont decides whether the timer is restarted.
            bool cont = false;
            switch (mState)
              {
                case EState.eSetup:
                  {
                    mTimer.Interval = kTimerInterval;
                    // If GetHQTest succeeds but neither queued nor completed data exists, the
                    // window waits in ePending. cont stays true, so polling goes on.
                    cont = await GetHQTest();
                    if (!cont)
                      {
                        break;
                      }
                    else if (QueuedTest == null && CompletedTest == null)
                      {
                        ShowStatus(EState.ePending);
                        break;
                      }

                    ShowStatus(QueuedTest == null ? EState.eHQSetup : EState.eConverus);

                    // goto case runs the next state's check in the same tick instead of waiting
                    // for another full bar.
                    if (mState != EState.eHQSetup)
                      {
                        goto case EState.eConverus;
                      }
                    goto case EState.eHQSetup;
                  }
                  
                case EState.ePending:
                  {
                    // ePending always keeps polling; a state change found here takes effect on the
                    // next tick.
                    cont = true;
                    if (await CheckConverus())
                      {
                        ShowStatus(EState.eConverus);
                      }
                    else if (CompletedTest != null)
                      {
                        ShowStatus(EState.eHQSetup);
                      }
                    break;
                  }

                case EState.eConverus:
                  {
                    // While the test is still queued, the label is refreshed and polling
                    // continues. Once it leaves the queue, control moves straight on to the lock
                    // flags in the same tick.
                    cont = await CheckConverus();
                    if (!cont)
                      {
                        ShowStatus(EState.eHQSetup);
                      }
                    else
                      {
                        ShowStatus();
                        break;
                      }
                    goto case EState.eHQSetup;
                  }

                case EState.eHQSetup:
                  {
                    ShowStatus(EState.eHQChecking);
                    goto case EState.eHQChecking;
                  }

                case EState.eHQChecking:
                  {
                    cont = await CheckHQ();
                    // CheckHQ returns false both on completion and after showing an error, so the
                    // error state is checked before the window is marked complete.
                    if (!cont && mState != EState.eError)
                      {
                        ShowStatus(EState.eComplete);
                      }
                    break;
                  }

                case EState.eComplete:
                case EState.eError:
                  {
                    cont = false;
                    break;
                  }
              }

            // When polling stops, the bar is hidden and only the icon for the final state stays
            // visible.
            if (cont)
              {
                pb_Timer.Value = 0;
                mTimer.Start();
              }
            else
              {
                pb_Timer.Visible = false;
                pb_Complete.Visible = mState == EState.eComplete;
                pb_Error.Visible = mState == EState.eError;
              }
          }

        //----------------------------------
        private async Task<Boolean> CheckConverus()
          {
            // The third argument is true when the current queued test has no Subject yet.
            VerifEyeSupport.VEQueuedTest qt = await VerifEyeSupport.VEQueuedTest.Get(mConnMgr, mTestSeriesKey, QueuedTest?.Subject == null);
            Boolean needSetup = QueuedTest?.Subject == null;
            if (QueuedTest != null && qt != null)
              {
                // Subject and ExamTemplate from the previous result fill any gaps in the new one.
                // The displayed name and exam type therefore survive a refresh that returns them
                // empty.
                qt.Subject ??= QueuedTest.Subject;
                qt.ExamTemplate ??= QueuedTest.ExamTemplate;
              }

            // The result replaces the stored queued test even when it is null. The return value
            // reports whether a queued test now exists.
            mHQTest.QueuedTest = qt;
            if (needSetup)
            {
              ShowName();
                }
            return QueuedTest != null;
          }

        //----------------------------------
        private async Task<Boolean> CheckHQ()
          {
            string sql = "SELECT Locked FROM testseries WHERE " + PrimaryKey.WhereClause;
            Query q = new Query(mConnMgr, sql, "testseries");
            mTestSeriesKey.AddWhereParms(q);

            DataTable tbl = await q.RunAsync();
            q.Close();

            if (tbl.Rows.Count == 0)
              {
                ShowError("Internal error - test not found");
                return false;
              }

            // Locked is unboxed as long before narrowing to int, so the column must come back as a
            // 64-bit integer or the cast throws.
            mStatus = (Tests.ELockStatus)(int)(long)tbl.Rows[0]["Locked"];

            // True while the eExamComplete flag is clear, meaning polling should continue.
            return (mStatus & Tests.ELockStatus.eExamComplete) == 0;
          }

        //------------------------------
        private void WatchVerifEye_FormClosing(object sender, FormClosingEventArgs e)
          {
            mTimer.Stop();
            // Removing the window lets a later SetupWatcher call for the same series create a new
            // window instead of returning this closed one.
            sWatchers.Remove(this);

          }

        //-------------------------------
        private void WatchVerifEye_Activated(object sender, EventArgs e)
          {
            try
              {
                this.Opacity = 1.0;
              }
            catch { }
          }

        private void WatchVerifEye_Deactivate(object sender, EventArgs e)
          {
            // Finished windows keep full opacity when deactivated, while running ones fade
            // slightly. Any exception from setting Opacity is ignored.
            if (mState < EState.eComplete)
              {
                try
                  {
                    this.Opacity = 0.9;
                  }
                catch { }
              }
          }

      }
  }
