/*
 * A dialog that loads one mytests row, joined with its examinee, requestor, client, test type,
 * self-pay fee, payment, schedule and linked exams, then shows it and writes edits back with
 * parameterized UPDATE statements. LoadData fills the fields and controls and enables controls
 * from the stored status. The button handlers then work from those fields and update single
 * columns of the row named by mMyTestKey. DoSave writes the editable text and runs before a
 * release or a move to a linked exam. Moving to a linked exam swaps mMyTestKey and reloads
 * everything through LoadData.
 */
using System;

namespace HQ.Polygraphs
{
  public class AllaNor_Detail : System.Windows.Forms.Form
  {
    private ConnMgr mConnMgr;
    /// <summary>
    /// Every WHERE clause in the form is bound to this key, and moving between linked exams
    /// replaces it.
    /// </summary>
    private PrimaryKey mMyTestKey; // mytest unique ID
    /// <summary>
    /// Read from the Scope column; only Attorney scope makes a release build a test series.
    /// </summary>
    private SelfTests.EScope mScope;
    /// <summary>
    /// Read from the Status column; its numeric value decides which controls stay editable, and the
    /// cancel and release handlers update it.
    /// </summary>
    private SelfTests.ETestStatus mStatus;
    private PrimaryKey mRequestorKey;
    private PrimaryKey mExamineeKey;
    /// <summary>
    /// Null until a payment row is linked; b_Payment_Click uses null to mean "create a new payment"
    /// rather than edit one.
    /// </summary>
    private PrimaryKey mPaymentKey;
    /// <summary>
    /// Null while unscheduled; a non-null value makes b_ScheduleExam_Click refuse to book a second
    /// time.
    /// </summary>
    private PrimaryKey mSchKey;

    // PolyAuths
    private PrimaryKey mTestTypeKey;
    /// <summary>
    /// Client of the contract reached through poly_auths0, whichever poly auth PolyAuthIndex
    /// selects.
    /// </summary>
    private PrimaryKey mClientKey;
    private PrimaryKey mPolyAuthKey;

    // Used for go back & forth between linked exams
    PrimaryKey mLinkedExam = null;
    /// <summary>
    /// mLinkedExamPrev holds this row's own FKLinkedExam, while mLinkedExam above holds the key of
    /// the row whose FKLinkedExam points here; Prev moves to the former and Next to the latter.
    /// </summary>
    PrimaryKey mLinkedExamPrev = null;

    /// <summary>
    /// Self-pay fee of the selected poly auth, shown as the amount due and passed as the default
    /// amount for a new payment.
    /// </summary>
    decimal mFee;
    /// <summary>
    /// Text from the linked row that points here, kept only when that row has the same examinee;
    /// the label click handlers show these through ShowInfo.
    /// </summary>
    string pDetail = null;
    string pR1 = null;
    string pR2 = null;
    string pR3 = null;
    string pR4 = null;

    #region Controls

    private System.Windows.Forms.Button b_Save;
    private System.Windows.Forms.Button b_Cancel;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label l_Status;
    private System.Windows.Forms.Label l_Scope;
    private System.Windows.Forms.Label l_SetupDate;
    private System.Windows.Forms.Label l_ScheduledDate;
    private System.Windows.Forms.Label l_Requestor;
    private System.Windows.Forms.Label l_Examinee;
    private System.Windows.Forms.Button b_Requestor;
    private System.Windows.Forms.Button b_Examinee;
    private System.Windows.Forms.Label l_Detail;
    private System.Windows.Forms.Button b_NotePad;
    private System.Windows.Forms.TextBox t_Details;
    private System.Windows.Forms.TextBox t_R1;
    private System.Windows.Forms.Label l_R1;
    private System.Windows.Forms.TextBox t_R2;
    private System.Windows.Forms.Label l_R2;
    private System.Windows.Forms.TextBox t_R3;
    private System.Windows.Forms.Label l_R3;
    private System.Windows.Forms.TextBox t_R4;
    private System.Windows.Forms.Label l_R4;
    private System.Windows.Forms.Button b_ReleaseExam;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label l_TestType;
    private System.Windows.Forms.Label l_Payment;
    private System.Windows.Forms.Button b_ScheduleExam;
    private System.Windows.Forms.Button b_CancelExam;
    private System.Windows.Forms.Button b_Payment;
    private System.Windows.Forms.Button b_NextExam;
    private System.Windows.Forms.Button b_PrevExam;
    private System.Windows.Forms.Button b_Documents;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.TextBox t_AddFName;
    private System.Windows.Forms.TextBox t_AddLName;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    #endregion

    #region Constructor
    /// <summary>
    /// InitializeComponent must run first because LoadData writes into the controls; the
    /// constructor throws if the key does not match exactly one row.
    /// </summary>
    public AllaNor_Detail(ConnMgr inConnMgr, PrimaryKey inMyTestKey)
    {
      InitializeComponent();
      mConnMgr = inConnMgr;
      mMyTestKey = inMyTestKey;
      LoadData();
    }
    #endregion

    #region Load

