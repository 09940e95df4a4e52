/*
 * Runs a payroll review window in which the left list shows the employees of one payroll period
 * and the right side shows the chosen employee's totals and line items. A single shared instance
 * is created through Show and dropped when closed. Data flows one way: LoadPayrolls fills the
 * period combo and the Move To menu and picks a payroll, LoadPayroll loads its employees,
 * SelectEmployee fills the totals and builds the line item list, and SelectLineItem fills the
 * notes panel and the correction history. Buttons for accepting, reopening, disputing and moving
 * items save through mConnMgr and then redraw only the affected parts of this chain.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using HQ.App;


namespace HQ.Accounting {
  public partial class PayrollMgr : Form {
    #region SPayrollMgr
    /// <summary>
    /// Holds the only open window; SPayrollMgr_FormClosed resets it to null so the next Show call
    /// builds a fresh one.
    /// </summary>
    protected static PayrollMgr sPayrollMgr;

    /// <summary>
    /// Creates and shows the window on the first call, and on later calls only brings the existing
    /// one to the front, so inConnMgr is ignored once a window exists.
    /// </summary>
    public static PayrollMgr Show(ConnMgr inConnMgr) {
      if (sPayrollMgr == null) {
        sPayrollMgr = new PayrollMgr(inConnMgr);
        sPayrollMgr.FormClosed += new FormClosedEventHandler(SPayrollMgr_FormClosed);
        sPayrollMgr.Show();
      }
      sPayrollMgr.BringToFront();
      return sPayrollMgr;
    }

    static void SPayrollMgr_FormClosed(object sender, FormClosedEventArgs e) {
      sPayrollMgr = null;
    }
    #endregion

    #region Enums
    protected enum EMode { Normal, ReadOnly }
    public enum EStatus { Open = 0, Accepted = 10, Voided = 99 };
    #endregion

    #region Fields
    protected ConnMgr mConnMgr;
    /// <summary>
    /// Set once in the constructor from the accounting permission; ReadOnly hides the employee list
    /// and the editing buttons, and changes how SelectedEmployee and the Employees loads behave.
    /// </summary>
    protected EMode mMode;
    /// <summary>
    /// The payroll now on screen; LoadPayroll compares against it by reference to skip reloading
    /// the same object.
    /// </summary>
    protected NewPayroll mPayroll;
    /// <summary>
    /// The line item shown in the notes panel, or null; the edit, save and dispute handlers all act
    /// on it.
    /// </summary>
    protected PRLineItem mLineItem;
    protected List<NewPayroll> mPayrolls;
    #endregion

    #region Constructors
    protected PayrollMgr(ConnMgr inConnMgr) {
      InitializeComponent();
      new StringSorter(lv_Employees, 1, true);
      new MultiSorter(lv_LineItems, 1, new DateSorter(new int[] { 1 }), 2, new StringSorter(true));

      mConnMgr = inConnMgr;
      // In read-only mode the employee pane is collapsed, so the user sees only the employee rows
      // the read-only load returns, and SelectedEmployee treats a single row as selected.
      mMode = mConnMgr.Allows(Permissions.kAccounting) ? EMode.Normal : EMode.ReadOnly;
      if (mMode == EMode.ReadOnly) {
        splitContainer1.Panel1Collapsed = true;
        b_AcceptAllPayrolls.Visible = false;
        b_AcceptOnePayroll.Visible = false;
        b_EditLineItem.Visible = false;
        b_AddLineItem.Visible = false;
        b_OpenOnePayroll.Visible = false;
        b_Reconcile.Visible = false;
        t_LINotes.ReadOnly = true;
      } else {
        // The Move To context menu is attached only in normal mode, so read-only users cannot move
        // line items between payrolls.
        lv_LineItems.ContextMenuStrip = cm_LineItems;
      }

      LoadPayrolls();
    }
    #endregion

    #region Server Interface
    /// <summary>
    /// Rebuilds the combo and Move To menu from the payrolls of the last year and then loads one of
    /// them. Each payroll's label starts with "* " when accepted or "- " when voided, followed by
    /// its period start and end dates.
    /// </summary>
    private void LoadPayrolls() {
      mPayrolls = NewPayroll.LoadPayrolls(mConnMgr, DateTime.Today.AddYears(-1));

      mi_MoveTo.DropDownItems.Clear();
      cb_Payrolls.Items.Clear();
      NewPayroll current = null;
      // The server's current payroll key; when it is missing, currentKey stays null and only open
      // payrolls can be chosen.
      string currentKeyString = mConnMgr.GetServerValue("CURRENT_PAYROLL_KEY", null, false);
      PrimaryKey currentKey = (currentKeyString == null) ? null : new PrimaryKey(currentKeyString);
      foreach (NewPayroll p in mPayrolls) {
        string label = "";
        switch (p.Status) {
        case NewPayroll.EStatus.Accepted: label = "* "; break;
        case NewPayroll.EStatus.Voided: label = "- "; break;
        }
        label += p.PeriodStart.ToShortDateString() + " - " + p.PeriodEnd.ToShortDateString();

        PKListItem<NewPayroll> li = new PKListItem<NewPayroll>(label);
        li.Data = p;
        cb_Payrolls.Items.Add(li);

        // Each menu item's handler captures its own loop variable p, so picking an item moves the
        // line item to that item's payroll.
        PKMenuItem<NewPayroll> mi = new PKMenuItem<NewPayroll>(p.Key, label, delegate(object sender, EventArgs e) { MoveToHandler(p); });
        mi.Data = p;
        // Only open payrolls can receive moved items; UpdateMoveToMenu later narrows this further
        // for the selected employee.
        mi.Enabled = (p.Status == NewPayroll.EStatus.Open);
        mi_MoveTo.DropDownItems.Add(mi);
        // The choice ends as whichever payroll last met either test in list order, the stored
        // current key or an open status.
        if (p.Key == currentKey) current = p;
        else {
          if (p.Status == NewPayroll.EStatus.Open) current = p;
        }
      }
      if (current != null) LoadPayroll(current);
    }

    /// <summary>
    /// Moves the selected line item to another payroll after the user confirms. It saves the new
    /// payroll key, detaches the item from its employee, attaches it to the matching employee of
    /// the target payroll only when that payroll's employees are already loaded, and removes the
    /// row from the list.
    /// </summary>
    private void MoveToHandler(NewPayroll inPayroll) {
      PRLineItem li = SelectedLineItem;

      // Nothing happens when no item is selected or the item already belongs to the target
      // payroll.
      if (li == null || li.PayrollKey == inPayroll.Key) return;
      if (MessageBox.Show(this, AccountingLocalization.s_MoveLineItem, AccountingLocalization.s_MoveLineItemTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;

      li.PayrollKey = inPayroll.Key;
      li.Save(mConnMgr);
      li.Employee.Remove(li);
      if (inPayroll.EmployeesLoaded) {
        foreach (PREmployee e in inPayroll.Employees(mConnMgr, (mMode == EMode.ReadOnly))) {
          if (e.UserKey == li.Employee.UserKey) {
            e.Add(li);
            break;
          }
        }
      }
      lv_LineItems.Items.Remove(li);
    }

    private void cb_Payrolls_SelectedIndexChanged(object sender, EventArgs e) {
      PKListItem<NewPayroll> item = cb_Payrolls.SelectedItem as PKListItem<NewPayroll>;
      if (item != null) LoadPayroll(item.Data);
    }

    /// <summary>
    /// Colors the detail panel and sets the window title by payroll status: blue and "[Accepted]"
    /// for accepted, salmon and "[Voided]" for voided, and the designer's green with no suffix for
    /// open. Accept All is enabled only for an open payroll.
    /// </summary>
    protected void PayrollStatusChanged() {
      switch (mPayroll.Status) {
      case NewPayroll.EStatus.Accepted:
        p_Detail.BackColor = System.Drawing.Color.AliceBlue;
        Text = $"{AccountingLocalization.s_PayrollMgr} ({mPayroll.PeriodStart.ToShortDateString()}-{mPayroll.PeriodEnd.ToShortDateString()}) [{AccountingLocalization.s_Accepted}]";
        b_AcceptAllPayrolls.Enabled = false;
        break;
      case NewPayroll.EStatus.Voided:
        p_Detail.BackColor = System.Drawing.Color.Salmon;
        Text = $"{AccountingLocalization.s_PayrollMgr}({mPayroll.PeriodStart.ToShortDateString()}-{mPayroll.PeriodEnd.ToShortDateString()}) [{AccountingLocalization.s_Voided}]";
        b_AcceptAllPayrolls.Enabled = false;
        break;
      case NewPayroll.EStatus.Open:
        p_Detail.BackColor = System.Drawing.Color.FromArgb(231, 245, 235);
        Text = $"{AccountingLocalization.s_PayrollMgr} ({mPayroll.PeriodStart.ToShortDateString()}-{mPayroll.PeriodEnd.ToShortDateString()})";
        b_AcceptAllPayrolls.Enabled = true;
        break;
      }
      UpdateMoveToMenu();
    }

    /// <summary>
    /// For an open payroll, overrides the panel color with the selected employee's status: green
    /// when open, blue when closed, gray when hidden. Non-open payrolls keep the color set by
    /// PayrollStatusChanged.
    /// </summary>
    protected void SetupEmployeeStatusInfo() {
      if ((mPayroll.Status == NewPayroll.EStatus.Open) && (SelectedEmployee != null)) {
        switch (SelectedEmployee.Status) {
        case PREmployee.EStatus.Open: p_Detail.BackColor = System.Drawing.Color.FromArgb(231, 245, 235); break;
        case PREmployee.EStatus.Closed: p_Detail.BackColor = System.Drawing.Color.AliceBlue; break;
        case PREmployee.EStatus.Hidden: p_Detail.BackColor = System.Drawing.Color.LightGray; break;
        }
      }
    }

    /// <summary>
    /// mPayroll is assigned before the combo is synced because setting SelectedItem raises
    /// SelectedIndexChanged, which calls back here and then stops at the reference check.
    /// </summary>
    protected void LoadPayroll(NewPayroll inPayroll) {
      if (mPayroll == inPayroll) return;
      mPayroll = inPayroll;
      if (((cb_Payrolls.SelectedItem as PKListItem<NewPayroll>)?.Data != mPayroll)) {
        foreach (PKListItem<NewPayroll> i in cb_Payrolls.Items) {
          if (mPayroll == i.Data) {
            cb_Payrolls.SelectedItem = i;
            break;
          }
        }
      }

      PayrollStatusChanged();
      LoadEmployees();
      b_AcceptAllPayrolls.Enabled = (mPayroll.Status == NewPayroll.EStatus.Open);
    }

    /// <summary>
    /// Enables a Move To entry only when an employee is selected, the target payroll is open and is
    /// not the current one, and, if the same user appears in that payroll, that entry's employee
    /// status is Open. A target without that user stays enabled.
    /// </summary>
    protected void UpdateMoveToMenu() {
      PREmployee selected = SelectedEmployee;
      foreach (PKMenuItem<NewPayroll> i in mi_MoveTo.DropDownItems) {
        NewPayroll payroll = i.Data;
        bool enabled = (selected != null) && (payroll.Status == NewPayroll.EStatus.Open) && (payroll.Key != mPayroll.Key);
        if (enabled) {
          foreach (PREmployee e in payroll.Employees(mConnMgr, false)) {
            if (e.UserKey == selected.UserKey) {
              enabled = (e.Status == PREmployee.EStatus.Open);
              break;
            }
          }
        }
        i.Enabled = enabled;
      }
    }

    /// <summary>
    /// The old selection is read before Clear empties the list. The same user is then reselected,
    /// or else the logged-in user's own row; hidden employees are never listed.
    /// </summary>
    protected void LoadEmployees() {
      PREmployee selected = SelectedEmployee;
      SelectLineItem(null);
      lv_Employees.Items.Clear();
      List<PREmployee> list = mPayroll.Employees(mConnMgr, (mMode == EMode.ReadOnly));
      PREmployee newSelection = null;
      foreach (PREmployee e in list) {
        if (e.Status == PREmployee.EStatus.Hidden) continue;
        lv_Employees.Items.Add(e);
        if ((selected != null) && (selected.UserKey == e.UserKey)) newSelection = e;
        else {
          if ((newSelection == null) && (e.UserKey == mConnMgr.UserKey)) newSelection = e;
        }
      }
      if (newSelection != null) SelectEmployee(newSelection);
    }
    #endregion

    #region GUI Event Handlers
    protected PREmployee SelectedEmployee {
      get {
        // In read-only mode a single employee row counts as selected even if the user never
        // clicked it.
        if ((mMode == EMode.ReadOnly) && (lv_Employees.Items.Count == 1)) return (PREmployee)lv_Employees.Items[0];
        return (lv_Employees.SelectedItems.Count == 0) ? null : (PREmployee)lv_Employees.SelectedItems[0];
      }
    }

    private void mi_EditEmployee_Click(object sender, EventArgs e) {
      if (mMode == EMode.ReadOnly) return;
      PREmployee emp = SelectedEmployee;
      if ((emp == null) || (emp.EmployeeKey == null)) return;
      EditEmployee.GetWindow(emp.EmployeeKey, mConnMgr, MainForm.sMainForm);
    }

    private void mi_PayrollSettings_Click(object sender, EventArgs e) {
      if (mMode == EMode.ReadOnly) return;
      PREmployee emp = SelectedEmployee;
      if ((emp == null) || (emp.EmployeeKey == null)) return;
      PayrollDetails pd = new PayrollDetails(mConnMgr, emp.EmployeeKey);
      pd.ShowDialog(this);
    }

    private void lv_Employees_SelectedIndexChanged(object sender, EventArgs e) {
      PREmployee emp = SelectedEmployee;
      SelectEmployee(emp);
    }

    /// <summary>
    /// Clears the line item panel, marks inEmployee selected when it is not already, and then fills
    /// or blanks the totals. If setting Selected raises SelectedIndexChanged, the nested call finds
    /// the two employees equal and skips that step.
    /// </summary>
    protected void SelectEmployee(PREmployee inEmployee) {
      SelectLineItem(null);
      PREmployee emp = SelectedEmployee;
      if (emp != inEmployee) {
        inEmployee.Selected = true;
        emp = inEmployee;
      }

      if (emp == null) {
        b_AcceptOnePayroll.Enabled = false;
        b_OpenOnePayroll.Enabled = false;
        b_ExportOne.Enabled = false;
        l_Name.Text = "";
        l_Hours.Text = "";
        l_HourPay.Text = "";
        l_HourlyRate.Text = "";
        l_Exams.Text = "";
        l_ExamReserve.Text = "";
        l_ExamRate.Text = "";
        l_ExamPay.Text = "";
        l_ExamGross.Text = "";
        l_ExamHold.Text = "";
        l_TotalPay.Text = "";
        // With no employee, the panel color falls back to the payroll's status color.
        PayrollStatusChanged();
      } else {
        b_AcceptOnePayroll.Enabled = (emp.Status == PREmployee.EStatus.Open);
        b_OpenOnePayroll.Enabled = (emp.Status == PREmployee.EStatus.Closed);
        b_ExportOne.Enabled = true;
        l_Name.Text = emp.Name;
        l_Hours.Text = $"{emp.Hours}";
        l_HourPay.Text = $"{emp.HoursPay:C2}";
        l_HourlyRate.Text = $"{emp.HoursRate:C2}";
        l_Exams.Text = $"{emp.Exams}";
        l_ExamRate.Text = $"{emp.ExamRate}";
        l_ExamPay.Text = $"{emp.ExamTotal:C2}";
        l_ExamGross.Text = $"{emp.ExamGross:C2}";
        l_ExamHold.Text = $"{emp.ExamHold}";
        l_TotalPay.Text = $"{emp.TotalPay:C2}";
        // Shows reserve and floor together when both are positive. For example, a reserve of 50
        // and a floor of 20 shows "$50.00 \ <$20.00", a floor alone shows "<$20.00", and otherwise
        // only the reserve is shown, in the current culture's currency format.
        if ((emp.ExamReserve > 0) && (emp.ExamFloor > 0)) l_ExamReserve.Text = $"{emp.ExamReserve:C2} \\ <{emp.ExamFloor:C2}";
        else if (emp.ExamFloor > 0) l_ExamReserve.Text = $"<{emp.ExamFloor:C2}";
        else l_ExamReserve.Text = $"{emp.ExamReserve:C2}";
        SetupEmployeeStatusInfo();
      }
      UpdateMoveToMenu();
      BuildLineItems(emp);
    }

    /// <summary>
    /// Lists the employee's line items except those flagged Corrected, so each correction chain
    /// shows only its newest entry. A null employee or a null item list leaves the list empty.
    /// </summary>
    protected void BuildLineItems(PREmployee inEmployee) {
      SelectLineItem(null);
      lv_LineItems.Items.Clear();
      if (inEmployee?.LineItems == null) return;

      foreach (PRLineItem i in inEmployee.LineItems) {
        if ((i.Status & PRLineItem.EStatus.Corrected) != 0) continue;
        lv_LineItems.Items.Add(i);
      }
    }
    protected PRLineItem SelectedLineItem { get { return (lv_LineItems.SelectedItems.Count == 0) ? null : (PRLineItem)lv_LineItems.SelectedItems[0]; } }

    private void lv_LineItems_SelectedIndexChanged(object sender, EventArgs e) {
      PRLineItem li = SelectedLineItem;
      SelectLineItem(li);
    }

    /// <summary>
    /// Notes, Save and Dispute are enabled only for a line item in an open payroll, and Save also
    /// needs normal mode. The Dispute button reads "Resolve" while the item carries the Disputed
    /// flag.
    /// </summary>
    protected void SelectLineItem(PRLineItem inLineitem) {
      p_LICorrections.Visible = false;
      lv_Corrections.Items.Clear();
      mLineItem = inLineitem;
      if (mLineItem == null) {
        l_LIDetail.Text = "";
        t_LINotes.Text = "";
        t_LINotes.Enabled = false;
        b_LISave.Enabled = false;
        b_Dispute.Enabled = false;
        b_Dispute.Text = "Dispute";
      } else {
        if (mPayroll.Status != NewPayroll.EStatus.Open) {
          t_LINotes.Enabled = false;
          b_LISave.Enabled = false;
          b_Dispute.Enabled = false;
        } else {
          t_LINotes.Enabled = true;
          b_LISave.Enabled = (mMode != EMode.ReadOnly);
          b_Dispute.Enabled = true;
        }
        b_Dispute.Text = ((inLineitem.Status & PRLineItem.EStatus.Disputed) != 0) ? "Resolve" : "Dispute";
        l_LIDetail.Text = inLineitem.Detail;
        t_LINotes.Text = inLineitem.Notes;

        BuildCorrectionsList();
      }
    }

    /// <summary>
    /// Follows OriginalLineItemKey links through the selected employee's items and lists each
    /// earlier version. For example, C pointing to B and B pointing to A shows B then A, and the
    /// walk ends when an item's original key is its own key or the lookup finds nothing. The panel
    /// is shown only when at least one row was added.
    /// </summary>
    private void BuildCorrectionsList() {
      PRLineItem prior = FindLineItem(mLineItem.OriginalLineItemKey);
      while (prior != null) {
        string[] items = { prior.Date.ToShortDateString(), $"{prior.Pay:C2}", prior.Notes };
        PKListItem<PRLineItem> item = new PKListItem<PRLineItem>(prior.Key, items);
        item.Data = prior;
        lv_Corrections.Items.Add(item);
        if (prior.Key == prior.OriginalLineItemKey) prior = null;
        else prior = FindLineItem(prior.OriginalLineItemKey);
      }
      p_LICorrections.Visible = (lv_Corrections.Items.Count > 0);
    }

    /// <summary>
    /// Searches only the selected employee's items and returns null for a null key or when there is
    /// no employee or item list.
    /// </summary>
    private PRLineItem FindLineItem(PrimaryKey inLineItemKey) {
      if ((inLineItemKey == null) || (SelectedEmployee?.LineItems == null)) return null;
      foreach (PRLineItem li in SelectedEmployee.LineItems) { if (li.Key == inLineItemKey) return li; }
      return null;
    }

    private void b_EditLineItem_Click(object sender, EventArgs e) {
      if (mLineItem == null) return;
      EditPayrollEntry epe = new EditPayrollEntry(mConnMgr, mLineItem);
      if (epe.ShowDialog(this) == DialogResult.Cancel) return;
      // Rebuilding the employee view drops the old row, so the dialog's NewItem is shown in the
      // panel afterwards.
      SelectEmployee(mLineItem.Employee);
      SelectLineItem(epe.NewItem);
    }

    private void b_AddLineItem_Click(object sender, EventArgs e) {
      PREmployee emp = SelectedEmployee;
      if (emp == null) return;
      EditPayrollEntry epe = new EditPayrollEntry(mConnMgr, mPayroll, emp);
      if (epe.ShowDialog(this) == DialogResult.Cancel) return;
      SelectEmployee(emp);
      SelectLineItem(epe.NewItem);
    }

    private void b_LISave_Click(object sender, EventArgs e) {
      if (mLineItem == null) return;
      mLineItem.Notes = t_LINotes.Text;
      // UpdateItems runs before Save; the same order is used by the dispute and accept handlers.
      mLineItem.UpdateItems();
      mLineItem.Save(mConnMgr);
    }

    private void b_Dispute_Click(object sender, EventArgs e) {
      if (mLineItem == null) return;
      if ((mLineItem.Status & PRLineItem.EStatus.Disputed) != 0) ResolveDispute();
      else CreateDispute();
    }

    private void ResolveDispute() {
      GetComment comment = new GetComment(GetComment.EButtonStyle.eYesNo, AccountingLocalization.s_ResolveLITitle, AccountingLocalization.s_ResolveLI, t_LINotes.Text, null);
      if (comment.ShowDialog(this) == DialogResult.No) return;
      t_LINotes.Text = comment.Comment;
      mLineItem.Notes = comment.Comment;
      // Clearing only the Disputed bit keeps any other status flags on the item.
      mLineItem.Status &= ~PRLineItem.EStatus.Disputed;
      mLineItem.UpdateItems();
      mLineItem.Save(mConnMgr);
    }

    private void CreateDispute() {
      GetComment comment = new GetComment(GetComment.EButtonStyle.eYesNo, AccountingLocalization.s_DisputeLITitle, AccountingLocalization.s_DisputeLI, t_LINotes.Text, null);
      if (comment.ShowDialog(this) == DialogResult.No) return;
      t_LINotes.Text = comment.Comment;
      mLineItem.Notes = comment.Comment;
      mLineItem.Status |= PRLineItem.EStatus.Disputed;
      mLineItem.UpdateItems();
      mLineItem.Save(mConnMgr);
    }

    /// <summary>
    /// Reads the selected row directly. CanAccept must pass before the user is asked to confirm,
    /// and then the employee is marked Closed, saved and redrawn.
    /// </summary>
    private void b_AcceptOnePayroll_Click(object sender, EventArgs e) {
      PREmployee e1 = lv_Employees.SelectedItems[0] as PREmployee;
      if (!e1.CanAccept()) {
        MessageBox.Show(this, $"{AccountingLocalization.s_AcceptPayrollErrPrefix} {e1.Name} {AccountingLocalization.s_AcceptPayrollErrPostfix}", AccountingLocalization.s_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }
      if (MessageBox.Show(this, AccountingLocalization.s_AcceptPayrollConf + " " + e1.Name + "?", AccountingLocalization.s_AcceptPayrollTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;

      e1.Status = PREmployee.EStatus.Closed;
      e1.Save(mConnMgr);
      e1.UpdateItems();
      SetupEmployeeStatusInfo();
    }

    private void b_OpenOnePayroll_Click(object sender, EventArgs e) {
      PREmployee e1 = lv_Employees.SelectedItems[0] as PREmployee;
      if (e1.Status != PREmployee.EStatus.Closed) return;
      if (MessageBox.Show(this, AccountingLocalization.s_OpenPayrollConf + " " + e1.Name + "?", AccountingLocalization.s_OpenPayrollTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;

      e1.Status = PREmployee.EStatus.Open;
      e1.Save(mConnMgr);
      e1.UpdateItems();
      // Reopening an employee also calls PRSupport.OpenPayroll for the whole payroll, and the Move
      // To menu is refreshed afterwards.
      PRSupport.OpenPayroll(mConnMgr, mPayroll, false);
      SetupEmployeeStatusInfo();
      UpdateMoveToMenu();
    }

    /// <summary>
    /// Closes the whole payroll through PRSupport.ClosePayroll and reports an error if it returns
    /// false. On success the status display is redrawn and a next payroll is created when no open
    /// one remains.
    /// </summary>
    private void b_AcceptAllPayrolls_Click(object sender, EventArgs e) {
      if (MessageBox.Show(this, AccountingLocalization.s_AcceptAllPayrollsConf ?? "", AccountingLocalization.s_AcceptAllPayrollsTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;
      if (!PRSupport.ClosePayroll(mConnMgr, mPayroll)) {
        MessageBox.Show(this, AccountingLocalization.s_AcceptPayrollsErr, AccountingLocalization.s_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }
      PayrollStatusChanged();
      CreateNewPayroll();
    }

    private void b_CreateDeposit_Click(object sender, EventArgs e) {
      if (SelectedEmployee == null) return;
      CreateDeposit d = new CreateDeposit(mConnMgr, SelectedEmployee);
      d.ShowDialog(this);
    }

    private void b_Reconcile_Click(object sender, EventArgs e) {
      ReconcileDeposit d = new ReconcileDeposit(mConnMgr);
      d.ShowDialog(this);
    }

    private void b_ExportOne_Click(object sender, EventArgs e) {
      PREmployee emp = SelectedEmployee;
      if (emp == null) return;
      // Slashes in the short dates are replaced with dashes so the suggested file name holds no
      // path separators.
      saveFileDialog1.FileName = $"{emp.Name} {mPayroll.PeriodStart.ToShortDateString().Replace('/', '-')} - {mPayroll.PeriodEnd.ToShortDateString().Replace('/', '-')}.csv";
      if (saveFileDialog1.ShowDialog(this) == DialogResult.Cancel) return;
      // FileMode.Create overwrites any existing file of that name.
      StreamWriter f = new StreamWriter(new FileStream(saveFileDialog1.FileName, FileMode.Create));
      Utilities.WriteCSVField(f, AccountingLocalization.s_Date, false);
      Utilities.WriteCSVField(f, AccountingLocalization.s_Detail, false);
      Utilities.WriteCSVField(f, AccountingLocalization.s_Value, false);
      Utilities.WriteCSVField(f, AccountingLocalization.s_Pay, false);
      Utilities.WriteCSVField(f, AccountingLocalization.s_Notes, false);
      Utilities.EndCSVRecord(f);
      foreach (PRLineItem li in emp.LineItems) {
        decimal? value = li.Value;
        decimal pay = li.Pay;
        string notes = "";
        // Voided and corrected items are left out. A withheld item is written with pay 0 and a
        // withheld note, while its value column keeps the original amount.
        if (!li.Status.HasFlag(PRLineItem.EStatus.Voided) && !li.Status.HasFlag(PRLineItem.EStatus.Corrected)) {
          if (li.Status.HasFlag(PRLineItem.EStatus.Withheld)) {
            pay = 0;
            notes = AccountingLocalization.s_Withheld;
          }
          Utilities.WriteCSVField(f, li.Date.ToShortDateString(), false);
          Utilities.WriteCSVField(f, li.Detail, false);
          Utilities.WriteCSVField(f, value, false);
          Utilities.WriteCSVField(f, pay, false);
          Utilities.WriteCSVField(f, notes, false);
          Utilities.EndCSVRecord(f);
        }
      }
      f.Close();
    }

    private void cb_Payrolls_Click(object sender, EventArgs e) {

    }
    #endregion

    #region Create New Payroll
    /// <summary>
    /// Starts the next period the day after the latest PeriodEnd among loaded payrolls, so a latest
    /// end on the 15th gives a start on the 16th. The new payroll is not made current; Max throws
    /// on an empty list.
    /// </summary>
    private void b_CreatePayroll_Click(object sender, EventArgs e) {
      DateTime nextDay = mPayrolls.Max(p => p.PeriodEnd);
      nextDay = nextDay.AddDays(1);

      CreatePayroll(nextDay, false);
    }

    /// <summary>
    /// Does nothing while any loaded payroll is still open; otherwise it creates the next period
    /// and makes it current.
    /// </summary>
    private void CreateNewPayroll() {
      if (mPayrolls.FirstOrDefault(p => p.Status == NewPayroll.EStatus.Open) != null) return;
      DateTime nextDay = mPayrolls.Max(p => p.PeriodEnd);
      nextDay = nextDay.AddDays(1);

      CreatePayroll(nextDay, true);
    }

    private void CreatePayroll(DateTime d, bool makeCurrent) {
      NewPayroll p = NewPayroll.CreatePayroll(mConnMgr, d, makeCurrent);
      // LoadPayrolls then reloads the list from the server, replacing mPayrolls and rebuilding the
      // combo and Move To menu.
      mPayrolls.Add(p);
      LoadPayrolls();
    }

    #endregion
  }
}
