/*
 * Shows bug reports from a database in a list view, filtered by status, project and a description
 * search, and lets the user create, edit, assign, unassign, re-status and close them. The checked
 * item in the view menu and the checked item in the project drop-down hold the filter state, and
 * LoadData reads both each time it rebuilds the list. The constructor runs LoadProjects, which
 * ends in HandleSelProject and then LoadData, so the list is filled before the form is shown.
 * Status changes, assignment and closing all follow the same order: confirm, update the row, add a
 * note and save an event. Afterwards they reload the list, except closing, which only removes the
 * row.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using HQ;
using HQ.ActionSys;
using Syncfusion.Windows.Forms;

namespace HQ.DevSupport {
  //=========================================================================
  public class BugTracker : Form {

    /// <summary>
    /// Database connection used for every query and update, for the stored last-project setting,
    /// and for the current user's key in coloring and closing.
    /// </summary>
    ConnMgr mConnMgr;

    /// <summary>
    /// Delays the reload after a search edit. DoSearch starts it and LoadData stops it first thing,
    /// so one tick gives one reload; text typed before the tick is still caught because LoadData
    /// reads t_Search.Text when it runs.
    /// </summary>
    System.Windows.Forms.Timer mSearchTimer;

    // ===============================================================
    public BugTracker(ConnMgr inConnMgr) {
      // The designer controls must exist before the timer, sorters and project menu below use
      // them.
      InitializeComponent();

      mSearchTimer = new System.Windows.Forms.Timer();
      mSearchTimer.Interval = 250;
      mSearchTimer.Tick += new System.EventHandler(mSearchTimer_Tick);
			
      mConnMgr = inConnMgr;

      // The sorter objects are built against lv_Reports and not kept in fields. Column 3 is the
      // module column in the header order set up in InitializeComponent.
      new StringSorter(lv_Reports, 3, true);
      new DateSorter(lv_Reports, 0, new int[] {1});
      NumberSorter lRevSorter = new NumberSorter(lv_Reports, 0, new int[] {0}, true);
      lRevSorter.Reverse = true;

      // HandleSelProject stores this as the key index string, or null for All Projects. A null
      // here lets LoadProjects fall back to the project flagged DefSel.
      string lLastProj = mConnMgr.ReadLocalSetting("BUGTRACKER_LastProject", null);
      PrimaryKey pk = lLastProj == null ? null : new PrimaryKey(lLastProj, PrimaryKey.EOwner.eUnknown);
      LoadProjects(pk);
    }

    // ===============================================================
    void LoadData() {
      // Rebuilds the whole list from the database on every call. Stopping the timer first keeps a
      // pending search tick from reloading again right after an explicit reload.
      mSearchTimer.Stop();
			lv_Reports.Items.Clear();

      string lSQL =
        "SELECT bugreports.*," +
        " bugmodules.Name AS ModuleName, bugprojects.Name AS ProjectName," +
        " ReportedByTable.FullName AS ReportedByName, AssignedToTable.FullName AS AssignedToName" +
        " FROM bugreports LEFT JOIN bugmodules ON bugreports.FK_Modules=bugmodules.PK_Index" +
        " LEFT JOIN bugprojects ON bugreports.FK_Projects=bugprojects.PK_Index" +
        " LEFT JOIN users AS AssignedToTable ON bugreports.AssignedTo=AssignedToTable.PK_Index" +
        " LEFT JOIN users AS ReportedByTable ON bugreports.ReportedBy=ReportedByTable.PK_Index";

      // by default, only show Pending, Open and Active bugs
      if (mi_ViewCurrent.Checked)
        lSQL += " WHERE Status<@Status";
      else
        lSQL += " WHERE Status=@Status";

      // if a project is selected, filter that too
      PrimaryKey curProj = CurProject;
      // The project and search clauses are only appended when they apply, and the matching
      // parameters further down must be added under the same tests or the query and its parameters
      // will not line up.
      if (curProj != null)
        lSQL += " AND bugreports.FK_Projects=@PK_Index";
			
      // ===
      if (t_Search.Text.Length > 0) {
        // A substring match: the text is wrapped in % when bound below, so typing "crash" matches
        // any description containing it anywhere.
        lSQL += " AND bugreports.Descr LIKE @Search";
      }
			
      // ===
      Query lQuery = new Query(mConnMgr, lSQL, "bugreports", false);
      // In the Current view @Status is eHolding and the clause is Status<@Status, so every status
      // whose number is below eHolding's is kept. Every other view uses an exact match. With no
      // view item checked there is no status to bind and an exception is thrown.
      if (mi_ViewCurrent.Checked)
        lQuery.AddInputParameter("@Status", (int)Bugs.EStatus.eHolding);
      else if (mi_ViewPending.Checked)
        lQuery.AddInputParameter("@Status", (int)Bugs.EStatus.ePending);
      else if (mi_ViewOpen.Checked)
        lQuery.AddInputParameter("@Status", (int)Bugs.EStatus.eOpen);
      else if (mi_ViewActive.Checked)
        lQuery.AddInputParameter("@Status", (int)Bugs.EStatus.eActive);
      else if (mi_ViewHolding.Checked)
        lQuery.AddInputParameter("@Status", (int)Bugs.EStatus.eHolding);
      else if (mi_ViewClosed.Checked)
        lQuery.AddInputParameter("@Status", (int)Bugs.EStatus.eClosed);
      else
        throw new Exception("Unknown view state");
      if (curProj != null)
        lQuery.AddInputParameter("@PK_Index", curProj);
      if (t_Search.Text.Length > 0)
        lQuery.AddInputParameter("@Search", "%" + t_Search.Text + "%");
      // The query is closed right after Run; the rows are read from the returned DataTable.
      DataTable lTable = lQuery.Run();
      lQuery.Close();

      // ===
      foreach (DataRow lModule in lTable.Rows) {
        // Despite its name, lModule is a report row from the joined query, carrying module,
        // project and user names as extra columns.
        BugReport lReport = new BugReport(lModule);

        // handle closed bugs
        string lStatus = Bugs.Status(lReport.Status);
        // Closed rows get the closing code appended in parentheses. Fixed ones also show the
        // FixedVers column, giving "{status} ({code} {FixedVers})"; every other code gives
        // "{status} ({code})".
        if (lReport.Status == Bugs.EStatus.eClosed) {
          if (lReport.ClosedCode == Bugs.EClosedCode.eFixed) {
            lStatus = String.Format("{0} ({1} {2})", lStatus, Bugs.ClosedCode(lReport.ClosedCode), lModule["FixedVers"]);
          }
          else {
            lStatus = String.Format("{0} ({1})", lStatus, Bugs.ClosedCode(lReport.ClosedCode));
          }
        }
        // ===
        string lModName;
        // With All Projects checked, rows from several projects are mixed, so the module cell
        // becomes "ProjectName: ModuleName"; with a project filter only the module name is shown.
        if (curProj == null) {
          lModName = String.Format("{0}: {1}", lModule["ProjectName"], lModule["ModuleName"]);
        } else {
          lModName = lModule["ModuleName"] as string;
        }
        // ===
        string[] lResults = new string[] {
          lModule["BugNum"] as string,
					((DateTime)lModule["ReportDate"]).ToShortDateString(),
					lStatus,
					lModName,
					lModule["Descr"] as string,
					lModule["AssignedToName"] as string,
					lModule["ReportedByName"] as string,
					Bugs.Severity(lReport.Severity),
					Bugs.Priority(lReport.Priority)};

        // ===
        PKListItem<BugReport> lItem = new PKListItem<BugReport>(lModule, lResults);

        // The nine strings above follow the nine column headers in InitializeComponent's order.
        // The item keeps the BugReport so the context-menu handlers can act on the selected row
        // without another query. AssignedTo is tested with IsNull first because an unassigned row
        // holds DBNull, which the long cast would reject.
        lItem.Data = lReport;
        // color bugs assigned to current user
        if (!lModule.IsNull("AssignedTo") && mConnMgr.UserKey == (long)lModule["AssignedTo"])
          lItem.ForeColor = Color.DarkRed; // so they stand out 
        // color based on priority levels
        switch (lReport.Severity) {
          // Background by severity and priority: ShowStopper with Immediate is pink, ShowStopper
          // with Moderate is light green, and Critical with Immediate is light yellow. Every other
          // pair keeps the default. The dark red text for the user's own bugs is set
          // independently, so both can apply.
          case Bugs.ESeverity.eShowStopper:
            switch (lReport.Priority) {
              case Bugs.EPriority.eImmediate:
                lItem.BackColor = Color.LightPink;
                break;
              case Bugs.EPriority.eModerate:
                lItem.BackColor = Color.LightGreen;
                break;
            }
            break;
          case Bugs.ESeverity.eCritical:
            if (lReport.Priority == Bugs.EPriority.eImmediate)
              lItem.BackColor = Color.LightYellow;
            break;
        }

        // ===
				lv_Reports.Items.Add(lItem);
			}
		}

    // ===============================================================
    PrimaryKey CurProject {
      // Returns the key of the first checked NORDADEXMenuItem in the project drop-down. The All
      // Projects item has a null key, so null means no project filter, whether All Projects is
      // checked or nothing is checked.
      get {
        foreach (object lObj in b_Project.DropDownItems) {
          // The separator in the drop-down is skipped by this type test.
          if (lObj is NORDADEXMenuItem) {
            NORDADEXMenuItem lItem = (NORDADEXMenuItem)lObj;
            if (lItem.Checked == true)
              return lItem.Key;
          }
        }
        return null;
      }
    }

    // ===============================================================
    void LoadProjects(PrimaryKey inDefSel) {
      // Clearing first removes the previous menu. All Projects goes first with a null key, then a
      // separator, then the active projects in name order.
      b_Project.DropDownItems.Clear();
      NORDADEXMenuItem lAll = new NORDADEXMenuItem(null, "All Projects", new EventHandler(HandleSelProject));
      b_Project.DropDownItems.Add(lAll);
      b_Project.DropDownItems.Add(new System.Windows.Forms.ToolStripSeparator());

      // ===
      string lSQL = "SELECT PK_Index, Name, DefSel FROM bugprojects WHERE Active=@Active ORDER BY Name";
			Query lQuery = new Query(mConnMgr, lSQL, "bugprojects", false);
      lQuery.AddInputParameter("@Active", true);
      DataTable lTable = lQuery.Run();
      lQuery.Close();
			
      // ===
      NORDADEXMenuItem inDefItem = null;
			foreach (DataRow lRow in lTable.Rows) {
        NORDADEXMenuItem lItem = new NORDADEXMenuItem(new PrimaryKey(lRow, PrimaryKey.EOwner.eUnknown), lRow["Name"] as string, new EventHandler(HandleSelProject));
        b_Project.DropDownItems.Add(lItem);
        // The first match wins: either the row whose key equals inDefSel or, when no key was
        // given, the first row with DefSel true in name order. A stored key for a project that is
        // no longer active matches nothing and ends on All Projects.
        if (inDefItem == null) {
          if (lItem.Key == inDefSel)
            inDefItem = lItem;
          else if (inDefSel == null && Query.ExtractBool(lRow, "DefSel", false))
            inDefItem = lItem;
        }
      }
      // always select one of the items:
      if (inDefItem == null)
        inDefItem = lAll;

      // Calling the handler directly with the chosen item applies the same check mark, caption,
      // saved setting and reload as a user click.
      HandleSelProject(inDefItem, null);
    }

    // ===============================================================
    void HandleSelProject(object sender, EventArgs e) {
      // Every project item is unchecked before the chosen one is checked, so at most one is
      // checked, which is what CurProject relies on.
      NORDADEXMenuItem lSel = sender as NORDADEXMenuItem;
      if (sender != null) {
        foreach (object lObj in b_Project.DropDownItems) {
          if (lObj is NORDADEXMenuItem) { 
            ((NORDADEXMenuItem)lObj).Checked = false;
          }
        }
        lSel.Checked = true;
        if (lSel.Key == null)
          b_Project.Text = "All Projects";
        else
          b_Project.Text = "Project: " + lSel.Text;
        // Saves the key index as a string, or null for All Projects; the constructor reads it back
        // the next time the form opens.
        mConnMgr.SaveLocalSetting("BUGTRACKER_LastProject", lSel.Key == null ? null : lSel.Key.Index.ToString());
        LoadData();
      }
    }

    // ===============================================================
    void SetViewState(Bugs.EStatus inStatus) {
      // Unchecks every view menu item (the separator is skipped by the type test) and checks the
      // one for inStatus, with eUnknown standing for the Current view. A status with no case
      // leaves nothing checked, and LoadData then throws.
      foreach (object lObj in cb_View.DropDownItems) {
        if (lObj is ToolStripMenuItem) {
          ((ToolStripMenuItem)lObj).Checked = false;
        }
      }
      switch (inStatus) {
        case Bugs.EStatus.eUnknown:
          mi_ViewCurrent.Checked = true;
          break;
        case Bugs.EStatus.ePending:
          mi_ViewPending.Checked = true;
          break;
        case Bugs.EStatus.eOpen:
          mi_ViewOpen.Checked = true;
          break;
        case Bugs.EStatus.eActive:
          mi_ViewActive.Checked = true;
          break;
        case Bugs.EStatus.eHolding:
          mi_ViewHolding.Checked = true;
          break;
        case Bugs.EStatus.eClosed:
          mi_ViewClosed.Checked = true;
          break;
      }
      LoadData();
    }
    /// <summary>
    /// Each view handler only maps its menu item to a status for SetViewState.
    /// </summary>
    private void mi_ViewCurrent_Click(object sender, EventArgs e) {
      SetViewState(Bugs.EStatus.eUnknown);
		}
    private void mi_ViewPending_Click(object sender, EventArgs e) {
      SetViewState(Bugs.EStatus.ePending);
    }
    private void mi_ViewOpen_Click(object sender, EventArgs e) {
      SetViewState(Bugs.EStatus.eOpen);
    }
    private void mi_ViewActive_Click(object sender, EventArgs e) {
      SetViewState(Bugs.EStatus.eActive);
    }
    private void mi_ViewHolding_Click(object sender, EventArgs e) {
      SetViewState(Bugs.EStatus.eHolding);
    }
    private void mi_ViewClosed_Click(object sender, EventArgs e) {
      SetViewState(Bugs.EStatus.eClosed);
    }
 
    // ===============================================================
    private void mi_AddNotes_Click(object sender, EventArgs e) {
      // lv_Reports has MultiSelect off, so SelectedItems[0] is the only selected row. With nothing
      // selected the handler does nothing; the other row handlers below follow the same pattern.
      if (lv_Reports.SelectedItems.Count == 0)
        return;
      // ===
      PKListItem<BugReport> lItem = (PKListItem<BugReport>)lv_Reports.SelectedItems[0];
      // The note is attached to the BugReport that LoadData stored on the item.
      Bugs.AddNote(mConnMgr, lItem.Data);
    }
    private void mi_EditReport_Click(object sender, EventArgs e) {
      DoEditReport();
    }

    // ===============================================================
    void DoEditReport() {
      if (lv_Reports.SelectedItems.Count == 0)
        return;
      // ===
      PKListItem<BugReport> lItem = (PKListItem<BugReport>)lv_Reports.SelectedItems[0];

      EditReport lEditor = new EditReport(mConnMgr, lItem.Data);
      // The list is reloaded only when the editor closes with a result other than Cancel.
      if (lEditor.ShowDialog(this) == DialogResult.Cancel) {
        return;
      }

      LoadData();
    }

    // ===============================================================
    void ChangeStatus(Bugs.EStatus inStatus) {
      // Order: confirm with a comment, update Status, add a note holding the new status and the
      // comment, save an event, then reload.
      if (lv_Reports.SelectedItems.Count == 0)
        return;
      // ===
      PKListItem<BugReport> lItem = (PKListItem<BugReport>)lv_Reports.SelectedItems[0];
      
      // ===
      GetComment lGetComment = new GetComment(GetComment.EButtonStyle.eYesNo, "Change Status?", "Are you sure that you want to change the status of this bug report?");
      // Only an explicit No aborts; any other dialog result goes ahead with the change.
      if (lGetComment.ShowDialog(this) == DialogResult.No) {
        return;
      }

      // ===
      string lSQL = "UPDATE bugreports SET Status=@Status";
      // PrimaryKey.WhereClause is paired with the report key's own AddWhereParms, which supplies
      // the parameters that clause names.
      lSQL += " WHERE " + PrimaryKey.WhereClause;
      NonQuery lQuery = new NonQuery(mConnMgr, lSQL);
      lItem.Data.ReportKey.AddWhereParms(lQuery);
      lQuery.AddInputParameter("@Status", (int)inStatus);
      lQuery.Run();
      lQuery.Close();

      // ===
      Bugs.AddNote(mConnMgr, lItem.Data, String.Format("Status Changed to {0}\r\n{1}", Bugs.Status(inStatus), lGetComment.Comment), false);

      // ===
      switch (inStatus) {
        // The event chosen depends on the new status: eOpen logs BugOpened, eHolding logs BugHeld,
        // and any other status, such as Pending or Active, logs BugUpdated.
        case Bugs.EStatus.eOpen:
          HQ.ActionSys.Event lEvent2 = new HQ.ActionSys.Event(Bugs.EBugReportEvents.eBugOpened, lItem.Data.ReportKey);
          lEvent2.Save(mConnMgr);
          break;
        case Bugs.EStatus.eHolding:
          HQ.ActionSys.Event lEvent3 = new HQ.ActionSys.Event(Bugs.EBugReportEvents.eBugHeld, lItem.Data.ReportKey);
          lEvent3.Save(mConnMgr);
          break;
        default:
          HQ.ActionSys.Event lEvent1 = new HQ.ActionSys.Event(Bugs.EBugReportEvents.eBugUpdated, lItem.Data.ReportKey);
          lEvent1.Save(mConnMgr);
          break;
      }

      // ===
      LoadData();
    }
    /// <summary>
    /// Reopen and StatusToOpen both set eOpen, so both log a BugOpened event.
    /// </summary>
    private void mi_Reopen_Click(object sender, EventArgs e) {
      ChangeStatus(Bugs.EStatus.eOpen);
    }
    private void mi_StatusToPending_Click(object sender, EventArgs e) {
      ChangeStatus(Bugs.EStatus.ePending);
    }
    private void mi_StatusToOpen_Click(object sender, EventArgs e) {
      ChangeStatus(Bugs.EStatus.eOpen);
    }
    private void mi_StatusToActive_Click(object sender, EventArgs e) {
      ChangeStatus(Bugs.EStatus.eActive);
    }
    private void mi_StatusToHolding_Click(object sender, EventArgs e) {
      ChangeStatus(Bugs.EStatus.eHolding);
    }

    // ===============================================================
    void b_NewReport_Click(object sender, System.EventArgs e) {
      // CurProject is null when All Projects is checked and is passed on as it is.
      NewBug lEditor = new NewBug(mConnMgr, CurProject);
      if (lEditor.ShowDialog(this) == DialogResult.Cancel) {
        return;
      }
      LoadData();
    }

    // ===============================================================
    void lv_Reports_DoubleClick(object sender, System.EventArgs e) {
      DoEditReport();
    }

    // ===============================================================
    void b_NewProject_Click(object sender, System.EventArgs e) {
      // The text typed in the confirmation dialog becomes the project name; an empty name is
      // refused only after the user confirms.
      GetComment lGetComment = new GetComment(GetComment.EButtonStyle.eYesNo, "Create Project?", "Are you sure you want to create a new project?  If so, please name the project.");
      if (lGetComment.ShowDialog(this) == DialogResult.No) {
        return;
      }
      // ===
      if (lGetComment.Comment.Length == 0) {
        MessageBox.Show(this, "You must provide a name for the new project.", "Create Project");
        return;
      }
      // ===
      string lSQL = "INSERT INTO bugprojects SET Name=@Name, Active=@Active";
      NonQuery lQuery = new NonQuery(mConnMgr, lSQL);
      lQuery.AddInputParameter("@Name", lGetComment.Comment);
      lQuery.AddInputParameter("@Active", true);
      // Run with a table name returns the new row's key. Passing it to LoadProjects lets the new
      // project become the checked one, which also reloads the reports.
      PrimaryKey pk = lQuery.Run("bugprojects");
      lQuery.Close();
      // ===
      LoadProjects(pk);
    }
    // ===============================================================
    void b_NewModule_Click(object sender, System.EventArgs e) {
      // A module is created under the checked project, so with All Projects checked there is no
      // project to attach it to.
      if (CurProject == null) {
        MessageBox.Show(this, "Please select a project before creating a new module.", "Create Module");
        return;
      }
      // ===
      GetComment lGetComment = new GetComment(GetComment.EButtonStyle.eYesNo, "Create Module?", "Are you sure you want to create a new module?  If so, please name the module.");
      if (lGetComment.ShowDialog(this) == DialogResult.No) {
        return;
      }
      // ===
      if (lGetComment.Comment.Length == 0) {
        MessageBox.Show(this, "You must provide a name for the new module.", "Create Module");
        return;
      }
      // ===
      string lSQL = "INSERT INTO bugmodules SET Name=@Name, Active=@Active, FK_BugProjects=@FK_BugProjects";
      NonQuery lQuery = new NonQuery(mConnMgr, lSQL);
      lQuery.AddInputParameter("@Name", lGetComment.Comment);
      lQuery.AddInputParameter("@Active", true);
      lQuery.AddInputParameter("@FK_BugProjects", CurProject);
      // Neither the project menu nor the report list is reloaded here, since no report changes.
      lQuery.Run("bugmodules");
      lQuery.Close();
    }

    // ===============================================================
    void mi_Assign_Click(object sender, System.EventArgs e) {
      if (lv_Reports.SelectedItems.Count == 0)
        return;
      // ===
      PKListItem<BugReport> lItem = (PKListItem<BugReport>)lv_Reports.SelectedItems[0];

      // ===
      string lSQL =
        "SELECT users.PK_Index, FullName FROM users" +
        " LEFT JOIN permissions ON permissions.FK_Users=users.PK_Index" +
        " WHERE Active=@Active AND permissions.Name=@Perm" +
        " ORDER BY FullName";
      // Because the WHERE clause tests permissions.Name, users with no matching permission row are
      // dropped despite the LEFT JOIN; only active users are listed, by full name.
      Query lQuery = new Query(mConnMgr, lSQL, "users", false);
      lQuery.AddInputParameter("@Active", true);
      lQuery.AddInputParameter("@Perm", Permissions.kBugTracker);
			DataTable lTable = lQuery.Run();
			lQuery.Close();

      PKListDialog lDialog = new PKListDialog("Assign to User", "Select the user to assign this bug to", false);
      lDialog.AddColumn("User");

      // === 
      foreach (DataRow lRow in lTable.Rows) {
        string[] lResults = new string[] {lRow["FullName"] as string};
        // Passing the row lets the dialog's Selection give back that user's key.
        lDialog.AddRow(lRow, lResults);
      }
      if (lDialog.ShowDialog(this) == DialogResult.Cancel)
        return;

      // === 
      lSQL = "UPDATE bugreports SET AssignedTo=@AssignedTo WHERE " + PrimaryKey.WhereClause;
      NonQuery lQuery2 = new NonQuery(mConnMgr, lSQL);
      lItem.Data.ReportKey.AddWhereParms(lQuery2);
      // Selection is the key of the user picked in the dialog.
      lQuery2.AddInputParameter("@AssignedTo", lDialog.Selection);
      lQuery2.Run();
      lQuery2.Close();

      // === 
      HQ.ActionSys.Event lEvent1 = new HQ.ActionSys.Event(Bugs.EBugReportEvents.eBugAssigned, lItem.Data.ReportKey);
      // The event records the new assignee as a user foreign key.
      lEvent1.SetForeignKey(lDialog.Selection, PrimaryKey.EOwner.eUser);
      lEvent1.Save(mConnMgr);

      LoadData();
    }

    // ===============================================================
    void CloseReport(Bugs.EClosedCode inClosedCode) {
      // After confirmation, some codes need extra input: Fixed asks for the build and Duplicate
      // asks for the other report. Cancelling either returns before anything is written. Every
      // other code goes straight to the update.
      if (lv_Reports.SelectedItems.Count == 0)
        return;
      // ===
      PKListItem<BugReport> lItem = (PKListItem<BugReport>)lv_Reports.SelectedItems[0];

      // ===
      GetComment lGetComment = new GetComment(GetComment.EButtonStyle.eYesNo, "Close Report?", "Are you sure that you want to close this bug report?");
      if (lGetComment.ShowDialog(this) == DialogResult.No) {
        return;
      }
      
      // ===
      string lSQL = "UPDATE bugreports SET ClosedCode=@ClosedCode, ClosedDate=@ClosedDate, FixedVers=@FixedVers, ClosedBy=@ClosedBy, Status=@Status";

      // ===
      string lFixedVers = "";
      PrimaryKey lDupKey = null;
      switch (inClosedCode) {
        case Bugs.EClosedCode.eFixed:
          GetString lGetBuild = new GetString(GetString.EButtonStyle.eOKCancel, "Fixed Bug", "In which build will this fix be utilized?", "");
          if (lGetBuild.ShowDialog(this) == DialogResult.Cancel) {
            return;
          }
          lFixedVers = lGetBuild.String;
          lSQL += ",FixedVers=@FixedVers";
          break;
        case Bugs.EClosedCode.eDuplicate:
          // Duplicate candidates are the other reports in the same project and module, excluding
          // this one, in BugNum order.
          string lDupQry =
            "SELECT PK_Index,Descr,BugNum FROM bugreports"+
            " WHERE FK_Projects=@FK_Projects AND FK_Modules=@FK_Modules"+
            "   AND PK_Index!=@CurReport";
          lDupQry += " ORDER BY BugNum";
          Query lQuery1 = new Query(mConnMgr, lDupQry, "bugreports", false);
          lQuery1.AddInputParameter("@FK_Projects", lItem.Data.Project);
          lQuery1.AddInputParameter("@FK_Modules", lItem.Data.Module);
          lQuery1.AddInputParameter("@CurReport", lItem.Data.ReportKey);
          DataTable lTable = lQuery1.Run();
          lQuery1.Close();

          PKListDialog lDialog = new PKListDialog("Duplicate Bug Report", "Select the duplicate bug report", false);
          lDialog.AddColumn("Bug Report", 50);
          lDialog.AddColumn("Description");
          // ===
          foreach (DataRow lRow in lTable.Rows) {
            string[] lResults2 = new string[] { lRow["BugNum"] as string, lRow["Descr"] as string };
            lDialog.AddRow(lRow, lResults2);
          }
          if (lDialog.ShowDialog(this) == DialogResult.Cancel) {
            return;
          }
          lDupKey = lDialog.Selection;
          lSQL += ",Duplicate=@Duplicate";
          break;
      }
      // The key clause is appended last so any extra SET column added in the switch comes before
      // WHERE.
      lSQL += " WHERE " + PrimaryKey.WhereClause;
      NonQuery lQuery = new NonQuery(mConnMgr, lSQL);
      lItem.Data.ReportKey.AddWhereParms(lQuery);
      lQuery.AddInputParameter("@Status", (int)Bugs.EStatus.eClosed);
      lQuery.AddInputParameter("@ClosedCode", (int)inClosedCode);
      lQuery.AddInputParameter("@ClosedDate", DateTime.Now);
      lQuery.AddInputParameter("@ClosedBy", mConnMgr.UserKey);
      // Extra parameters match the extra columns added in the first switch, for the same codes.
      switch (inClosedCode) {
        case Bugs.EClosedCode.eFixed:
          lQuery.AddInputParameter("@FixedVers", lFixedVers);
          break;
        case Bugs.EClosedCode.eDuplicate:
          lQuery.AddInputParameter("@Duplicate", lDupKey);
          break;
      }
      lQuery.Run();
      lQuery.Close();
      // The note records the closing code followed by the user's comment.
      Bugs.AddNote(mConnMgr, lItem.Data, String.Format("Closed as {0}\r\n{1}", Bugs.ClosedCode(inClosedCode), lGetComment.Comment), false);

      // ===
      HQ.ActionSys.Event lEvent = new HQ.ActionSys.Event(Bugs.EBugReportEvents.eBugClosed, lItem.Data.ReportKey);
      // After the event is saved, the row is removed from the list directly instead of reloading
      // the list.
      lEvent.Save(mConnMgr);

      // === 
      lv_Reports.Items.Remove(lItem);
    }
    /// <summary>
    /// Each close handler only maps its menu item to a closing code for CloseReport.
    /// </summary>
    private void mi_Fixed_Click(object sender, System.EventArgs e) {
      CloseReport(Bugs.EClosedCode.eFixed);
    }
    private void mi_CloseByDesign_Click(object sender, System.EventArgs e) {
      CloseReport(Bugs.EClosedCode.eByDesign);
    }
    private void mi_CloseDuplicate_Click(object sender, System.EventArgs e) {
      CloseReport(Bugs.EClosedCode.eDuplicate);
    }
    private void mi_CloseNPF_Click(object sender, System.EventArgs e) {
      CloseReport(Bugs.EClosedCode.eNoProblemFound);
    }
    private void mi_CloseCancel_Click(object sender, System.EventArgs e) {
      CloseReport(Bugs.EClosedCode.eCancelled);
    }

    // ===============================================================
    void mSearchTimer_Tick(object sender, EventArgs e) {
      // LoadData stops the timer itself, so each tick triggers exactly one reload.
      LoadData();
    }
    void DoSearch() {
      // Starting the timer delays the reload by its 250 ms interval instead of querying on each
      // keystroke.
      mSearchTimer.Start();
    }

    // ===============================================================
    void b_Search_Click(object sender, EventArgs e) {
      DoSearch();
    }

    // ===============================================================
    void t_Search_TextChanged(object sender, EventArgs e) {
      // The clear button is enabled only while there is search text.
      b_ClearSearch.Enabled = t_Search.Text.Length > 0;
      DoSearch();
    }

    // ===============================================================
    void b_ClearSearch_Click(object sender, EventArgs e) {
      // Setting Text to "" raises TextChanged, which starts the timer again; LoadData then stops
      // it, so clearing the search gives a single reload.
      mSearchTimer.Stop();
      b_ClearSearch.Enabled = false;
      t_Search.Text = "";
      LoadData();
    }

    // ===============================================================
    void mi_UnassignBug_Click(object sender, EventArgs e) {
      if (lv_Reports.SelectedItems.Count == 0)
        return;
      // ===
      PKListItem<BugReport> lItem = (PKListItem<BugReport>)lv_Reports.SelectedItems[0];

      // ===
      if (lItem.Data.AssignedTo == null)
        return;

      // ===
      if (MessageBox.Show(this, "Are you sure that you want to Unassign this bug report?",
        "Unassign Bug Report", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
        MessageBoxDefaultButton.Button2) ==
        DialogResult.No) return;

      // === 
      string lSQL = "UPDATE bugreports SET AssignedTo=@AssignedTo WHERE " + PrimaryKey.WhereClause;
      NonQuery lQuery = new NonQuery(mConnMgr, lSQL);
      lItem.Data.ReportKey.AddWhereParms(lQuery);
      // Casting null to PrimaryKey selects the PrimaryKey overload of AddInputParameter to clear
      // the column.
      lQuery.AddInputParameter("@AssignedTo", (PrimaryKey)null);
      lQuery.Run();
      lQuery.Close();

      // === 
      HQ.ActionSys.Event lEvent1 = new HQ.ActionSys.Event(Bugs.EBugReportEvents.eBugUnassigned, lItem.Data.ReportKey);
      // The previous assignee comes from the report loaded before the update, so the event names
      // the user who was removed.
      lEvent1.SetForeignKey(lItem.Data.AssignedTo, PrimaryKey.EOwner.eUser);
      lEvent1.Save(mConnMgr);

      LoadData();
    }

    private void lv_Reports_SelectedIndexChanged(object sender, EventArgs e) {

    }

    // ===============================================================
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ToolStripContainer toolStripContainer1;
    private System.Windows.Forms.ToolStrip toolStrip1;
    private System.Windows.Forms.ListView lv_Reports;
    private System.Windows.Forms.ColumnHeader ch_Date;
    private System.Windows.Forms.ColumnHeader ch_Status;
    private System.Windows.Forms.ColumnHeader ch_Module;
    private System.Windows.Forms.ColumnHeader ch_Descr;
    private System.Windows.Forms.ColumnHeader ch_AssignedTo;
    private System.Windows.Forms.ColumnHeader ch_ReportedBy;
    private System.Windows.Forms.ToolStripButton b_NewReport;
    private System.Windows.Forms.ToolStripDropDownButton cb_View;
    private System.Windows.Forms.ToolStripMenuItem mi_ViewPending;
    private System.Windows.Forms.ToolStripMenuItem mi_ViewOpen;
    private System.Windows.Forms.ToolStripMenuItem mi_ViewActive;
    private System.Windows.Forms.ToolStripMenuItem mi_ViewCurrent;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem mi_ViewHolding;
    private System.Windows.Forms.ToolStripMenuItem mi_ViewClosed;
    private System.Windows.Forms.ColumnHeader ch_Severity;
    private System.Windows.Forms.ColumnHeader ch_Priority;
    private System.Windows.Forms.ContextMenuStrip cm_BugActions;
    private System.Windows.Forms.ToolStripMenuItem mi_Assign;
    private System.Windows.Forms.ToolStripMenuItem mi_AddNotes;
    private System.Windows.Forms.ToolStripMenuItem mi_EditReport;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
    private System.Windows.Forms.ToolStripMenuItem mi_Fixed;
    private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem mi_CloseByDesign;
    private System.Windows.Forms.ToolStripMenuItem mi_CloseDuplicate;
    private System.Windows.Forms.ToolStripMenuItem mi_CloseCancel;
    private System.Windows.Forms.ToolStripMenuItem updateStatusToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem mi_StatusToPending;
    private System.Windows.Forms.ToolStripMenuItem mi_StatusToOpen;
    private System.Windows.Forms.ToolStripMenuItem mi_StatusToActive;
    private System.Windows.Forms.ToolStripMenuItem mi_StatusToHolding;
    private System.Windows.Forms.ToolStripMenuItem mi_Reopen;
    private System.Windows.Forms.ColumnHeader ch_BugNumber;
    private System.Windows.Forms.ToolStripDropDownButton b_Project;
    private System.Windows.Forms.ToolStripMenuItem mi_CloseNPF;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripButton b_NewProject;
    private System.Windows.Forms.ToolStripButton b_NewModule;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripButton b_Search;
    private System.Windows.Forms.ToolStripTextBox t_Search;
    private System.Windows.Forms.ToolStripButton b_ClearSearch;
    private System.Windows.Forms.ToolStripMenuItem mi_UnassignBug;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;

    // ===============================================================
    protected override void Dispose(bool disposing) {
      // components holds designer-created components such as the context menu and is disposed only
      // on an explicit dispose.
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    // ===============================================================
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BugTracker));
      toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
      lv_Reports = new System.Windows.Forms.ListView();
      ch_BugNumber = new System.Windows.Forms.ColumnHeader();
      ch_Date = new System.Windows.Forms.ColumnHeader();
      ch_Status = new System.Windows.Forms.ColumnHeader();
      ch_Module = new System.Windows.Forms.ColumnHeader();
      ch_Descr = new System.Windows.Forms.ColumnHeader();
      ch_AssignedTo = new System.Windows.Forms.ColumnHeader();
      ch_ReportedBy = new System.Windows.Forms.ColumnHeader();
      ch_Severity = new System.Windows.Forms.ColumnHeader();
      ch_Priority = new System.Windows.Forms.ColumnHeader();
      cm_BugActions = new System.Windows.Forms.ContextMenuStrip(components);
      mi_AddNotes = new System.Windows.Forms.ToolStripMenuItem();
      mi_EditReport = new System.Windows.Forms.ToolStripMenuItem();
      updateStatusToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      mi_StatusToPending = new System.Windows.Forms.ToolStripMenuItem();
      mi_StatusToOpen = new System.Windows.Forms.ToolStripMenuItem();
      mi_StatusToActive = new System.Windows.Forms.ToolStripMenuItem();
      mi_StatusToHolding = new System.Windows.Forms.ToolStripMenuItem();
      toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
      mi_Assign = new System.Windows.Forms.ToolStripMenuItem();
      mi_UnassignBug = new System.Windows.Forms.ToolStripMenuItem();
      toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
      mi_Fixed = new System.Windows.Forms.ToolStripMenuItem();
      closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      mi_CloseNPF = new System.Windows.Forms.ToolStripMenuItem();
      mi_CloseByDesign = new System.Windows.Forms.ToolStripMenuItem();
      mi_CloseDuplicate = new System.Windows.Forms.ToolStripMenuItem();
      mi_CloseCancel = new System.Windows.Forms.ToolStripMenuItem();
      mi_Reopen = new System.Windows.Forms.ToolStripMenuItem();
      toolStrip1 = new System.Windows.Forms.ToolStrip();
      b_NewReport = new System.Windows.Forms.ToolStripButton();
      cb_View = new System.Windows.Forms.ToolStripDropDownButton();
      mi_ViewCurrent = new System.Windows.Forms.ToolStripMenuItem();
      toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
      mi_ViewPending = new System.Windows.Forms.ToolStripMenuItem();
      mi_ViewOpen = new System.Windows.Forms.ToolStripMenuItem();
      mi_ViewActive = new System.Windows.Forms.ToolStripMenuItem();
      mi_ViewHolding = new System.Windows.Forms.ToolStripMenuItem();
      mi_ViewClosed = new System.Windows.Forms.ToolStripMenuItem();
      b_Project = new System.Windows.Forms.ToolStripDropDownButton();
      toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      b_NewProject = new System.Windows.Forms.ToolStripButton();
      b_NewModule = new System.Windows.Forms.ToolStripButton();
      toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      b_Search = new System.Windows.Forms.ToolStripButton();
      t_Search = new System.Windows.Forms.ToolStripTextBox();
      b_ClearSearch = new System.Windows.Forms.ToolStripButton();
      toolStripContainer1.ContentPanel.SuspendLayout();
      toolStripContainer1.TopToolStripPanel.SuspendLayout();
      toolStripContainer1.SuspendLayout();
      cm_BugActions.SuspendLayout();
      toolStrip1.SuspendLayout();
      SuspendLayout();
      // 
      // toolStripContainer1
      // 
      resources.ApplyResources(toolStripContainer1, "toolStripContainer1");
      toolStripContainer1.ContentPanel.Controls.Add(lv_Reports);
      resources.ApplyResources(toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
      toolStripContainer1.Name = "toolStripContainer1";
      toolStripContainer1.TopToolStripPanel.Controls.Add(toolStrip1);
      // 
      // lv_Reports
      // 
      resources.ApplyResources(lv_Reports, "lv_Reports");
      lv_Reports.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        ch_BugNumber,
        ch_Date,
        ch_Status,
        ch_Module,
        ch_Descr,
        ch_AssignedTo,
        ch_ReportedBy,
        ch_Severity,
        ch_Priority});
      lv_Reports.ContextMenuStrip = cm_BugActions;
      lv_Reports.FullRowSelect = true;
      lv_Reports.GridLines = true;
      lv_Reports.MultiSelect = false;
      lv_Reports.Name = "lv_Reports";
      lv_Reports.UseCompatibleStateImageBehavior = false;
      lv_Reports.View = System.Windows.Forms.View.Details;
      lv_Reports.SelectedIndexChanged += new System.EventHandler(lv_Reports_SelectedIndexChanged);
      lv_Reports.DoubleClick += new System.EventHandler(lv_Reports_DoubleClick);
      // 
      // column headers
      // 
      resources.ApplyResources(ch_BugNumber, "ch_BugNumber");
      resources.ApplyResources(ch_Date, "ch_Date");
      resources.ApplyResources(ch_Status, "ch_Status");
      resources.ApplyResources(ch_Module, "ch_Module");
      resources.ApplyResources(ch_Descr, "ch_Descr");
      resources.ApplyResources(ch_AssignedTo, "ch_AssignedTo");
      resources.ApplyResources(ch_ReportedBy, "ch_ReportedBy");
      resources.ApplyResources(ch_Severity, "ch_Severity");
      resources.ApplyResources(ch_Priority, "ch_Priority");
      // 
      // cm_BugActions
      // 
      cm_BugActions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        mi_AddNotes,
        mi_EditReport,
        updateStatusToolStripMenuItem,
        toolStripMenuItem3,
        mi_Assign,
        mi_UnassignBug,
        toolStripMenuItem2,
        mi_Fixed,
        closeToolStripMenuItem,
        mi_Reopen});
      cm_BugActions.Name = "cm_BugActions";
      resources.ApplyResources(cm_BugActions, "cm_BugActions");
      // 
      // mi_AddNotes
      // 
      mi_AddNotes.Name = "mi_AddNotes";
      resources.ApplyResources(mi_AddNotes, "mi_AddNotes");
      mi_AddNotes.Click += new System.EventHandler(mi_AddNotes_Click);
      // 
      // mi_EditReport
      // 
      mi_EditReport.Name = "mi_EditReport";
      resources.ApplyResources(mi_EditReport, "mi_EditReport");
      mi_EditReport.Click += new System.EventHandler(mi_EditReport_Click);
      // 
      // updateStatusToolStripMenuItem
      // 
      updateStatusToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        mi_StatusToPending,
        mi_StatusToOpen,
        mi_StatusToActive,
        mi_StatusToHolding});
      updateStatusToolStripMenuItem.Name = "updateStatusToolStripMenuItem";
      resources.ApplyResources(updateStatusToolStripMenuItem, "updateStatusToolStripMenuItem");
      // 
      // mi_StatusToPending
      // 
      mi_StatusToPending.Name = "mi_StatusToPending";
      resources.ApplyResources(mi_StatusToPending, "mi_StatusToPending");
      mi_StatusToPending.Click += new System.EventHandler(mi_StatusToPending_Click);
      // 
      // mi_StatusToOpen
      // 
      mi_StatusToOpen.Name = "mi_StatusToOpen";
      resources.ApplyResources(mi_StatusToOpen, "mi_StatusToOpen");
      mi_StatusToOpen.Click += new System.EventHandler(mi_StatusToOpen_Click);
      // 
      // mi_StatusToActive
      // 
      mi_StatusToActive.Name = "mi_StatusToActive";
      resources.ApplyResources(mi_StatusToActive, "mi_StatusToActive");
      mi_StatusToActive.Click += new System.EventHandler(mi_StatusToActive_Click);
      // 
      // mi_StatusToHolding
      // 
      mi_StatusToHolding.Name = "mi_StatusToHolding";
      resources.ApplyResources(mi_StatusToHolding, "mi_StatusToHolding");
      mi_StatusToHolding.Click += new System.EventHandler(mi_StatusToHolding_Click);
      // 
      // toolStripMenuItem3
      // 
      toolStripMenuItem3.Name = "toolStripMenuItem3";
      resources.ApplyResources(toolStripMenuItem3, "toolStripMenuItem3");
      // 
      // mi_Assign
      // 
      mi_Assign.Name = "mi_Assign";
      resources.ApplyResources(mi_Assign, "mi_Assign");
      mi_Assign.Click += new System.EventHandler(mi_Assign_Click);
      // 
      // mi_UnassignBug
      // 
      mi_UnassignBug.Name = "mi_UnassignBug";
      resources.ApplyResources(mi_UnassignBug, "mi_UnassignBug");
      mi_UnassignBug.Click += new System.EventHandler(mi_UnassignBug_Click);
      // 
      // toolStripMenuItem2
      // 
      toolStripMenuItem2.Name = "toolStripMenuItem2";
      resources.ApplyResources(toolStripMenuItem2, "toolStripMenuItem2");
      // 
      // mi_Fixed
      // 
      mi_Fixed.Name = "mi_Fixed";
      resources.ApplyResources(mi_Fixed, "mi_Fixed");
      mi_Fixed.Click += new System.EventHandler(mi_Fixed_Click);
      // 
      // closeToolStripMenuItem
      // 
      closeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        mi_CloseNPF,
        mi_CloseByDesign,
        mi_CloseDuplicate,
        mi_CloseCancel});
      closeToolStripMenuItem.Name = "closeToolStripMenuItem";
      resources.ApplyResources(closeToolStripMenuItem, "closeToolStripMenuItem");
      // 
      // mi_CloseNPF
      // 
      mi_CloseNPF.Name = "mi_CloseNPF";
      resources.ApplyResources(mi_CloseNPF, "mi_CloseNPF");
      mi_CloseNPF.Click += new System.EventHandler(mi_CloseNPF_Click);
      // 
      // mi_CloseByDesign
      // 
      mi_CloseByDesign.Name = "mi_CloseByDesign";
      resources.ApplyResources(mi_CloseByDesign, "mi_CloseByDesign");
      mi_CloseByDesign.Click += new System.EventHandler(mi_CloseByDesign_Click);
      // 
      // mi_CloseDuplicate
      // 
      mi_CloseDuplicate.Name = "mi_CloseDuplicate";
      resources.ApplyResources(mi_CloseDuplicate, "mi_CloseDuplicate");
      mi_CloseDuplicate.Click += new System.EventHandler(mi_CloseDuplicate_Click);
      // 
      // mi_CloseCancel
      // 
      mi_CloseCancel.Name = "mi_CloseCancel";
      resources.ApplyResources(mi_CloseCancel, "mi_CloseCancel");
      mi_CloseCancel.Click += new System.EventHandler(mi_CloseCancel_Click);
      // 
      // mi_Reopen
      // 
      mi_Reopen.Name = "mi_Reopen";
      resources.ApplyResources(mi_Reopen, "mi_Reopen");
      mi_Reopen.Click += new System.EventHandler(mi_Reopen_Click);
      // 
      // toolStrip1
      // 
      resources.ApplyResources(toolStrip1, "toolStrip1");
      toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        b_NewReport,
        cb_View,
        b_Project,
        toolStripSeparator1,
        b_NewProject,
        b_NewModule,
        toolStripSeparator2,
        b_Search,
        t_Search,
        b_ClearSearch});
      toolStrip1.Name = "toolStrip1";
      // 
      // b_NewReport
      // 
      resources.ApplyResources(b_NewReport, "b_NewReport");
      b_NewReport.Name = "b_NewReport";
      b_NewReport.Click += new System.EventHandler(b_NewReport_Click);
      // 
      // cb_View
      // 
      cb_View.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        mi_ViewCurrent,
        toolStripMenuItem1,
        mi_ViewPending,
        mi_ViewOpen,
        mi_ViewActive,
        mi_ViewHolding,
        mi_ViewClosed});
      resources.ApplyResources(cb_View, "cb_View");
      cb_View.Name = "cb_View";
      // 
      // mi_ViewCurrent
      // 
      mi_ViewCurrent.Checked = true;
      mi_ViewCurrent.CheckState = System.Windows.Forms.CheckState.Checked;
      mi_ViewCurrent.Name = "mi_ViewCurrent";
      resources.ApplyResources(mi_ViewCurrent, "mi_ViewCurrent");
      mi_ViewCurrent.Click += new System.EventHandler(mi_ViewCurrent_Click);
      // 
      // toolStripMenuItem1
      // 
      toolStripMenuItem1.Name = "toolStripMenuItem1";
      resources.ApplyResources(toolStripMenuItem1, "toolStripMenuItem1");
      // 
      // mi_ViewPending
      // 
      mi_ViewPending.Name = "mi_ViewPending";
      resources.ApplyResources(mi_ViewPending, "mi_ViewPending");
      mi_ViewPending.Click += new System.EventHandler(mi_ViewPending_Click);
      // 
      // mi_ViewOpen
      // 
      mi_ViewOpen.Name = "mi_ViewOpen";
      resources.ApplyResources(mi_ViewOpen, "mi_ViewOpen");
      mi_ViewOpen.Click += new System.EventHandler(mi_ViewOpen_Click);
      // 
      // mi_ViewActive
      // 
      mi_ViewActive.Name = "mi_ViewActive";
      resources.ApplyResources(mi_ViewActive, "mi_ViewActive");
      mi_ViewActive.Click += new System.EventHandler(mi_ViewActive_Click);
      // 
      // mi_ViewHolding
      // 
      mi_ViewHolding.Name = "mi_ViewHolding";
      resources.ApplyResources(mi_ViewHolding, "mi_ViewHolding");
      mi_ViewHolding.Click += new System.EventHandler(mi_ViewHolding_Click);
      // 
      // mi_ViewClosed
      // 
      mi_ViewClosed.Name = "mi_ViewClosed";
      resources.ApplyResources(mi_ViewClosed, "mi_ViewClosed");
      mi_ViewClosed.Click += new System.EventHandler(mi_ViewClosed_Click);
      // 
      // b_Project
      // 
      resources.ApplyResources(b_Project, "b_Project");
      b_Project.Name = "b_Project";
      // 
      // toolStripSeparator1
      // 
      toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
      // 
      // b_NewProject
      // 
      resources.ApplyResources(b_NewProject, "b_NewProject");
      b_NewProject.Name = "b_NewProject";
      b_NewProject.Click += new System.EventHandler(b_NewProject_Click);
      // 
      // b_NewModule
      // 
      resources.ApplyResources(b_NewModule, "b_NewModule");
      b_NewModule.Name = "b_NewModule";
      b_NewModule.Click += new System.EventHandler(b_NewModule_Click);
      // 
      // toolStripSeparator2
      // 
      toolStripSeparator2.Name = "toolStripSeparator2";
      resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
      // 
      // b_Search
      // 
      resources.ApplyResources(b_Search, "b_Search");
      b_Search.Name = "b_Search";
      b_Search.Click += new System.EventHandler(b_Search_Click);
      // 
      // t_Search
      // 
      t_Search.Name = "t_Search";
      resources.ApplyResources(t_Search, "t_Search");
      t_Search.TextChanged += new System.EventHandler(t_Search_TextChanged);
      // 
      // b_ClearSearch
      // 
      b_ClearSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(b_ClearSearch, "b_ClearSearch");
      b_ClearSearch.Name = "b_ClearSearch";
      b_ClearSearch.Click += new System.EventHandler(b_ClearSearch_Click);
      // 
      // BugTracker
      // 
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      resources.ApplyResources(this, "$this");
      Controls.Add(toolStripContainer1);
      Name = "BugTracker";
      ShowInTaskbar = false;
      WindowState = System.Windows.Forms.FormWindowState.Maximized;
      toolStripContainer1.ContentPanel.ResumeLayout(false);
      toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
      toolStripContainer1.TopToolStripPanel.PerformLayout();
      toolStripContainer1.ResumeLayout(false);
      toolStripContainer1.PerformLayout();
      cm_BugActions.ResumeLayout(false);
      toolStrip1.ResumeLayout(false);
      toolStrip1.PerformLayout();
      ResumeLayout(false);
    }
  }
}