    /// <summary>
    /// Runs one joined query for the current key and rebuilds all key fields, the label and textbox
    /// contents, and the enabled state; it is called again after each move to a linked exam.
    /// </summary>
    private void LoadData()
    {
      // Get mytest details
      string s = "SELECT employees.FirstName, employees.LastName, mytests.Examinee, "
          + "FName, LName, mytests.Requestor,mytests.FK_Payment, Scope, Amount, DateTime, mytests.Status,"
          + "Relationship.Name AS RelationshipName, Reason.Name AS ReasonName, mytests.FK_SchPolygraph,"
          + "testtypes0.Name AS TestType0, testtypes0.PK_Index AS TestTypeKey0, poly_auths0.Fee_SelfPay AS Fee_SelfPay0,"
          + "testtypes1.Name AS TestType1, testtypes1.PK_Index AS TestTypeKey1, poly_auths1.Fee_SelfPay AS Fee_SelfPay1,"
          + "mytests.PolyAuthIndex, FK_PolyAuths0, FK_PolyAuths1, mytests.FKLinkedExam, prevTest.PK_Index AS FKLinkedExamPrev,"
          + "mytests.PK_Index, mytests.CreatedDate, mytests.Add_FName, mytests.Add_LName,"
          + "clients.PK_Index AS ClientKey, clients.Name AS ClientName,"
          + "mytests.Detail, mytests.R1, mytests.R2, mytests.R3, mytests.R4,"
          + "prevTest.Examinee AS prevExaminee, prevTest.Detail AS pDetail, prevTest.R1 AS pR1, prevTest.R2 AS pR2, prevTest.R3 AS pR3, prevTest.R4 AS pR4 "
        + " FROM mytests "

          + "INNER JOIN mytest_elements AS Relationship ON Relationship.PK_Index=mytests.Relationship "
          + "INNER JOIN mytest_elements AS Reason ON Reason.PK_Index=mytests.Reason "
          + "INNER JOIN employees ON mytests.Examinee=employees.PK_Index "
          + "INNER JOIN contacts ON mytests.Requestor=contacts.PK_Index "
          + "INNER JOIN mytest_types ON mytests.FK_MyTestTypes=mytest_types.PK_Index "
          + "INNER JOIN poly_auths AS poly_auths0 ON mytest_types.FK_PolyAuths0=poly_auths0.PK_Index "
          + "INNER JOIN testtypes AS testtypes0 ON poly_auths0.FK_TestTypes=testtypes0.PK_Index "
          + "INNER JOIN contracts ON poly_auths0.FK_Contracts=contracts.PK_Index "
          + "INNER JOIN clients ON contracts.FK_Clients=clients.PK_Index "
          + "LEFT JOIN poly_auths AS poly_auths1 ON mytest_types.FK_PolyAuths1=poly_auths1.PK_Index "
          + "LEFT JOIN testtypes AS testtypes1 ON poly_auths1.FK_TestTypes=testtypes1.PK_Index "
          + "LEFT JOIN sch_polygraph ON mytests.FK_SchPolygraph=sch_polygraph.PK_Index "
          + "LEFT JOIN payments ON mytests.FK_Payment=payments.PK_Index "
          + "LEFT JOIN mytests AS prevTest ON prevTest.FKLinkedExam=mytests.PK_Index "

          + "WHERE " + PrimaryKey.WhereClauseForTable("mytests");
      // The WHERE text comes from PrimaryKey.WhereClauseForTable, and AddWhereParms below binds
      // its parameters from mMyTestKey.
      Query q = new Query(mConnMgr, s, "mytests", false);
      mMyTestKey.AddWhereParms(q);
      System.Data.DataTable t = q.Run();
      q.Close();
      // Besides a missing row, more than one row also lands here if several mytests rows set
      // FKLinkedExam to this exam, because the prevTest LEFT JOIN then repeats the row.
      if (t.Rows.Count != 1)
        throw new System.Exception("Invalid test key");
      System.Data.DataRow dr = t.Rows[0];

      // These are unboxing casts, so Scope must come back as an int and Status as a byte, or an
      // InvalidCastException is thrown.
      mScope = (SelfTests.EScope)(int)dr["Scope"];
      mStatus = (SelfTests.ETestStatus)(byte)dr["Status"];
      mRequestorKey = new PrimaryKey(dr, "Requestor", PrimaryKey.EOwner.eUnknown);
      mExamineeKey = new PrimaryKey(dr, "Examinee", PrimaryKey.EOwner.eUnknown);
      mClientKey = new PrimaryKey(dr, "ClientKey", PrimaryKey.EOwner.eUnknown);

      // PolyAuthIndex picks the column suffix: with 1, the key, test type and fee come from
      // FK_PolyAuths1, TestTypeKey1 and Fee_SelfPay1, which are filled by the LEFT JOINs on
      // poly_auths1 and testtypes1.
      int polyAuthIndex = (int)dr["PolyAuthIndex"];
      mPolyAuthKey = new PrimaryKey(dr, "FK_PolyAuths" + polyAuthIndex.ToString(), PrimaryKey.EOwner.eUnknown);
      mTestTypeKey = new PrimaryKey(dr, "TestTypeKey" + polyAuthIndex.ToString(), PrimaryKey.EOwner.eUnknown);
      mFee = Convert.ToDecimal((float)dr["Fee_SelfPay" + polyAuthIndex.ToString()]);

      // Linked mytests
      if (!dr.IsNull("FKLinkedExam"))
        mLinkedExamPrev = new PrimaryKey(dr, "FKLinkedExam", PrimaryKey.EOwner.eUnknown);
      else
        mLinkedExamPrev = null;
      // FKLinkedExamPrev is the alias for prevTest.PK_Index, the row that links to this one, so it
      // feeds mLinkedExam (Next).
      if (!dr.IsNull("FKLinkedExamPrev"))
        mLinkedExam = new PrimaryKey(dr, "FKLinkedExamPrev", PrimaryKey.EOwner.eUnknown);
      else
        mLinkedExam = null;
      
      // Payment
      if (!dr.IsNull("FK_Payment"))
        mPaymentKey = new PrimaryKey(dr, "FK_Payment", PrimaryKey.EOwner.eUnknown);
      else
        mPaymentKey = null;

      // Schedule
      if (!dr.IsNull("FK_SchPolygraph"))
        mSchKey = new PrimaryKey(dr, "FK_SchPolygraph", PrimaryKey.EOwner.eUnknown);
      else
        mSchKey = null;

      // Both arrows appear when either link exists, but each is enabled only when its own
      // direction has a target.
      bool vis = ((mLinkedExam != null) || (mLinkedExamPrev != null));
      b_NextExam.Enabled = (mLinkedExam != null);
      b_PrevExam.Enabled = (mLinkedExamPrev != null);
      b_NextExam.Visible = b_PrevExam.Visible = vis;

      l_Examinee.Text = $"{dr["LastName"]}, {dr["FirstName"]}";
      l_Requestor.Text = $"{dr["LName"]}, {dr["FName"]}";
      // With no payment and a fee of 150 this reads "payment due: $150.00"; with a 75 payment it
      // reads "$75.00 of $150.00" (the currency format follows the current culture).
      l_Payment.Text = dr.IsNull("FK_Payment") ? $"payment due: {mFee:C}" : $"{(decimal)dr["Amount"]:C} of {mFee:C}";
      // DateTime comes from the sch_polygraph LEFT JOIN, so it is read only when FK_SchPolygraph
      // is set.
      l_ScheduledDate.Text = dr.IsNull("FK_SchPolygraph") ? "not scheduled" : ((DateTime)dr["DateTime"]).ToShortDateString();
      l_Scope.Text = mScope.ToString();
      l_SetupDate.Text = ((DateTime)dr["CreatedDate"]).ToShortDateString();
      l_Status.Text = mStatus.ToString();
      // The as-string casts turn DBNull into null, which leaves the control empty.
      l_TestType.Text = dr["TestType" + polyAuthIndex.ToString()] as string;
      t_Details.Text = dr["Detail"] as string;
      t_AddFName.Text = dr["Add_FName"] as string;
      t_AddLName.Text = dr["Add_LName"] as string;
      t_R1.Text = dr["R1"] as string;
      t_R2.Text = dr["R2"] as string;
      t_R3.Text = dr["R3"] as string;
      t_R4.Text = dr["R4"] as string;

      // Statuses with a numeric value of 20 or below allow editing; higher ones make the text
      // fields, Save and Cancel Exam read-only.
      bool e = ((int)mStatus <= 20);
      t_Details.Enabled = e;
      t_R1.Enabled = e;
      t_R2.Enabled = e;
      t_R3.Enabled = e;
      t_R4.Enabled = e;      
      b_CancelExam.Enabled = e;
      b_ReleaseExam.Enabled = (mStatus == SelfTests.ETestStatus.Holding);
      b_Save.Enabled = e;
      b_ScheduleExam.Enabled = (e || (mSchKey != null)); // for now, can edit if already scheduled
      b_Payment.Enabled = (e || (mPaymentKey != null)); // for now, can create payment or edit existing

      // Only pDetail is cleared here; the examinee check below decides whether the previous exam's
      // text is copied.
      pDetail = null;
      if (!dr.IsNull("prevExaminee"))
      {
        PrimaryKey prevExaminee = new PrimaryKey(dr, "prevExaminee", PrimaryKey.EOwner.eUnknown);
        // Uses PrimaryKey's == operator to compare with this exam's examinee.
        if (prevExaminee == mExamineeKey)
        {
          pDetail = dr["pDetail"] as string;
          pR1 = dr["pR1"] as string;
          pR2 = dr["pR2"] as string;
          pR3 = dr["pR3"] as string;
          pR4 = dr["pR4"] as string;
        }
      }
    }

