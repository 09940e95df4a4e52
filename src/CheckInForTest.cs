/*
 * Runs the check-in dialog for one test series. The constructor starts four startup tasks that
 * share the mStartupTasks list: loading the record, checking the approval date, counting
 * unanswered questions and setting up the release-form button. On their normal paths these tasks
 * call CheckStartupTasks, and the Check-In button is enabled once every listed task has completed.
 * An ID file can arrive through the folder watcher or the image dialog; LoadFile hands it to a
 * background thread that waits until the file can be opened exclusively, then LoadFileIntoBrowser
 * shows it on the UI thread as a PDF or an image. Check-In runs the photo, ID, payment and license
 * checks, then after a one-second timer DoActualSave commits the new lock status and stores the ID
 * file as a document.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using HQ.ActionSys;
using static HQ.ActionSys.ActionProcessor;

namespace HQ
{
    public partial class CheckInForTest : Form
    {
        /// <summary>
        /// Setting name for the document type given to the saved ID file. DoActualSave reads it
        /// with GetServerValue, and the options dialog receives it as well.
        /// </summary>
        public static string kCheckInDocTypeKey = "TestCheckInDocType";
        /// <summary>
        /// Local setting name for the folder the ID watcher observes. DoSetupFileWatcher and
        /// tb_Options_Click read it with ReadLocalSetting.
        /// </summary>
        public static string kIDScanPathKey = "TestIDScanPath";

        //This handles starting up the check-in form. If other tasks are asynchronously run
        //to support the startup of this form, they should be added into this list,
        //as they'll be checked for completion as they finish before the task is set as
        //"complete" and moved the form along with showing the save button.
        private List<Task> mStartupTasks = new List<Task>();

        /// <summary>
        /// inSkipWarning is passed to LoadData and suppresses the "already checked-in" message.
        /// inDefaultExaminer is only applied when no examiner key is set yet. inTestItem is
        /// optional: VerifyQuestionnaire skips its check when it is null, but b_Payment_Click
        /// dereferences it when no payment exists yet.
        /// </summary>
        public CheckInForTest(ConnMgr inConnMgr, PrimaryKey inTestSeriesKey, PrimaryKey inEmployeeKey, PrimaryKey? inDefaultExaminer = null, PolygraphDetail.TestItem? inTestItem = null, bool inSkipWarning = false)
        {
            // Must run first, because every line below uses controls that InitializeComponent
            // creates.
            InitializeComponent();          
            // This is a second FormClosed handler; the designer already wires
            // CheckInForTest_FormClosed. Clearing mSettingFile on close ends the wait loop in
            // DoLoadFile.
            FormClosed += CheckInForTest_FormClosed1;
            // PDF viewer errors are only logged. On success, DocumentLoaded hides the filename
            // placeholder label.
            pb_PDF.ErrorOccurred += Pb_PDF_ErrorOccurred;
            pb_PDF.DocumentLoaded += Pb_PDF_DocumentLoaded;

            // Points the viewer at the user's local application-data folder. The trailing
            // separator is kept on the path.
            pb_PDF.ReferencePath = $"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}{Path.DirectorySeparatorChar}";

            // Appends today's date, in the current culture's short format, to the designer's
            // default text "ID Presented ". That text becomes the Descr of the saved ID document.
            t_FileDescr.Text += DateTime.Today.ToShortDateString();
            mConnMgr = inConnMgr;
            mTestSeriesKey = inTestSeriesKey;
            mEmployeeKey = inEmployeeKey;
            mTestItem = inTestItem;

            //Disable the save button until the tasks are run.
            b_Save.Enabled = false;

            #region Startup Tasks
            
            // Each task runs synchronously until its first await and then continues on the form's
            // synchronization context. The four tasks therefore interleave on the UI thread rather
            // than running in parallel.
            mStartupTasks.Add(LoadData(inSkipWarning));
            // CheckDates can disable the Check-In button again and show an error after its date
            // comparison.
            mStartupTasks.Add(CheckDates());
            mStartupTasks.Add(VerifyQuestionnaire());
            mStartupTasks.Add(SetupRFButton());
            #endregion
            
            // At this point LoadData has only run up to its first await. SetExaminer selects an
            // item only if one with the same key is already in lv_Examiners.
            if ((inDefaultExaminer != null)&&(mExaminerKey == null))
            {
                SetExaminer(inDefaultExaminer);
            }
        }

        //Created so that any task added to the startup task list can check if it's the last task before
        //the form is allowed to be placed in front of the end-user.
        private void CheckStartupTasks()
        {
            // The lock and the completion scan run on a separate task so that no UI-thread caller
            // waits on the lock. It waits for the startup tasks, the caller's own too (it ends
            // just after this call), so the last one to end still finds them all complete.
            Task[] aTasks;
            lock (mStartupTasks) aTasks = mStartupTasks.ToArray();
            // ContinueWith without options also runs when a task faults. A faulted task counts as
            // IsCompleted in DoCheckStartupTasks, so a startup task that throws does not keep the
            // button disabled.
            Task.WhenAll(aTasks).ContinueWith(t => DoCheckStartupTasks());
        }

        /// <summary>
        /// Several continuations can reach this method. The lock and the Clear below make sure the
        /// button is enabled once, by the first call that finds every task complete.
        /// </summary>
        private void DoCheckStartupTasks()
        {
            lock (mStartupTasks)
            {
                // An empty list means an earlier call already enabled the button. This includes
                // later calls from LoadData or SetupRFButton when they are run again after
                // startup.
                if (mStartupTasks.Count == 0) return;

                //Check that all tasks are done.
                foreach (Task aTask in mStartupTasks)
                {
                    // Each startup task calls this as it finishes; the calls wait for all of them.
                    if (!aTask.IsCompleted) return;
                }

                // Clearing the list under the lock turns every later call into a no-op.
                mStartupTasks.Clear();
            }

            // The WhenAll continuation runs on a pool thread, so the Enabled change is marshalled
            // to the control's thread.
            if (b_Save.InvokeRequired)
            {
                b_Save.Invoke(() => { b_Save.Enabled = true; });
                return;
            }

            b_Save.Enabled = true;

        }

        /// <summary>
        /// Only logs the exception; nothing is shown to the user and the preview stays as it was.
        /// </summary>
        private void Pb_PDF_ErrorOccurred(object? sender, Syncfusion.Windows.Forms.PdfViewer.ErrorOccurredEventArgs e)
        {
            MainForm.AppLogger.Error(e.Exception, $"Error loading PDF");
        }

        /// <summary>
        /// Counts questions that have no answer key and shows the total in red in l_QStatus. For
        /// example, three unanswered pretest questions give "3 Unanswered". The label text stays as
        /// the designer left it when the count is zero.
        /// </summary>
        private async Task VerifyQuestionnaire()
        {

            // With no test item, this and the early return below skip CheckStartupTasks. On those
            // paths the button is enabled by the other tasks' calls.
            if (mTestItem == null) return;

            try
            {
                await PolygraphDetail.LoadQuestionsAsync(mConnMgr, mTestItem, false);
                // LoadQuestionsAsync may leave the questions unloaded. In that case there is
                // nothing to count.
                if (!mTestItem.QuestionsLoaded) return;

                int unansweredCount = 0;

                // A question type at or above eMaxPretest is not counted, even if it has no answer
                // key.
                foreach (PolygraphDetail.Question aQuestion in mTestItem.Questions)
                {
                    //Make sure we have only questions & not comments.
                    if (aQuestion.AnswerKey == null && (int)aQuestion.QuestionType < (int)Tests.EQuestionTypes.eMaxPretest)
                    {
                        unansweredCount++;
                    }
                }

                if (unansweredCount > 0)
                {
                    l_QStatus.Text = $"{unansweredCount} Unanswered";
                    l_QStatus.Visible = true;
                }
            }
            catch
            {
                //Do nothing, this was an added QOL that just isn't immediately necessary. 
            }

            // Reached after both success and a swallowed exception, so a failed lookup never
            // blocks the Check-In button.
            CheckStartupTasks();
        }

        /// <summary>
        /// Checks for a scheduled polygraph then compares the start date to
        /// an expiration date (if any) for the approval of the work order and
        /// disables the check-in with an error message if the approval has expired.
        /// </summary>
        /// <returns></returns>
        private async Task CheckDates()
        {
            //Check the Approval Date
            String query = "SELECT PK_Index FROM sch_polygraph WHERE FK_TestSeries=@FK_TestSeries";

            // The schedule row is looked up by test series; only its key is needed for the date
            // lookup.
            Query schQuery = new Query(mConnMgr, query, "sch_polygraph");

            schQuery.AddInputParameter("@FK_TestSeries", mTestSeriesKey);
            DataTable aResult = await schQuery.RunAsync();
            schQuery.Close();

            // With no schedule row there is no approval to check. This return skips
            // CheckStartupTasks.
            if (aResult.Rows.Count == 0) return;

            // If several schedule rows match, only the first one is used.
            PrimaryKey aSchPoly = new PrimaryKey(aResult.Rows[0], "PK_Index", PrimaryKey.EOwner.eSchPolygraph);

            //Get the approval expiration date.
            DatesSupport.CDateInfo? approvalExp = DatesSupport.GetDate(mConnMgr, PrimaryKey.EOwner.eSchPolygraph, aSchPoly, "APPROVAL_EXP");
            // Called before the comparison, so completion is reported whether or not the approval
            // turns out to have expired.
            CheckStartupTasks();
            // The approval counts as expired only when its date is strictly before today. A date
            // equal to today, a missing date record or a null date all let the check-in continue.
            if (approvalExp == null || approvalExp.CurrentDate == null || approvalExp.CurrentDate >= DateTime.Today)
                return;

            // Disables Check-In and shows a blocking error. It does not close the form.
            b_Save.Enabled = false;
            MessageBox.Show(this, "Approval for this exam has expired. Please stop and correct the error before proceeding with this exam.", "Expired Approval", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Linear search that selects the first item whose key matches. If nothing matches, the
        /// current selection is left unchanged.
        /// </summary>
        private void SetExaminer(PrimaryKey? inExaminerKey)
        {
            foreach (PKListItem aListItem in lv_Examiners.Items)
            {
                if (aListItem.Key == inExaminerKey)
                {
                    aListItem.Selected = true;
                    return;
                }
            }
        }


        /// <summary>
        /// Stops any pending background load: DoLoadFile checks mSettingFile both in its retry loop
        /// and before loading.
        /// </summary>
        private void CheckInForTest_FormClosed1(object? sender, FormClosedEventArgs e)
        {
            mSettingFile = false;
        }

        /// <summary>
        /// Read by the caller after the dialog closes. lv_Examiners_SelectedIndexChanged keeps it
        /// in step with the list selection, and LoadData fills it from FK_Examiner when nothing is
        /// selected.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PrimaryKey? ExaminerKey
        {
            get { return mExaminerKey; }
        }

        /// <summary>
        /// Set to an empty string, not null, when the list selection is cleared.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string? ExaminerName
        {
            get { return mExaminerName;  }
        }

        /// <summary>
        /// Holds the lock flags that DoActualSave wrote. It has no meaningful value before a save.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Tests.ELockStatus Status
        {
            get { return mStatus; }
        }

        /// <summary>
        /// Set from the client's division in LoadData and used to look up CompanyInfo.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PrimaryKey? Division { get; set; } = null;

        /// <summary>
        /// Passed to the release-form check and to new release forms created by tb_AddDoc_Click.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ActionProcessor.CompanyInfo? CompanyInfo { get; set; } = null;

        private ConnMgr mConnMgr;
        private PrimaryKey mTestSeriesKey;
        /// <summary>
        /// Nullable because the test-result join may find no row. LoadFringe skips loading existing
        /// fringe values when it is null.
        /// </summary>
        private PrimaryKey? mTestResultKey;
        private PrimaryKey mTestTypeKey;
        private PrimaryKey mEmployeeKey;    //"Employees" is really "Examinee" -- but we use an Employee-based Photo.
        private PrimaryKey mClientKey;
        private PrimaryKey? mContractkey;
        private PrimaryKey? mPolyAuthKey;
        /// <summary>
        /// True while LoadData runs; b_Payment_Click ignores clicks during that time. It only
        /// returns to false if LoadData reaches its end.
        /// </summary>
        private bool mLoading = false;
        /// <summary>
        /// Once this key is set, b_Save_Click stops asking for payment, and DoActualSave writes it
        /// to FK_Payments.
        /// </summary>
        private PrimaryKey? mPaymentKey = null;
        private HQ.Accounting.PaymentInfo? mPayment = null;
        /// <summary>
        /// Stays eUnknown when the column is null; no fee is chosen in that case.
        /// </summary>
        private Contract.EPaymentBy mPaymentBy = Contract.EPaymentBy.eUnknown;
        /// <summary>
        /// True only for client-paid tests whose copay fee is present and not waived in the
        /// schedule options.
        /// </summary>
        private bool mHasCopay = false;
        /// <summary>
        /// Null until LoadData finds a fee column for the payment type. A null fee makes every
        /// "mFee &gt; 0" test false.
        /// </summary>
        private decimal? mFee = null;
        /// <summary>
        /// The fringe list is shared by reference with the EditTestFringe dialog and its Save call.
        /// </summary>
        private List<Tests.TestFringeValue> mFringe = null;
        private PolygraphDetail.TestItem? mTestItem;
        private PrimaryKey? mExaminerKey = null;
        private string? mExaminerName = null;
        private Tests.ELockStatus mStatus;
        /// <summary>
        /// Full path of the ID file shown on screen. A null value makes b_Save_Click warn about a
        /// missing photo ID, and DoActualSave skips the document insert.
        /// </summary>
        private string? mIDFile = null;
        /// <summary>
        /// Gate checked at the start of LoadFile. SetupFileWatcher and ClearFile(true) open it, and
        /// tb_SelectImage_Click opens it briefly around its own call.
        /// </summary>
        private bool mCanSetIDFile = false;
        /// <summary>
        /// True while a background load is pending. Clearing it cancels the wait loop in
        /// DoLoadFile.
        /// </summary>
        private bool mSettingFile = false;
        /// <summary>
        /// Non-null while a loader thread is running. LoadFile drops new requests until DoLoadFile
        /// resets it.
        /// </summary>
        private Thread? mIDThread = null;
        /// <summary>
        /// Path handed from LoadFile to the loader thread, because ThreadStart takes no arguments.
        /// </summary>
        private string? mIDFileToBeLoaded = null;
        /// <summary>
        /// Delay timer created by b_Save_Click and stopped on its first tick in DoActualSave.
        /// </summary>
        private System.Windows.Forms.Timer? mTimer = null;
        /// <summary>
        /// mSaving and mSaved together stop DoActualSave and b_Save_Click from saving twice.
        /// </summary>
        private bool mSaving = false;
        private bool mSaved = false;
        private Photo mPhoto = null;
        /// <summary>
        /// Callback registered with PhotoCache that repaints pb_Photo. It is removed in
        /// CheckInForTest_FormClosed.
        /// </summary>
        private Photo.PhotoNotification mPhotoUpdated = null;
        /// <summary>
        /// GDI+ needs the stream behind Image.FromStream to stay open for as long as the image
        /// exists. The stream is therefore kept here and disposed only in ClearFile, after the
        /// image has been cleared.
        /// </summary>
        private MemoryStream? mImageStream = null;

        /// <summary>
        /// Loads the record, fees, photo, examiners and fringe values into the form. It is also
        /// called again from tb_EditPerson_Click with the warning suppressed; the examiner list is
        /// rebuilt then, but a chosen examiner is kept.
        /// </summary>
        protected async Task LoadData(bool inSkipWarning)
        {
            mLoading = true;
            string query = "SELECT testseries.*, testresults.PK_Index AS TestResultKey,"
                + "testresults.FK_TestTypes, testseries.FK_PolyAuths, FK_Contracts, "
                + "sch_polygraph.SchOptions,"
                + "employees.PK_Index AS EmployeeKey, employees.LastName, employees.FirstName,"
                + "poly_auths.Fee_ClientPay, poly_auths.Fee_SelfPay, poly_auths.Fee_Copay, "
                + "Fee_Override,clients.FK_Divisions "
                + "FROM testseries "
                + "INNER JOIN employees ON testseries.FK_Employees=employees.PK_Index "
                + "LEFT JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index "
                + "LEFT JOIN sch_polygraph ON sch_polygraph.FK_TestSeries=testseries.PK_Index "
                + "LEFT JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index "
                + "LEFT JOIN contracts ON contracts.PK_Index=poly_auths.FK_Contracts "
                + "LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index "
                + "WHERE testseries.PK_Index=@PK_Index "
                + "AND testresults.ParentTest IS NULL";

            Query q = new(mConnMgr, query, "testseries", false);
            mTestSeriesKey.AddWhereParms(q);
            DataTable results1 = await q.RunAsync();
            q.Close();

            // Assumes the series exists: an empty result throws here. If several rows match, only
            // the first is used.
            DataRow data = results1.Rows[0];

            // "as string" gives null for a DB null, and string concatenation treats null as empty.
            // A missing first name therefore yields "Last, ".
            Text = (data["LastName"] as string) + ", " + (data["FirstName"] as string);

            if (!data.IsNull("FK_Payments")) mPaymentKey = new PrimaryKey(data, "FK_Payments");
            bool hasPayment = (mPaymentKey != null);

            // PaymentBy is stored as a byte and SchOptions as an int. A null SchOptions becomes 0,
            // meaning no options and so no waived copay.
            mPaymentBy = !data.IsNull("PaymentBy") ? (Contract.EPaymentBy)(byte)data["PaymentBy"] : Contract.EPaymentBy.eUnknown;
            HQ.Polygraphs.PolyScheduler.EOptions options = data.IsNull("SchOptions") ? 0 : (HQ.Polygraphs.PolyScheduler.EOptions)(int)data["SchOptions"];
            mTestResultKey = new PrimaryKey(data, "TestResultKey");
            mTestTypeKey = new PrimaryKey(data, "FK_TestTypes");
            mClientKey = new PrimaryKey(data, "FK_Clients");
            Division = new PrimaryKey(data, "FK_Divisions");
            //Case 1240 - Organize Payment Data Checks

            if (!data.IsNull("FK_Contracts")) mContractkey = new PrimaryKey(data, "FK_Contracts");
            if (!data.IsNull("FK_PolyAuths")) mPolyAuthKey = new PrimaryKey(data, "FK_PolyAuths");

            // Chooses the fee from the payment type. Example: client-paid, Fee_Copay 25,
            // eWaiveCopay not set and no payment linked gives mFee 25, mHasCopay true and a red
            // Payment button. For examinee-paid tests, Fee_Override takes precedence over
            // Fee_SelfPay. Any other payment type leaves mFee null.
            switch (mPaymentBy)
            {
                case Contract.EPaymentBy.eClient:
                    if (!data.IsNull("Fee_Copay"))
                    {
                        // The column holds a float, so it is unboxed as float first; a direct
                        // (decimal) unbox of a boxed float would throw.
                        mFee = (decimal)(float)data["Fee_Copay"];
                        if ((options & HQ.Polygraphs.PolyScheduler.EOptions.eWaiveCopay) == 0)
                        {
                            mHasCopay = true;
                            if (!hasPayment)
                            {
                                if (mFee! > 0) b_Payment.ForeColor = Color.Red;
                            }
                        }
                    }
                    else if (!data.IsNull("Fee_ClientPay"))
                    {
                        // Client pay without a copay records the fee but does not set mHasCopay.
                        // b_Save_Click then does not require a payment.
                        mFee = (decimal)(float)data["Fee_ClientPay"];
                    }
                    break;
                case Contract.EPaymentBy.eExaminee:
                    // The override is used even when it is zero; the button only turns red for a
                    // positive fee.
                    if (!data.IsNull("Fee_Override"))
                    {
                        mFee = (decimal)(float)data["Fee_Override"];
                        if (!hasPayment)
                        {
                            if (mFee! > 0) b_Payment.ForeColor = Color.Red;
                        }
                    }
                    else if (!data.IsNull("Fee_SelfPay"))
                    {
                        mFee = (decimal)(float)data["Fee_SelfPay"];
                        if (!hasPayment)
                        {
                            if (mFee! > 0) b_Payment.ForeColor = Color.Red;
                        }
                    }
                    break;
            }

            // Called with the new photo whenever the cache reports a change; a null photo is
            // ignored.
            mPhotoUpdated = new Photo.PhotoNotification((newPhoto) =>
            {
                newPhoto?.Update(pb_Photo);
            });

            //Register for photo updates
            Task<Photo> LoadPhotoTask = PhotoCache.Photo(mEmployeeKey, mPhotoUpdated);

            // An examiner already chosen, by selection or an earlier load, wins over the stored
            // FK_Examiner.
            if ((mExaminerKey == null) && !data.IsNull("FK_Examiner"))
            {
                mExaminerKey = new PrimaryKey(data, "FK_Examiner");

            }

            // Cleared first so that a reload does not add the examiners twice.
            lv_Examiners.Items.Clear();
            PKListItem[] examiners = Tests.GetExaminerList(mConnMgr, Tests.ETestTypes.ePolygraphQs);

            if (examiners != null)
            {
                foreach (PKListItem item in examiners)
                {
                    lv_Examiners.Items.Add(item);
                }
            }

            // Re-selects the examiner after the list is rebuilt. If the key is not in the list,
            // nothing is selected.
            foreach (PKListItem item in lv_Examiners.Items)
            {
                if (item.Key == mExaminerKey)
                {
                    item.Selected = true;
                    break;
                }
            }

            // Locked is a set of flags. The warning appears only when the eCheckedIn bit is set
            // and the caller did not ask to skip it.
            Tests.ELockStatus status = (Tests.ELockStatus)(int)Query.ExtractForEnum(data, "Locked");
            if ((!inSkipWarning) && ((status & Tests.ELockStatus.eCheckedIn) != 0))
            {
                MessageBox.Show(this, "This person has already been checked-in." +
                    "  You do not need to check-in the person again.", "Already Checked-In");
            }

            // The photo load was started above, so it overlapped the examiner and status work.
            // mPhoto stays null until this completes, and b_Camera_Click does nothing before then.
            mPhoto = await LoadPhotoTask;

            //Setup Company Information
            CompanyInfo = ActionProcessor.GetCompanyInfo(mConnMgr, Division);

            // Red when a release form is still needed. SetupRFButton also sets this colour, and
            // whichever of the two finishes last decides what is shown.
            tb_AddDoc.ForeColor = ReleaseForm.NeedsReleaseForm(mConnMgr, mTestSeriesKey, CompanyInfo, true) ? Color.Red : Color.Black;

            // The fringe values need the result, test type and client keys read above.
            await LoadFringe();
            // Only reached after the fringe values are loaded; an exception above leaves mLoading
            // true.
            mLoading = false;
            CheckStartupTasks();
        }

        /// <summary>
        /// Opens the LoadFile gate and clears any pending-load flag, then configures the watcher on
        /// a pool task.
        /// </summary>
        private Task SetupFileWatcher()
        {
            mCanSetIDFile = true;
            mSettingFile = false;
            Task aTask = new Task(DoSetupFileWatcher);
            aTask.Start();
            return aTask;
        }

        /// <summary>
        /// Only changes the watcher when a path is configured. Any failure, for example a folder
        /// that does not exist, is ignored silently and the watcher keeps its previous state.
        /// </summary>
        private void DoSetupFileWatcher()
        {
            string? idScanPath = mConnMgr.ReadLocalSetting(kIDScanPathKey);
            if (idScanPath != null)
            {
                try
                {
                    // The watcher's SynchronizingObject is the form, so its events arrive on the
                    // UI thread.
                    fs_IDWatcher.Path = idScanPath;
                    fs_IDWatcher.EnableRaisingEvents = true;
                }
                catch { }
            }
        }


        /// <summary>
        /// Runs when the form first loads, after the constructor has already started the startup
        /// tasks.
        /// </summary>
        private async void CheckInForTest_Load(object sender, EventArgs e)
        {
            await SetupFileWatcher();
        }

        /// <summary>
        /// Checks in order: photo, photo ID, payment, license. Each check can stop the save. The
        /// save itself is then deferred to DoActualSave through a one-second timer.
        /// </summary>
        private void b_Save_Click(object sender, EventArgs e)
        {
            if (mSaved) return;

            // "No" is the default button, so pressing Enter at this prompt cancels the check-in.
            if ((pb_Photo.Image == null) && (MessageBox.Show(this,
                "This person does not have a photo assigned.  Are you sure you" +
                " want to continue the check-in?", "Check-In?", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) == DialogResult.No))
            {
                return;
            }

            if ((mIDFile == null) && (MessageBox.Show(this,
                "This person does not have a photo ID assigned.  Are you sure you" +
                " want to continue the check-in?", "Check-In?", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) == DialogResult.No))
            {
                return;
            }

            //"resetPayment" is checking to see if a Payment has already been added. Else, force the Payment button to be clicked and
            //stop the Check-In process.
            if (mPaymentKey == null)
            {
                // A payment is required only for examinee-paid tests or an active copay, and only
                // for a positive fee. Example: a copay of 0, or a null fee, skips the prompt
                // entirely.
                if ((mPaymentBy == Contract.EPaymentBy.eExaminee) || mHasCopay)
                {
                    if (mFee > 0)
                    {
                        // Users with the bypass permission may continue without paying; everyone
                        // else is stopped.
                        if (mConnMgr.CheckPermission(Permissions.kBypassPaymentReq))
                        {
                            if (MessageBox.Show(this, "Payment is required before the test is administered. " +
                                "Do you want to bypass this requirement for now?", "Pre-Payment", MessageBoxButtons.YesNo, MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button2) == DialogResult.No) return;
                        }
                        else
                        {
                            MessageBox.Show(this, "Payment is required before the test is administered.", "Pre-Payment", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                }
            }

            // A cancelled license dialog stops the check-in before anything is written.
            if (!ValidateLicense())
                return;

            // Hides the previews and disposes mImageStream but keeps mIDFile. As a result,
            // DoActualSave reads the ID file's bytes from disk.
            ClearFile(false);

            // A WinForms timer ticks on the UI thread. DoActualSave stops it on the first tick, so
            // the save runs once, about a second after the click.
            mTimer = new System.Windows.Forms.Timer();
            mTimer.Tick += new EventHandler(DoActualSave);
            mTimer.Interval = 1000;
            mTimer.Start();
        }

        /// <summary>
        /// Returns true when the contract has no report license type. Otherwise it shows
        /// UpdateLicense and returns true only if that dialog ends with OK.
        /// </summary>
        private bool ValidateLicense()
        {
            //Check the report license type
            String query = "SELECT ReportLicenseType FROM testseries " +
                    "INNER JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index " +
                    "INNER JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
                    "WHERE testseries.PK_Index=@PK_Index";

            Query schQuery = new Query(mConnMgr, query, "testseries");
            schQuery.AddInputParameter("@PK_Index", mTestSeriesKey);
            DataTable dt = schQuery.Run();
            schQuery.Close();

            // No contract row, or a null license type, means there is nothing to validate.
            if (dt.Rows.Count == 0 || dt.Rows[0].IsNull("ReportLicenseType"))
                return true;

            PrimaryKey aReportLicenseType = new PrimaryKey(dt.Rows[0], "ReportLicenseType");
            UpdateLicense aUpdateLicense = new UpdateLicense(mConnMgr, mEmployeeKey, aReportLicenseType);

            if (aUpdateLicense.ShowDialog(this) != DialogResult.OK)
                return false;

            return true;
        }


        /// <summary>
        /// Writes the check-in in an explicit transaction, then logs history and stores the ID file
        /// as a document outside that transaction.
        /// </summary>
        protected void DoActualSave(object sender, EventArgs e)
        {
            // Stops the timer that called this, so it does not tick again.
            mTimer!.Stop();

            // Ignores re-entry while a save is running or after one has finished.
            if ((mSaved) || (mSaving)) return;

            mSaving = true;

            // BEGIN is sent on this NonQuery's connection. The SELECT and UPDATE below share that
            // connection, so they belong to the same transaction.
            string query = "BEGIN";
            NonQuery nonQuery = new NonQuery(mConnMgr, query);
            nonQuery.Exec();

            //you could argue we should verify the exam is in the correct status here...
            query = "SELECT Locked,testtypes.Name FROM testseries "
                + "INNER JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index "
                + "INNER JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index "
                + "WHERE testresults.ParentTest IS NULL "
                + "AND testseries.PK_Index=@PK_Index";
            // Assumes the series has a top-level test result; otherwise the row access below
            // throws.
            Query q = new Query(nonQuery.GetConnection(), query, "testseries");
            q.AddInputParameter("@PK_Index", mTestSeriesKey);
            DataTable results1 = q.Run();

            string? name = results1.Rows[0]["Name"] as string;

            // Other lock flags are preserved. Example: a series with only eRTI set ends up with
            // only eCheckedIn set.
            mStatus = (Tests.ELockStatus)(int)Query.ExtractForEnum(results1.Rows[0], "Locked");
            mStatus |= Tests.ELockStatus.eCheckedIn;
            mStatus &= ~Tests.ELockStatus.eRTI;

            // PrimaryKey.WhereClause pairs with AddWhereParms, which supplies its parameters for
            // the series key.
            query = "UPDATE testseries SET FK_Examiner=@FK_Examiner, Locked=@Locked, CheckInTime=@CheckInTime, FK_Payments=@FK_Payments WHERE " + PrimaryKey.WhereClause;
            nonQuery.Reset(query);
            mTestSeriesKey.AddWhereParms(nonQuery);
            nonQuery.AddInputParameter("@Locked", (int)mStatus);
            nonQuery.AddInputParameter("@FK_Examiner", mExaminerKey);
            nonQuery.AddInputParameter("@CheckInTime", DateTime.Now);

            // With no payment, FK_Payments is written as null.
            if (mPaymentKey == null)
            {
                nonQuery.AddInputParameter("@FK_Payments", null);
            }
            else
            {
                nonQuery.AddInputParameter("@FK_Payments", mPaymentKey);
            }

            nonQuery.Run();

            // After the commit the check-in is stored even if anything below fails.
            query = "COMMIT";
            nonQuery.Reset(query);
            nonQuery.Exec();
            nonQuery.Close();

            // History and test logging happen after the commit, on mConnMgr rather than the
            // transaction's connection.
            Employee.AddHistoryEntry(mEmployeeKey, mConnMgr, Employee.EEvents.ePolygraphCheckedIn, "Checked-in for polygraph test",
                name);
            Tests.Log(mConnMgr, Tests.ETestLogging.eCheckIn, mTestSeriesKey);

            // The document row links the file to both the person and the test series through the
            // Owner and Owner2 pairs.
            if (mIDFile != null)
            {
                query = "INSERT INTO documents SET Descr=@Descr, FK_DocTypes=@FK_DocTypes, FK_Users=@FK_Users, FK_Divisions=@FK_Divisions, FK_Employees=@FK_Employees,Filename=@Filename, FileDate=@FileDate, FileData=@FileData, Owner=@Owner, OwnerKey=@OwnerKey, Owner2=@Owner2, Owner2Key=@Owner2Key";
                nonQuery = new NonQuery(mConnMgr, query);
                nonQuery.AddInputParameter("@Descr", t_FileDescr.Text);

                //Set the document type based on the document type for the check-in
                string? docType = mConnMgr.GetServerValue(kCheckInDocTypeKey);
                // An empty or missing setting stores a null document type; otherwise the setting's
                // text is passed as it is.
                if ((docType != null) && (docType.Length > 0))
                {
                    nonQuery.AddInputParameter("@FK_DocTypes", docType);
                }
                else
                {
                    nonQuery.AddInputParameter("@FK_DocTypes", null);
                }

                nonQuery.AddInputParameter("@FK_Employees", mEmployeeKey);
                nonQuery.AddInputParameter("@Owner", (int)PrimaryKey.EOwner.eEmployee); //person
                nonQuery.AddInputParameter("@OwnerKey", mEmployeeKey);
                nonQuery.AddInputParameter("@Owner2", (int)PrimaryKey.EOwner.eTestSeries); //polygraph
                nonQuery.AddInputParameter("@Owner2Key", mTestSeriesKey);
                nonQuery.AddInputParameter("@FK_Users", null);
                nonQuery.AddInputParameter("@FK_Divisions", null);

                FileInfo fileInfo = new FileInfo(mIDFile);
                nonQuery.AddInputParameter("@Filename", fileInfo.Name);
                nonQuery.AddInputParameter("@FileDate", fileInfo.LastWriteTimeUtc);
                byte[]? asData = null;
                try
                {
                    // After ClearFile(false) in b_Save_Click, mImageStream is null. On that path
                    // the bytes always come from the file on disk.
                    if (mImageStream != null)
                    {
                        asData = new byte[mImageStream.Length];
                        mImageStream.Position = 0;
                        mImageStream.Read(asData, 0, asData.Length);
                    }
                    else
                    {
                        BinaryReader binReader = new BinaryReader(fileInfo.Open(FileMode.Open, FileAccess.Read));
                        asData = binReader.ReadBytes((int)fileInfo.Length);
                        binReader.Close();
                    }
                }
                catch (System.Exception ex)
                {
                    // The check-in update above is already committed here; only the document row
                    // is left out.
                    MessageBox.Show(this, "An error occured while saving the file.  The file has not been recorded in the person's record.\r\n" + ex.Message, "Error");
                    return;
                }

                nonQuery.AddInputParameter("@FileData", asData);
                nonQuery.Run();
                nonQuery.Close();
            }

            mSaved = true;
            mSaving = false;
            // Setting DialogResult to OK tells the caller the check-in succeeded.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Starts a background load of an ID file, unless the gate is closed, a load is pending, or
        /// the path is the current file and inForce is false.
        /// </summary>
        private void LoadFile(string inFullPath, bool inForce)
        {
            if (!mCanSetIDFile)
                return;

            if (mSettingFile)
                return;

            // Case-insensitive compare. When mIDFile is null, the compare is non-zero, so the file
            // is loaded.
            if ((!inForce) && (string.Compare(inFullPath, mIDFile, true) == 0)) return;

            // Only one loader thread at a time. A second request arriving now is dropped, not
            // queued.
            if (mIDThread != null)
            {
                return;
            }

            // Set before the thread starts, because DoLoadFile's loop runs only while this flag is
            // true.
            mSettingFile = true;
            mIDFileToBeLoaded = inFullPath;
            mIDThread = new Thread(new ThreadStart(DoLoadFile));
            mIDThread.Start();
        }

        delegate void LoadFileIntoBrowserCallback(string inFilename);

        /// <summary>
        /// Shows an ID file on the UI thread. Calls from other threads go through Invoke, which
        /// blocks the caller until the UI work is done.
        /// </summary>
        private void LoadFileIntoBrowser(string inFilename)
        {
            if (this.InvokeRequired)
            {
                LoadFileIntoBrowserCallback lu = new LoadFileIntoBrowserCallback(LoadFileIntoBrowser);
                Invoke(lu, new object[] { inFilename });
                return;
            }

            // ClearFile(true) resets mIDFile and reopens the LoadFile gate before the new path is
            // recorded.
            ClearFile(true);

            mIDFile = inFilename;
            // The filename label stays visible as a placeholder until an image preview or the
            // PDF's DocumentLoaded event hides it.
            pb_Filename.Text = inFilename;
            pb_Filename.Visible = true;

            string? asExtension = Path.GetExtension(inFilename);
            // A file with no extension only gets the filename label.
            if (string.IsNullOrEmpty(asExtension))
                return;

            // Example: ".pdf" becomes "PDF" after the dot is stripped and the text is upper-cased.
            if (asExtension[0] == '.')
            {
                asExtension = asExtension.Substring(1);
            }

            asExtension = asExtension.ToUpper();

            if (asExtension == "PDF")
            {
                try
                {
                    int loadAttempts = 0;
                    byte[]? asData = null;
                    //Loop because sometimes it's too fast to load the PDF.
                    while (loadAttempts < 20)
                    {
                        // This loop runs on the UI thread, so each failed attempt freezes the form
                        // for about a second, up to 20 attempts.
                        loadAttempts++;
                        try
                        {
                            FileStream fileStream = new FileStream(inFilename, FileMode.Open, FileAccess.Read);
                            asData = new byte[fileStream.Length];
                            fileStream.Read(asData, 0, (int)fileStream.Length);
                            fileStream.Close();
                            break;
                        }
                        catch (Exception ex)
                        {
                            //Can get IO Sharing Violations since the final save is still pending.
                            asData = null;
                            MainForm.AppLogger.Error(ex, $"Error loading PDF {inFilename}; will try up to 20 times");
                            //wait and try again
                            Thread.Sleep(1000);
                        }
                    }

                    // After 20 failed reads the viewer is left empty and only the filename label
                    // shows.
                    if (asData != null)
                    {
                        MemoryStream asStream = new MemoryStream(asData);
                        pb_PDF.Load(asStream);
                        pb_PDF.Visible = true;
                        MainForm.AppLogger.Debug("PDF loading into viewer: " + inFilename);
                    }
                }
                catch (Exception ex)
                {
                    MainForm.AppLogger.Error(ex, "Cannot load PDF " + inFilename);
                }
            }
            else
            {
                // Now attempt to load image -- write to memory instead of keeping a filestream
                // open to the file
                try
                {
                    FileStream fileStream = new FileStream(inFilename, FileMode.Open, FileAccess.Read);

                    // As the file may have been copied in place, we need to read it into a memory
                    // stream before we can use it and close the stream immediately
                    byte[] data = new byte[fileStream.Length];
                    fileStream.Read(data, 0, (int)fileStream.Length);
                    fileStream.Close();

                    // The whole file is copied into memory and its FileStream closed, so the file
                    // on disk is not held open while the image is displayed.
                    mImageStream = new MemoryStream(data);
                    pb_Preview.Image = System.Drawing.Image.FromStream(mImageStream);
                    pb_Preview.Visible = true;
                    pb_Filename.Visible = false;
                    MainForm.AppLogger.Debug("Image loaded into preview: " + inFilename);
                }
                catch (Exception ex)
                {
                    MainForm.AppLogger.Error(ex, "Cannot load image file " + inFilename);
                }
            }
        }

        /// <summary>
        /// Hides the placeholder label once the viewer has the document.
        /// </summary>
        private void Pb_PDF_DocumentLoaded(object? sender, EventArgs args)
        {
            pb_Filename.Visible = false;
            MainForm.AppLogger.Debug("PDF loaded into viewer");
        }


        /// <summary>
        /// Runs on the loader thread. It waits until the file can be opened exclusively, which it
        /// takes as the sign that the writer has finished, then hands the path to
        /// LoadFileIntoBrowser.
        /// </summary>
        private void DoLoadFile()
        {
            MainForm.AppLogger.Debug("Trying to load " + mIDFileToBeLoaded);
            int count = 0;
            FileInfo fileInfo = new FileInfo(mIDFileToBeLoaded);

            // Closing the form clears mSettingFile, which ends this loop.
            while (mSettingFile)
            {
                // Attempt to grab the file exclusively -- if we fail, then the file
                // writing is not done
                count++;
                try
                {
                    // Opening for write with FileShare.None fails while any other process still
                    // has the file open.
                    using var fileStream =
                     fileInfo.Open(FileMode.Open, FileAccess.Write, FileShare.None);
                    fileStream.Close();
                    break;
                }
                catch (Exception ex)
                {
                    MainForm.AppLogger.Log("DoLoadFile - error opening file. Will re-try up to 20 times\r\n" + ex.Message);
                    // Sleep for timeout duration
                    Thread.Sleep(2000);
                }
                // After 20 failures, about 40 seconds of 2-second sleeps, the user chooses between
                // giving up and another 20 attempts.
                if (count >= 20)
                {
                    if (MessageBox.Show(this, "Unable to load the image file.  You may need to scan the file again" +
                        " or manually select it.  Would you like to try loading it again?\r\n\r\n" + mIDFileToBeLoaded,
                        "Error Loading ID Image", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                    {
                        mSettingFile = false;
                        mIDThread = null;
                        return;
                    }
                    else
                    {
                        // Resetting the counter allows another full round of retries.
                        count = 0;
                    }
                }
            }

            // Must have been cleared
            if (!mSettingFile)
                return;

            // Attempt to load the file
            LoadFileIntoBrowser(mIDFileToBeLoaded!);

            MainForm.AppLogger.Debug("Completed load of " + mIDFileToBeLoaded);

            // Clearing both fields lets LoadFile accept the next file.
            mSettingFile = false;
            mIDThread = null;
        }

        /// <summary>
        /// Files created in the watched folder are loaded automatically. Because this load is not
        /// forced, the file already on screen is not loaded again.
        /// </summary>
        private void fs_IDWatcher_Created(object sender, FileSystemEventArgs e)
        {
            LoadFile(e.FullPath, false);
        }

        /// <summary>
        /// Changes to existing files are ignored; only new files trigger a load.
        /// </summary>
        private void fs_IDWatcher_Changed(object sender, FileSystemEventArgs e)
        {
        }

        /// <summary>
        /// With nothing selected, the key is null and the name is an empty string.
        /// </summary>
        private void lv_Examiners_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lv_Examiners.SelectedItems.Count == 0)
            {
                mExaminerKey = null;
                mExaminerName = "";
            }
            else
            {
                mExaminerKey = ((PKListItem)lv_Examiners.SelectedItems[0]).Key;
                mExaminerName = ((PKListItem)lv_Examiners.SelectedItems[0]).Text;
            }
        }

        /// <summary>
        /// After the person is edited, the record is reloaded with the already-checked-in warning
        /// suppressed. Its CheckStartupTasks call finds an empty list and does nothing.
        /// </summary>
        private async void tb_EditPerson_Click(object sender, EventArgs e)
        {
            EditPerson aDlg = new EditPerson(mConnMgr, mEmployeeKey);
            if (aDlg.ShowDialog(this) == DialogResult.OK)
            {
                await LoadData(true);
            }
        }

        /// <summary>
        /// A cancelled dialog leaves the current file unchanged.
        /// </summary>
        private void tb_SelectImage_Click(object sender, EventArgs e)
        {
            //Select File Dialog
            if (openFileDialog1.ShowDialog(this) == DialogResult.Cancel)
            {
                return;
            }

            // Opens the gate for this call only. The load is forced, so the same path can be
            // picked again.
            mCanSetIDFile = true;

            LoadFile(openFileDialog1.FileName, true);

            // The loader thread has already started. When it shows the file, ClearFile(true) opens
            // the gate again.
            mCanSetIDFile = false;

        }

        private void b_ClearFile_Click(object sender, EventArgs e)
        {
            ClearFile(true);
        }

        /// <summary>
        /// inResetFile forgets the current file and reopens the LoadFile gate. b_Save_Click passes
        /// false so that mIDFile survives for the save.
        /// </summary>
        private void ClearFile(bool inResetFile)
        {
            if (inResetFile)
            {
                mCanSetIDFile = true;
                mIDFile = null;
            }

            pb_Preview.Image = null;
            pb_Preview.Visible = false;

            pb_PDF.Unload();
            pb_PDF.Visible = false;

            // The image was cleared above, before its backing stream is closed.
            if (mImageStream != null)
            {
                mImageStream.Close();
                mImageStream.Dispose();
                mImageStream = null;
            }
        }

        /// <summary>
        /// After OK, the watcher follows the newly saved path. Unlike DoSetupFileWatcher, a failure
        /// here is shown to the user.
        /// </summary>
        private void tb_Options_Click(object sender, EventArgs e)
        {
            CheckInOptions aDlg = new CheckInOptions(mConnMgr, "Check-In Options", kCheckInDocTypeKey, kIDScanPathKey);
            if (aDlg.ShowDialog(this) == DialogResult.OK)
            {
                string? idScanPath = mConnMgr.ReadLocalSetting(kIDScanPathKey);
                if (idScanPath != null)
                {
                    try
                    {
                        fs_IDWatcher.Path = idScanPath;
                        fs_IDWatcher.EnableRaisingEvents = true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, "The file watcher could not be started: " + ex.Message, "Error");
                    }
                }
                else
                {
                    // With no path configured, the watcher is emptied and stops raising events.
                    fs_IDWatcher.Path = "";
                    fs_IDWatcher.EnableRaisingEvents = false;
                }           
            }
        }

        /// <summary>
        /// Stops watcher events and detaches the photo callback, so neither can reach the closed
        /// form.
        /// </summary>
        private void CheckInForTest_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (fs_IDWatcher != null)
            {
                fs_IDWatcher.EnableRaisingEvents = false;
            }
            if (mPhoto != null)
                mPhoto.NotifyPhotoUpdated -= mPhotoUpdated;
        }

        /// <summary>
        /// Does nothing until LoadData has set mPhoto, or if no camera form can be created.
        /// </summary>
        private async void b_Camera_Click(object? sender, EventArgs e)
        {
            if (mPhoto == null)
                return;

            ICameraForm? aDlg = CameraForm.CreateCamera(mConnMgr, "TestCheckIn");
            if (aDlg == null)
                return;

            if (aDlg.ShowDialog(this) == DialogResult.Cancel)
                return;

            // The captured image is handed to the photo object that LoadData loaded.
            await mPhoto.SetImage(aDlg.Photo, true);
        }

        /// <summary>
        /// Opens either the existing payment or a new one with the loaded fee, saves the result,
        /// and remembers its key for the save.
        /// </summary>
        private void b_Payment_Click(object sender, EventArgs e)
        {
            if (mLoading)
                return;

            // The existing payment is loaded from its key the first time it is needed.
            if ((mPaymentKey != null) && (mPayment == null))
            {
                mPayment = new HQ.Accounting.PaymentInfo(mConnMgr, mPaymentKey);
            }

            // A new payment needs mTestItem, which must not be null here. The client flag tells
            // the dialog whether the client pays.
            HQ.Accounting.PaymentDetails aDlg = (mPayment == null) ?
                new HQ.Accounting.PaymentDetails(mConnMgr, (PrimaryKey.EOwner.eEmployee, mEmployeeKey), "Polygraph Exam",
                mTestItem!.Division, mFee, (mPaymentBy == Contract.EPaymentBy.eClient), false)
                : new HQ.Accounting.PaymentDetails(mConnMgr, mPayment, false);

            if (aDlg.ShowDialog(this) == DialogResult.Cancel)
                return;

            // A cancelled dialog returns before this point, so nothing is saved in that case.
            mPayment = aDlg.Payment;

            // Save to database
            mPayment!.Save(mConnMgr, false);
            // With the key set, b_Save_Click no longer asks for payment, and DoActualSave links
            // the payment.
            mPaymentKey = mPayment.PaymentKey;

            Tests.Log(mConnMgr, Tests.ETestLogging.ePayment, mTestSeriesKey);
        }

        //Solo Exam, Must specifically set up a task here if you want it waited on before completing the form setup.
        private async Task LoadFringe()
        {
            // A fresh list is built on every call, so a reload replaces the previous values.
            mFringe = new List<Tests.TestFringeValue>();

            if (mTestResultKey != null)
            {
                string query = "SELECT testfringe.PK_Index, testfringe.TextValue, testfringe.FK_TestFringeTypes,"
                + "testfringetypes.Name, testfringetypes.Options, testfringetypes.Type,DefTextValue_Client, DefTextValue " +
                 " FROM testfringe INNER JOIN testfringetypes ON testfringe.FK_TestFringeTypes=testfringetypes.PK_Index" +
                 " LEFT JOIN testfringedefs ON testfringedefs.FK_TestFringeTypes=testfringetypes.PK_Index" +
                 " WHERE FK_TestResults=@FK_TestResults";

                Query q = new Query(mConnMgr, query, "testfringe", false);
                q.AddInputParameter("@FK_TestResults", mTestResultKey);
                DataTable results = await q.RunAsync();
                q.Close();

                // Existing values come first, so their fringe types win over the defaults below.
                foreach (DataRow row in results.Rows)
                {
                    Tests.TestFringeValue fringeValue = new Tests.TestFringeValue(row);
                    mFringe.Add(fringeValue);
                }
            }

            //Gave an initial load of all the defaults values to speed set-up a bit.
            string defaultsQuery = "SELECT testfringetypes.PK_Index, Name, Options, Type, DefTextValue, DefTextValue_Client FROM testfringetypes LEFT JOIN testfringedefs ON testfringedefs.FK_TestFringeTypes=testfringetypes.PK_Index WHERE FK_TestTypes=@FK_TestTypes OR testfringetypes.FK_Clients=@FK_Clients";

            //Added to support additional filtering by Poly Auth or Contract.
            if (mPolyAuthKey != null)
                defaultsQuery += " OR testfringetypes.FK_PolyAuths=@FK_PolyAuths";
            // The optional conditions are added in the same order as their parameters below.
            if (mContractkey != null)
                defaultsQuery += " OR testfringetypes.FK_Contracts=@FK_Contracts";

            Query defaultsResults = new Query(mConnMgr, defaultsQuery, "testfringetypes", false);
            defaultsResults.AddInputParameter("@FK_TestTypes", mTestTypeKey);
            defaultsResults.AddInputParameter("@FK_Clients", mClientKey);

            //Added to support additional filtering by Poly Auth or Contract.
            if (mPolyAuthKey != null)
                defaultsResults.AddInputParameter("@FK_PolyAuths", mPolyAuthKey);
            if (mContractkey != null)
                defaultsResults.AddInputParameter("@FK_Contracts", mContractkey);

            DataTable defaultsTable = await defaultsResults.RunAsync();
            defaultsResults.Close();
            
            // Adds one default per fringe type that has no value yet. Example: existing values of
            // types 5 and 7, with defaults for 5, 7 and 9, add only type 9.
            foreach (DataRow row in defaultsTable.Rows)
            {
                PrimaryKey defaultKey = new PrimaryKey(row);
                bool keep = false;
                // Linear scan of the current list. Defaults added in this loop also count, so a
                // repeated type from the join is added only once.
                foreach (Tests.TestFringeValue value in mFringe)
                {
                    if (value.FringeTypeKey == defaultKey)
                    {
                        keep = true;
                        break;
                    }
                }

                // Deprecated types are not added as new values, but existing values of a
                // deprecated type are kept.
                if (!keep)
                {
                    //Did not exist, so add it to fringe.
                    Tests.TestFringeValue aFringeVal = new Tests.TestFringeValue(row, defaultKey);
                    //load it if it isn't deprecated
                    if ((aFringeVal.Options & Tests.EFringeOptions.eDeprecated) == 0)
                    {
                        mFringe.Add(aFringeVal);
                    }
                }
            }

            // Other... is enabled only when there is at least one fringe value.
            b_Other.Enabled = (mFringe.Count > 0);
            CheckStartupTasks();
        }

        /// <summary>
        /// The dialog edits mFringe, and Save writes that same list. mTestResultKey may be null
        /// here.
        /// </summary>
        private void b_Other_Click(object sender, EventArgs e)
        {
            EditTestFringe dlg = new EditTestFringe(mFringe, false);
            if (dlg.ShowDialog(this) == DialogResult.Cancel)
                return;
            EditTestFringe.Save(mConnMgr, mFringe, mTestResultKey, mClientKey);
        }

        private void b_PrintCard_Click(object sender, EventArgs e)
        {
            Tests.PrintTeleTesterCardWithTestSeries(mConnMgr, mEmployeeKey, mTestSeriesKey);
        }

        /// <summary>
        /// Tries again to show the current file. It relies on mIDFile having been set when the
        /// label was shown.
        /// </summary>
        private void pb_Filename_DoubleClick(object sender, EventArgs e)
        {
            LoadFileIntoBrowser(mIDFile!);
        }

        /// <summary>
        /// Shows "Edit RF..." in black when a release form exists, and "Add RF..." in red when it
        /// does not.
        /// </summary>
        private async Task SetupRFButton()
        {
            if (await ReleaseForm.HasReleaseFormAsync(mConnMgr, mTestSeriesKey))
            {
                tb_AddDoc.Text = "Edit RF...";
                tb_AddDoc.ForeColor = Color.Black;
            }
            else
            {
                tb_AddDoc.Text = "Add RF...";
                tb_AddDoc.ForeColor = Color.Red;
            }
            CheckStartupTasks();
            return;
        }

        private async void tb_AddDoc_Click(object sender, EventArgs e)
        {

            // An existing form is opened for editing; otherwise a new one is built from
            // CompanyInfo.
            ReleaseFormPDF aReleaseForm = await ReleaseForm.HasReleaseFormAsync(mConnMgr, mTestSeriesKey) ? new ReleaseFormPDF(mConnMgr, mTestSeriesKey) : new ReleaseFormPDF(mConnMgr, mTestSeriesKey, CompanyInfo);
            PrimaryKey.EOwner aOwner = PrimaryKey.EOwner.eUnknown;
            PrimaryKey? aKey = null;

            // The document is owned by the test series when its key is present, otherwise by the
            // test result.
            if (mTestSeriesKey != null)
            {
                aOwner = PrimaryKey.EOwner.eTestSeries;
                aKey = mTestSeriesKey;
            }
            else if (mTestResultKey != null)
            {
                aOwner = PrimaryKey.EOwner.eTestResult;
                aKey = mTestResultKey;
            }

            EditDocument aEditDocDlg = new EditDocument(mConnMgr, aReleaseForm, PrimaryKey.EOwner.eEmployee, mEmployeeKey, aOwner, aKey);
            aEditDocDlg.ShowDialog(this);

            // Refreshes the button after the editor closes, because a form may have been added.
            await SetupRFButton();
            return;
        }

        private void b_ScanID_Click(object sender, EventArgs e)
        {
            DoScanID();
        }

        /// <summary>
        /// Brings a running scanner application to the front, or starts it. If that fails, it asks
        /// for the executable and remembers it as a local setting.
        /// </summary>
        private void DoScanID()
        {
            // The local setting takes precedence; the server default, with a fallback path under
            // Program Files (x86), is only read when it is missing.
            string? resultValue = mConnMgr.ReadLocalSetting("IDScanApp");
            if (resultValue == null)
            {
                resultValue = mConnMgr.GetServerValue("DEFAULT_IDScanApp",
                    Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Scan-ID\\bin\\ScanToFile.exe");
            }

            if (resultValue != null)
            {
                try
                {
                    // Running instances are found by the executable's file name without its
                    // extension.
                    Process[] processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(resultValue));
                    Process? process = (processes.Length == 0) ? null : processes[0];
                    // If the window cannot be brought forward, a new instance is started instead.
                    if ((process != null) && SetForegroundWindow(process.MainWindowHandle))
                        return;

                    Process.Start(resultValue);
                    return;
                }
                catch (Exception ex)
                {
                    MainForm.AppLogger.Error(ex, "The ID scan application could not be activated: " + resultValue);
                    //continue on -- at least let us set the default value
                }
            }

            // Also reached after a failed start, with the failing path filled in as the default.
            ofd_ScanID.Filter = "All Files|*.exe"; //Used to be *.bat files, but the installer moved that file around.
            ofd_ScanID.Title = "Select the ID Scan application";
            ofd_ScanID.FileName = resultValue ?? "";

            if (ofd_ScanID.ShowDialog(this) == DialogResult.Cancel)
                return;

            // The chosen path is saved before it is started, so it is kept even if starting fails.
            resultValue = ofd_ScanID.FileName;
            mConnMgr.SaveLocalSetting("IDScanApp", resultValue);
            try
            {
                Process.Start(resultValue);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "The ID scan application could not be started: " + ex.Message, "Error");
            }
        }

        /// <summary>
        /// Win32 call used to bring an existing scanner window to the front.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Only fires for keys that reach the form itself. ProcessCmdKey below handles F1 first.
        /// </summary>
        private void CheckInForTest_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                DoScanID();
                e.Handled = true;
                return;
            }
        }


        /// <summary>
        /// F1 is taken here, before any focused child control sees it, and is not passed on to
        /// default help handling.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.F1)
            {
                // Capture F1 here too
                DoScanID();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