    #endregion

    #region Buttons

    /// <summary>
    /// Only the label is refreshed after the dialog; mRequestorKey and the mytests row are left as
    /// they are.
    /// </summary>
    private void b_Requestor_Click(object sender, System.EventArgs e)
    {
      EditContact d = new EditContact(mConnMgr, mRequestorKey); // edit what's being used
      if (d.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
        return;
      l_Requestor.Text = d.LastName + ", " + d.FirstName;
    } // b_Requestor_Click

    /// <summary>
    /// The examinee is edited in place under the same key, so only the displayed name needs
    /// refreshing.
    /// </summary>
    private void b_Examinee_Click(object sender, System.EventArgs e)
    {
      EditPerson d = new EditPerson(mConnMgr, mExamineeKey);
      if (d.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
        return;
      l_Examinee.Text = d.LastName + ", " + d.FirstName;
    }

    /// <summary>
    /// Opens a modeless note pad owned by this exam with full-control permissions, so it can stay
    /// open while the form is used.
    /// </summary>
    private void b_NotePad_Click(object sender, System.EventArgs e)
    {
      HQ.Sales.NotePad d = HQ.Sales.NotePad.GetNotePad(mConnMgr, PrimaryKey.EOwner.eMyTest, mMyTestKey, HQ.Sales.Notes.EPerms.eFullControl, true);
      d.Show();
    } // b_NotePad_Click

    /// <summary>
    /// Refuses a second booking and refuses cancelled or complete exams, then books a polygraph and
    /// links it to this row.
    /// </summary>
    private void b_ScheduleExam_Click(object sender, System.EventArgs e)
    {
      if (mSchKey != null) // already scheduled - don't duplicate!
      {
        System.Windows.Forms.MessageBox.Show(this, "Under construction - exam is already scheduled; use Edit Schedule in Polygraphs", "Under Construction");
        return;
      }
      if((mStatus == SelfTests.ETestStatus.Cancelled) || (mStatus == SelfTests.ETestStatus.Complete))
      {
        System.Windows.Forms.MessageBox.Show(this, "This exam cannot be scheduled.", "Error");
        return;
      }

      // The default slot is tomorrow at 08:00; opened on a Monday, the dialog starts on Tuesday
      // 08:00 local time.
      DateTime d = DateTime.Today;
      d = d.AddDays(1);
      var s = new ScheduleOnePolygraph(mConnMgr, d.AddHours(8), mTestTypeKey, mClientKey, mPolyAuthKey, CLang.Default, null, null, mExamineeKey);
      if (s.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
        return;

      // The dialog saves only a booking it made itself; this one is the caller's to save.
      ScheduleOnePolygraph.DoSave(mConnMgr, s.Poly);
      // The key is read only after DoSave, so the booking already exists when FK_SchPolygraph is
      // written.
      mSchKey = s.Poly.Key;

      string q = "UPDATE mytests SET FK_SchPolygraph=@FK_SchPolygraph WHERE " + PrimaryKey.WhereClause;
      NonQuery nonQuery = new NonQuery(mConnMgr, q);
      mMyTestKey.AddWhereParms(nonQuery);
      nonQuery.AddInputParameter("@FK_SchPolygraph", mSchKey);
      nonQuery.Run();
      nonQuery.Close();
    }

    /// <summary>
    /// Edits the linked payment or creates one owned by this exam, with the examinee label as the
    /// payer name and mFee as the amount.
    /// </summary>
    private void b_Payment_Click(object sender, System.EventArgs e)
    {
      bool newPayment = mPaymentKey == null;
      HQ.Accounting.PaymentDetails p;
      if (mPaymentKey != null)
        p = new HQ.Accounting.PaymentDetails(mConnMgr, mPaymentKey, false);
      else
        p = new HQ.Accounting.PaymentDetails(mConnMgr, (PrimaryKey.EOwner.eMyTest, mMyTestKey), (string)l_Examinee.Text,
              null, mFee, false, false, false);
      if (p.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
        return;

      // Only a new payment has to be linked back to the mytests row; an existing one is already
      // referenced by FK_Payment.
      if (newPayment)
      {
        mPaymentKey = p.Payment.PaymentKey;
        string q = "UPDATE mytests SET FK_Payment=@FK_Payment WHERE " + PrimaryKey.WhereClause;
        NonQuery nonQuery = new NonQuery(mConnMgr, q);
        mMyTestKey.AddWhereParms(nonQuery);
        nonQuery.AddInputParameter("@FK_Payment", mPaymentKey);
        nonQuery.Run();
        nonQuery.Close();
      }

      // Shows the amount from the dialog against the fee, in the same format LoadData uses.
      l_Payment.Text = $"{p.Payment.Amount:C} of {mFee:C}";
    }

    /// <summary>
    /// The confirmation defaults to No (Button2), so pressing Enter does not cancel the exam.
    /// </summary>
    private void b_CancelExam_Click(object sender, System.EventArgs e)
    {
      if (System.Windows.Forms.MessageBox.Show(this, "Are you sure you want to cancel this exam?", "Cancel Exam?", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No)
        return;

      l_Status.Text = SelfTests.ETestStatus.Cancelled.ToString();
      string q = "UPDATE mytests SET Status=@Status WHERE "  + PrimaryKey.WhereClause;
      NonQuery nonQuery = new NonQuery(mConnMgr, q);
      mMyTestKey.AddWhereParms(nonQuery);
      // Status is written as an int, while LoadData reads it back as a byte.
      nonQuery.AddInputParameter("@Status", (int)SelfTests.ETestStatus.Cancelled);
      nonQuery.Run();
      nonQuery.Close();

      // Logs a cancellation event against this exam with the current user's name.
      HQ.ActionSys.Event ev = new HQ.ActionSys.Event(Tests.ETestEvents.eMyTestCancelled, mMyTestKey);
      ev.Comments = $"Exam cancelled by {mConnMgr.UserName}";
      ev.Save(mConnMgr);

      // The local state and controls are updated to match the database without reloading.
      mStatus = SelfTests.ETestStatus.Cancelled;
      l_Status.Text = mStatus.ToString();
      b_ReleaseExam.Enabled = false;
      b_CancelExam.Enabled = false;
      t_Details.Enabled = false;
      t_R1.Enabled = false;
      t_R2.Enabled = false;
      t_R3.Enabled = false;
      t_R4.Enabled = false;

      System.Windows.Forms.MessageBox.Show(this, "The exam has been cancelled.", "Cancelled");
    } 

    /// <summary>
    /// Moves a Holding exam to Setup; for Attorney scope it first saves, builds a test series from
    /// the current questions and logs a creation event.
    /// </summary>
    private void b_ReleaseExam_Click(object sender, System.EventArgs e)
    {
      if (mStatus != SelfTests.ETestStatus.Holding)
        return;

      if (System.Windows.Forms.MessageBox.Show(this, "Are you sure you want to release this exam?", "Release Exam?", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No)
        return;

      // create TestSeries and add the questions
      if (mScope == SelfTests.EScope.Attorney)
      {
        // save details now because the TestSeries is immutable
        DoSave();
        // Uses the examinee, test type, poly auth and schedule keys; a null result skips the link
        // and the questions, but the event and the status change still follow.
        PrimaryKey tsKey = HQ.PolygraphDetail.CreateTestSeries(mConnMgr, mExamineeKey, mTestTypeKey, mPolyAuthKey, mSchKey);
        if (tsKey != null)
        {
          // save TestSeries key        
          string q = "UPDATE mytests SET FK_TestSeries=@FK_TestSeries WHERE " + PrimaryKey.WhereClause;
          NonQuery n = new NonQuery(mConnMgr, q);
          mMyTestKey.AddWhereParms(n);
          n.AddInputParameter("@FK_TestSeries", tsKey);
          n.Run();
          n.Close();

          // save questions
          string s = t_R1.Text.Trim();
          if (s.Length > 0)
            HQ.PolygraphDetail.ModifyQuestion(mConnMgr, tsKey, mTestTypeKey, "R1", Tests.EQuestionTypes.eExamRelevant, s);
          s = t_R2.Text.Trim();
          if (s.Length > 0)
            HQ.PolygraphDetail.ModifyQuestion(mConnMgr, tsKey, mTestTypeKey, "R2", Tests.EQuestionTypes.eExamRelevant, s);
          s = t_R3.Text.Trim();
          if (s.Length > 0)
            HQ.PolygraphDetail.ModifyQuestion(mConnMgr, tsKey, mTestTypeKey, "R3", Tests.EQuestionTypes.eExamRelevant, s);
          s = t_R4.Text.Trim();
          if (s.Length > 0)
            HQ.PolygraphDetail.ModifyQuestion(mConnMgr, tsKey, mTestTypeKey, "R4", Tests.EQuestionTypes.eExamRelevant, s);
        }

        HQ.ActionSys.Event ev = new HQ.ActionSys.Event(Tests.ETestEvents.eMyTestCreated, mMyTestKey);
        ev.Comments = $"Exam created by {mConnMgr.UserName}";
        ev.Save(mConnMgr);
      }

      // Every scope that reaches this point ends in Setup, whether or not a test series was
      // created.
      mStatus = SelfTests.ETestStatus.Setup;
      string q2 = "UPDATE mytests SET Status=@Status WHERE " + PrimaryKey.WhereClause;
      NonQuery n2 = new NonQuery(mConnMgr, q2);
      mMyTestKey.AddWhereParms(n2);
      n2.AddInputParameter("@Status", (int)mStatus);
      n2.Run();
      n2.Close();

      l_Status.Text = mStatus.ToString();
      b_ReleaseExam.Enabled = false;
      
      System.Windows.Forms.MessageBox.Show(this, "The exam has been released.", "Complete");

    }

    /// <summary>
    /// Saves and closes with OK; other handlers have already written their own changes to the
    /// database.
    /// </summary>
    private void b_Save_Click(object sender, System.EventArgs e)
    {
      DoSave();
      DialogResult = System.Windows.Forms.DialogResult.OK;
      Close();
    }

    /// <summary>
    /// Writes the detail, added-name and question fields of the current row; empty question boxes
    /// are stored as NULL, while detail and names are written as typed, even when empty.
    /// </summary>
    private void DoSave()
    {
      string R1 = string.IsNullOrEmpty(t_R1.Text) ? null : t_R1.Text;
      string R2 = string.IsNullOrEmpty(t_R2.Text) ? null : t_R2.Text;
      string R3 = string.IsNullOrEmpty(t_R3.Text) ? null : t_R3.Text;
      string R4 = string.IsNullOrEmpty(t_R4.Text) ? null : t_R4.Text;

      string qq = "UPDATE mytests SET Detail=@Detail, Add_FName=@Add_FName, Add_LName=@Add_LName, R1=@R1, R2=@R2, R3=@R3, R4=@R4 WHERE " + PrimaryKey.WhereClause;
      NonQuery n = new NonQuery(mConnMgr, qq);
      mMyTestKey.AddWhereParms(n);
      n.AddInputParameter("@Detail", t_Details.Text);
      n.AddInputParameter("@Add_FName", t_AddFName.Text);
      n.AddInputParameter("@Add_LName", t_AddLName.Text);
      n.AddInputParameter("@R1", R1);
      n.AddInputParameter("@R2", R2);
      n.AddInputParameter("@R3", R3);
      n.AddInputParameter("@R4", R4);
      n.Run();
      n.Close();
    }

    /// <summary>
    /// Saves the current exam, remembers it as the back target, and loads the exam that links to
    /// it.
    /// </summary>
    private void b_NextExam_Click(object sender, System.EventArgs e)
    {
      if (mLinkedExam == null)
        return;

      DoSave();

      mLinkedExamPrev = mMyTestKey;
      mMyTestKey = mLinkedExam;
      LoadData();
    }

    /// <summary>
    /// Saves before leaving; LoadData then reads both link keys again from the exam it loads.
    /// </summary>
    private void b_PrevExam_Click(object sender, System.EventArgs e)
    {
      if (mLinkedExamPrev == null)
        return;

      DoSave();

      mMyTestKey = mLinkedExamPrev;
      mLinkedExamPrev = null;
      LoadData();
    }

    private void b_Documents_Click(object sender, System.EventArgs e)
    {
      Documents d = new Documents(mConnMgr, PrimaryKey.EOwner.eMyTest, mMyTestKey);
      d.ShowDialog(this);
    }

    /// <summary>
    /// Shows read-only text from the previous exam in a dialog with only a cancel button; when
    /// there is no text it opens nothing.
    /// </summary>
    private void ShowInfo(string inTitle, string inText)
    {
      if (inText == null)
        return;
      GetComment d = new GetComment(GetComment.EButtonStyle.eCancel, inTitle, "Changes will not be saved!", inText);
      d.ShowDialog(this);
    }

    /// <summary>
    /// The Detail and R1 to R4 labels act as buttons that show the matching text from the previous
    /// exam.
    /// </summary>
    private void l_Detail_Click(object sender, EventArgs e)
    {
      ShowInfo("Detail from previous exam", pDetail);
    }

    private void l_R1_Click(object sender, EventArgs e)
    {
      ShowInfo("R1 from previous exam", pR1);
    }

    private void l_R2_Click(object sender, EventArgs e)
    {
      ShowInfo("R2 from previous exam", pR2);
    }

    private void l_R3_Click(object sender, EventArgs e)
    {
      ShowInfo("R3 from previous exam", pR3);
    }

    private void l_R4_Click(object sender, EventArgs e)
    {
      ShowInfo("R4 from previous exam", pR4);
    }

    /// <summary>
    /// b_Cancel is also the form's CancelButton, so Escape closes through here without saving.
    /// </summary>
    private void b_Cancel_Click(object sender, System.EventArgs e)
    {
      DialogResult = System.Windows.Forms.DialogResult.Cancel;
      Close();
    }

    #endregion

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Only the designer's components container is disposed here; the controls are released by
      // base.Dispose.
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the controls, loads layout and text from the form's resources, and wires the
    /// handlers; b_Save is the AcceptButton, and with ControlBox off the form closes only through
    /// its buttons.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AllaNor_Detail));
      this.b_Save = new System.Windows.Forms.Button();
      this.b_Cancel = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.l_Status = new System.Windows.Forms.Label();
      this.l_Scope = new System.Windows.Forms.Label();
      this.l_SetupDate = new System.Windows.Forms.Label();
      this.l_ScheduledDate = new System.Windows.Forms.Label();
      this.l_Requestor = new System.Windows.Forms.Label();
      this.l_Examinee = new System.Windows.Forms.Label();
      this.l_Detail = new System.Windows.Forms.Label();
      this.t_Details = new System.Windows.Forms.TextBox();
      this.t_R1 = new System.Windows.Forms.TextBox();
      this.l_R1 = new System.Windows.Forms.Label();
      this.t_R2 = new System.Windows.Forms.TextBox();
      this.l_R2 = new System.Windows.Forms.Label();
      this.t_R3 = new System.Windows.Forms.TextBox();
      this.l_R3 = new System.Windows.Forms.Label();
      this.t_R4 = new System.Windows.Forms.TextBox();
      this.l_R4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.l_TestType = new System.Windows.Forms.Label();
      this.l_Payment = new System.Windows.Forms.Label();
      this.b_CancelExam = new System.Windows.Forms.Button();
      this.b_ScheduleExam = new System.Windows.Forms.Button();
      this.b_ReleaseExam = new System.Windows.Forms.Button();
      this.b_NotePad = new System.Windows.Forms.Button();
      this.b_Examinee = new System.Windows.Forms.Button();
      this.b_Requestor = new System.Windows.Forms.Button();
      this.b_Payment = new System.Windows.Forms.Button();
      this.b_NextExam = new System.Windows.Forms.Button();
      this.b_PrevExam = new System.Windows.Forms.Button();
      this.b_Documents = new System.Windows.Forms.Button();
      this.label4 = new System.Windows.Forms.Label();
      this.t_AddFName = new System.Windows.Forms.TextBox();
      this.t_AddLName = new System.Windows.Forms.TextBox();
      this.SuspendLayout();
      // 
      // b_Save
      // 
      resources.ApplyResources(this.b_Save, "b_Save");
      this.b_Save.Name = "b_Save";
      this.b_Save.UseVisualStyleBackColor = true;
      this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
      // 
      // b_Cancel
      // 
      resources.ApplyResources(this.b_Cancel, "b_Cancel");
      this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.b_Cancel.Name = "b_Cancel";
      this.b_Cancel.UseVisualStyleBackColor = true;
      this.b_Cancel.Click += new System.EventHandler(this.b_Cancel_Click);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // l_Status
      // 
      resources.ApplyResources(this.l_Status, "l_Status");
      this.l_Status.Name = "l_Status";
      // 
      // l_Scope
      // 
      resources.ApplyResources(this.l_Scope, "l_Scope");
      this.l_Scope.Name = "l_Scope";
      // 
      // l_SetupDate
      // 
      resources.ApplyResources(this.l_SetupDate, "l_SetupDate");
      this.l_SetupDate.Name = "l_SetupDate";
      // 
      // l_ScheduledDate
      // 
      resources.ApplyResources(this.l_ScheduledDate, "l_ScheduledDate");
      this.l_ScheduledDate.Name = "l_ScheduledDate";
      // 
      // l_Requestor
      // 
      resources.ApplyResources(this.l_Requestor, "l_Requestor");
      this.l_Requestor.Name = "l_Requestor";
      // 
      // l_Examinee
      // 
      resources.ApplyResources(this.l_Examinee, "l_Examinee");
      this.l_Examinee.Name = "l_Examinee";
      // 
      // l_Detail
      // 
      resources.ApplyResources(this.l_Detail, "l_Detail");
      this.l_Detail.Name = "l_Detail";
      this.l_Detail.Click += new System.EventHandler(this.l_Detail_Click);
      // 
      // t_Details
      // 
      resources.ApplyResources(this.t_Details, "t_Details");
      this.t_Details.Name = "t_Details";
      // 
      // t_R1
      // 
      resources.ApplyResources(this.t_R1, "t_R1");
      this.t_R1.Name = "t_R1";
      // 
      // l_R1
      // 
      resources.ApplyResources(this.l_R1, "l_R1");
      this.l_R1.Name = "l_R1";
      this.l_R1.Click += new System.EventHandler(this.l_R1_Click);
      // 
      // t_R2
      // 
      resources.ApplyResources(this.t_R2, "t_R2");
      this.t_R2.Name = "t_R2";
      // 
      // l_R2
      // 
      resources.ApplyResources(this.l_R2, "l_R2");
      this.l_R2.Name = "l_R2";
      this.l_R2.Click += new System.EventHandler(this.l_R2_Click);
      // 
      // t_R3
      // 
      resources.ApplyResources(this.t_R3, "t_R3");
      this.t_R3.Name = "t_R3";
      // 
      // l_R3
      // 
      resources.ApplyResources(this.l_R3, "l_R3");
      this.l_R3.Name = "l_R3";
      this.l_R3.Click += new System.EventHandler(this.l_R3_Click);
      // 
      // t_R4
      // 
      resources.ApplyResources(this.t_R4, "t_R4");
      this.t_R4.Name = "t_R4";
      // 
      // l_R4
      // 
      resources.ApplyResources(this.l_R4, "l_R4");
      this.l_R4.Name = "l_R4";
      this.l_R4.Click += new System.EventHandler(this.l_R4_Click);
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // l_TestType
      // 
      resources.ApplyResources(this.l_TestType, "l_TestType");
      this.l_TestType.Name = "l_TestType";
      // 
      // l_Payment
      // 
      resources.ApplyResources(this.l_Payment, "l_Payment");
      this.l_Payment.Name = "l_Payment";
      // 
      // b_CancelExam
      // 
      resources.ApplyResources(this.b_CancelExam, "b_CancelExam");
      this.b_CancelExam.Image = global::HQ.Properties.Resources.red_x;
      this.b_CancelExam.Name = "b_CancelExam";
      this.b_CancelExam.UseVisualStyleBackColor = true;
      this.b_CancelExam.Click += new System.EventHandler(this.b_CancelExam_Click);
      // 
      // b_ScheduleExam
      // 
      resources.ApplyResources(this.b_ScheduleExam, "b_ScheduleExam");
      this.b_ScheduleExam.Image = global::HQ.Properties.Resources.date;
      this.b_ScheduleExam.Name = "b_ScheduleExam";
      this.b_ScheduleExam.UseVisualStyleBackColor = true;
      this.b_ScheduleExam.Click += new System.EventHandler(this.b_ScheduleExam_Click);
      // 
      // b_ReleaseExam
      // 
      resources.ApplyResources(this.b_ReleaseExam, "b_ReleaseExam");
      this.b_ReleaseExam.Image = global::HQ.Properties.Resources.assign;
      this.b_ReleaseExam.Name = "b_ReleaseExam";
      this.b_ReleaseExam.UseVisualStyleBackColor = true;
      this.b_ReleaseExam.Click += new System.EventHandler(this.b_ReleaseExam_Click);
      // 
      // b_NotePad
      // 
      resources.ApplyResources(this.b_NotePad, "b_NotePad");
      this.b_NotePad.Image = global::HQ.Properties.Resources.note;
      this.b_NotePad.Name = "b_NotePad";
      this.b_NotePad.UseVisualStyleBackColor = true;
      this.b_NotePad.Click += new System.EventHandler(this.b_NotePad_Click);
      // 
      // b_Examinee
      // 
      resources.ApplyResources(this.b_Examinee, "b_Examinee");
      this.b_Examinee.Image = global::HQ.Properties.Resources.user;
      this.b_Examinee.Name = "b_Examinee";
      this.b_Examinee.UseVisualStyleBackColor = true;
      this.b_Examinee.Click += new System.EventHandler(this.b_Examinee_Click);
      // 
      // b_Requestor
      // 
      resources.ApplyResources(this.b_Requestor, "b_Requestor");
      this.b_Requestor.Image = global::HQ.Properties.Resources.client;
      this.b_Requestor.Name = "b_Requestor";
      this.b_Requestor.UseVisualStyleBackColor = true;
      this.b_Requestor.Click += new System.EventHandler(this.b_Requestor_Click);
      // 
      // b_Payment
      // 
      resources.ApplyResources(this.b_Payment, "b_Payment");
      this.b_Payment.Image = global::HQ.Properties.Resources.Cash32;
      this.b_Payment.Name = "b_Payment";
      this.b_Payment.UseVisualStyleBackColor = true;
      this.b_Payment.Click += new System.EventHandler(this.b_Payment_Click);
      // 
      // b_NextExam
      // 
      resources.ApplyResources(this.b_NextExam, "b_NextExam");
      this.b_NextExam.Image = global::HQ.Properties.Resources.forward;
      this.b_NextExam.Name = "b_NextExam";
      this.b_NextExam.UseVisualStyleBackColor = true;
      this.b_NextExam.Click += new System.EventHandler(this.b_NextExam_Click);
      // 
      // b_PrevExam
      // 
      resources.ApplyResources(this.b_PrevExam, "b_PrevExam");
      this.b_PrevExam.Image = global::HQ.Properties.Resources.back;
      this.b_PrevExam.Name = "b_PrevExam";
      this.b_PrevExam.UseVisualStyleBackColor = true;
      this.b_PrevExam.Click += new System.EventHandler(this.b_PrevExam_Click);
      // 
      // b_Documents
      // 
      resources.ApplyResources(this.b_Documents, "b_Documents");
      this.b_Documents.Image = global::HQ.Properties.Resources.folder;
      this.b_Documents.Name = "b_Documents";
      this.b_Documents.UseVisualStyleBackColor = true;
      this.b_Documents.Click += new System.EventHandler(this.b_Documents_Click);
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // t_AddFName
      // 
      resources.ApplyResources(this.t_AddFName, "t_AddFName");
      this.t_AddFName.Name = "t_AddFName";
      // 
      // t_AddLName
      // 
      resources.ApplyResources(this.t_AddLName, "t_AddLName");
      this.t_AddLName.Name = "t_AddLName";
      // 
      // AllaNor_Detail
      // 
      this.AcceptButton = this.b_Save;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.b_Cancel;
      this.ControlBox = false;
      this.Controls.Add(this.t_AddLName);
      this.Controls.Add(this.t_AddFName);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.b_Documents);
      this.Controls.Add(this.b_PrevExam);
      this.Controls.Add(this.b_NextExam);
      this.Controls.Add(this.b_Payment);
      this.Controls.Add(this.b_CancelExam);
      this.Controls.Add(this.b_ScheduleExam);
      this.Controls.Add(this.l_Payment);
      this.Controls.Add(this.l_TestType);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.b_ReleaseExam);
      this.Controls.Add(this.t_R4);
      this.Controls.Add(this.l_R4);
      this.Controls.Add(this.t_R3);
      this.Controls.Add(this.l_R3);
      this.Controls.Add(this.t_R2);
      this.Controls.Add(this.l_R2);
      this.Controls.Add(this.t_R1);
      this.Controls.Add(this.l_R1);
      this.Controls.Add(this.t_Details);
      this.Controls.Add(this.b_NotePad);
      this.Controls.Add(this.l_Detail);
      this.Controls.Add(this.b_Examinee);
      this.Controls.Add(this.b_Requestor);
      this.Controls.Add(this.l_Examinee);
      this.Controls.Add(this.l_Requestor);
      this.Controls.Add(this.l_ScheduledDate);
      this.Controls.Add(this.l_SetupDate);
      this.Controls.Add(this.l_Scope);
      this.Controls.Add(this.l_Status);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.b_Cancel);
      this.Controls.Add(this.b_Save);
      this.Name = "AllaNor_Detail";
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}
