/*
 * Edits the automation options, linked employee groups and requirements of one class type or class
 * offering, identified by an owner kind and owner key. The constructor loads everything: option
 * flags from the owner's table into checkboxes, aca_groups rows into an applicant list and an
 * employee list, and aca_reqs rows into a requirements list. Add and remove actions only change
 * list items in memory. Adds create new items, and remove toggles a Deleted flag. Nothing is
 * written until Save, which writes the options, then both group lists, then the requirements, and
 * closes with OK.
 */
using HQ.School;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace HQ.School
{
  public class ClassOptions : Form
  {
    /// <summary>
    /// Shared by every Query and NonQuery the dialog opens.
    /// </summary>
    ConnMgr mConnMgr;
    /// <summary>
    /// Picks the table used by Table and is also written as the integer Owner column in aca_groups
    /// and aca_reqs.
    /// </summary>
    PrimaryKey.EOwner mOwner;
    /// <summary>
    /// Supplies the WHERE parameters for the owner's own row and the OwnerKey column of every group
    /// and requirement link.
    /// </summary>
    PrimaryKey mOwnerKey;

    /// <summary>
    /// Hold the flags read at load only to set the checkboxes; SaveOptions rebuilds both values
    /// from the checkboxes and never reads these fields.
    /// </summary>
    School.EAutomationOptions mAppOptions;
    School.EAutomationOptions mEmpOptions;
    //--------------------------------------------------
    public ClassOptions(ConnMgr inConnMgr, PrimaryKey inOwnerKey, PrimaryKey.EOwner inOwner) 
    {
      // Must run before LoadData, which writes into the checkboxes and list views this creates.
      InitializeComponent();
      mConnMgr = inConnMgr;
      mOwner = inOwner;
      mOwnerKey = inOwnerKey;

      LoadData();
    }
    //--------------------------------------------------
    string Table 
    { 
      get 
      {
        // Only eClassType and eClassOffering map to a table; any other owner yields null.
        switch (mOwner)
        {
          case (PrimaryKey.EOwner.eClassType):
            return "aca_classtypes";
          case (PrimaryKey.EOwner.eClassOffering):
            return "aca_offerings";
        }
        return null;
      } 
    }
    //--------------------------------------------------
    void LoadData()
    {
      // PrimaryKey.WhereClause is fixed text whose parameters are filled by
      // mOwnerKey.AddWhereParms on the next lines.
      string cmd = "SELECT AppOptions, EmpOptions FROM "+Table+" WHERE "+PrimaryKey.WhereClause;
      Query q = new Query(mConnMgr, cmd, Table, false);
      mOwnerKey.AddWhereParms(q);
      DataTable dt = q.Run();
      // Unless exactly one owner row is found, loading stops here, so all boxes stay unchecked and
      // all three lists stay empty.
      if (dt.Rows.Count!=1) return;

      // Unboxing with (Int32) requires the column value to be exactly Int32; any other integer
      // type throws InvalidCastException.
      mAppOptions = (School.EAutomationOptions)((Int32)dt.Rows[0]["AppOptions"]);
      mEmpOptions = (School.EAutomationOptions)((Int32)dt.Rows[0]["EmpOptions"]);

      // Each flag is tested on its own. For example, AppOptions holding ePassEmail and eDropDeny
      // checks only c_AppEmailPass and c_AppDenyDrop.
      if ((mAppOptions & School.EAutomationOptions.ePassEmail)!=0)  c_AppEmailPass.Checked = true;
      if ((mAppOptions & School.EAutomationOptions.eFailEmail)!=0)  c_AppEmailFail.Checked = true;
      if ((mAppOptions & School.EAutomationOptions.eDropEmail)!=0)  c_AppEmailDrop.Checked = true;

      if ((mAppOptions & School.EAutomationOptions.ePassDeny)!=0)   c_AppDenyPass.Checked = true;
      if ((mAppOptions & School.EAutomationOptions.eFailDeny)!=0)   c_AppDenyFail.Checked = true;
      if ((mAppOptions & School.EAutomationOptions.eDropDeny)!=0)   c_AppDenyDrop.Checked = true;

      // The employee side has no deny boxes, so deny bits in EmpOptions are not shown, and
      // SaveOptions writes EmpOptions from the three email boxes only.
      if ((mEmpOptions & School.EAutomationOptions.ePassEmail)!=0)  c_EmpEmailPass.Checked = true;
      if ((mEmpOptions & School.EAutomationOptions.eFailEmail)!=0)  c_EmpEmailFail.Checked = true;
      if ((mEmpOptions & School.EAutomationOptions.eDropEmail)!=0)  c_EmpEmailDrop.Checked = true;

      cmd = "SELECT "
            +"FK_EmpGroups, "
            +"StudentStatus, "
            +"Classification, "
            +"aca_groups.PK_Index,"
            +"aca_groups.FK_EmpGroups, empgroups.Name "
            +"FROM aca_groups "
            +"INNER JOIN empgroups ON aca_groups.FK_EmpGroups=empgroups.PK_Index "
            +"WHERE Owner=@Owner AND OwnerKey=@OwnerKey";

      // Reset swaps in the new command on the same Query object, and the owner parameters are
      // added again after it.
      q.Reset(cmd);
      q.AddInputParameter("@Owner", (int)mOwner);
      q.AddInputParameter("@OwnerKey", mOwnerKey);
      dt = q.Run();

      foreach (DataRow row in dt.Rows)
      {
        // Unlike the option columns, these two are unboxed as Int64, so they must arrive as 64-bit
        // values.
        Employee.EClassification cl = (Employee.EClassification)(System.Int64)row["Classification"];
        School.EStudentStatus st = (School.EStudentStatus)(System.Int64)row["StudentStatus"];
        string[] cols = new string[] {row["Name"] as string,
                                      School.Status(st)};

        // The item is built from the aca_groups row, and SaveGroup later deletes by its Key. Data
        // holds the referenced empgroups key, which HasGroup compares.
        PKListItem<PrimaryKey> lvi = new PKListItem<PrimaryKey>(row,cols);
        lvi.Data = new PrimaryKey(row,"FK_EmpGroups", PrimaryKey.EOwner.eUnknown);
        // Tag carries the student status that HasGroup matches and SaveGroup writes back as an
        // integer.
        lvi.Tag = st;
        // A row whose classification is neither applicant nor employee goes into no list, so Save
        // never touches it.
        switch (cl)
        {
          case (Employee.EClassification.eApplicant):
            lv_AppGroups.Items.Add(lvi);
            break;
          case (Employee.EClassification.eEmployee):
            lv_EmpGroups.Items.Add(lvi);
            break;
        };
      }
      //------------------------------------------------
      cmd = "SELECT "
            +"ReqType, "
            +"ReqKey, "   
            +"aca_reqs.PK_Index,authtypes.Descr AS AuthDescr, skilltypes.Descr AS SkillDescr, receivables.Descr AS RecDescr FROM aca_reqs " 
            +"LEFT JOIN authtypes ON aca_reqs.ReqKey=authtypes.PK_Index "
            +"LEFT JOIN skilltypes ON aca_reqs.ReqKey=skilltypes.PK_Index "
            +"LEFT JOIN receivables ON aca_reqs.ReqKey=receivables.PK_Index "
            +"WHERE Owner=@Owner AND OwnerKey=@OwnerKey";
      q.Reset(cmd);
      q.AddInputParameter("@Owner", (int)mOwner);
      q.AddInputParameter("@OwnerKey", mOwnerKey);
      dt = q.Run();

      foreach (DataRow row in dt.Rows)
      {
        // For the three known types, descr comes from a joined column. A missing match gives
        // DBNull, and DBNull "as string" is null, so the fallback "Unknown" is replaced.
        string descr = "Unknown";
        string type = "Unknown";


        // All three LEFT JOINs match ReqKey against their own table; ReqType decides which joined
        // description applies to this row.
        PrimaryKey.EOwner ot = (PrimaryKey.EOwner)(int)row["ReqType"];
        switch (ot)
        {
          case (PrimaryKey.EOwner.eSkill):
            type = "Skill";
            descr = row["SkillDescr"] as string;
            break;
          case (PrimaryKey.EOwner.eAuthorization):
            type = "Authorization";
            descr = row["AuthDescr"] as string;
            break;
          case (PrimaryKey.EOwner.eReceivable):
            type = "Receivable";
            descr = row["RecDescr"] as string;
            break;
        };
        string[] cols = new string[] { descr, type };

        PKListItem<PrimaryKey> lvi = new PKListItem<PrimaryKey>(row, cols);
        lvi.Data = new PrimaryKey(row,"ReqKey", PrimaryKey.EOwner.eUnknown);
        // Tag keeps the requirement type so SaveReq can write it as ReqType.
        lvi.Tag  = ot;
        lv_Reqs.Items.Add(lvi);
      }
      // One Close covers all three queries, because the same Query object was reset between them.
      q.Close();
            
    }
    //--------------------------------------------------
    bool HasGroup(ListView inListView, PrimaryKey inGroupKey, School.EStudentStatus st)
    {
      // Matches on both group key and status, so one group may be listed up to three times, once
      // per status. Items marked Deleted still count as present.
      foreach (PKListItem<PrimaryKey> lvi in inListView.Items)
        if (inGroupKey==lvi.Data && st==(School.EStudentStatus)lvi.Tag) return true;
      return false;
    }
    //--------------------------------------------------
    void AddGroup(ListView inListView, Employee.EClassification cl)
    {
      // Offers only groups whose Options share at least one bit with the parameter value.
      string cmd = "SELECT PK_Index, Name FROM empgroups WHERE NOT((Options & @Options)=0)";
      Query q = new Query(mConnMgr, cmd, "empgroups", false);
      q.AddInputParameter("@Options", 32);
      DataTable dt = q.Run();
      q.Close();
      // With no qualifying groups, no dialog is shown.
      if (dt.Rows.Count==0) return;

      PKListDialog plDlg = new PKListDialog("Group Integration", "Selet the groups to add to this class:", true);
      plDlg.Checkboxes = true;
      plDlg.AddColumn("Group",200);  
      plDlg.AddColumn("Status",75);

      // Each group is offered once per status it lacks in the target list. For example, a group
      // already listed as Passed appears here only as Failed and Dropped.
      foreach (DataRow row in dt.Rows)
      {
        string[] cols = new string[] { row["Name"] as string,
                                       "" };
        PrimaryKey gk = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);

        if (! HasGroup(inListView, gk, School.EStudentStatus.ePassed))
        {
          cols[1] = School.Status(School.EStudentStatus.ePassed);
          // The dialog row's Tag carries the status through to the selection read below.
          plDlg.AddRow(row,cols,false).Tag = School.EStudentStatus.ePassed;
        }
        if (!HasGroup(inListView, gk, School.EStudentStatus.eFailed))
        { 
          cols[1] = School.Status(School.EStudentStatus.eFailed);
          plDlg.AddRow(row, cols, false).Tag = School.EStudentStatus.eFailed;
        }
        if (!HasGroup(inListView, gk ,School.EStudentStatus.eDropped))
        { 
          cols[1] = School.Status(School.EStudentStatus.eDropped);
          plDlg.AddRow(row, cols, false).Tag = School.EStudentStatus.eDropped;
        }
      }

      DialogResult dlr = plDlg.ShowDialog(this);
      if (dlr == DialogResult.Cancel) return;

      // Selected rows become new items built with a null key instead of from a row. The dialog
      // row's key becomes Data, which SaveGroup inserts as FK_EmpGroups.
      IList<PKListItem> selItems = plDlg.GetSelection();
      foreach (PKListItem lvi in selItems)
      {
        string[] cols = new string[] { lvi.Text,
                                       School.Status((School.EStudentStatus)lvi.Tag) };
        PKListItem<PrimaryKey> nlvi = new PKListItem<PrimaryKey>((PrimaryKey)null,cols);
        nlvi.Data = lvi.Key;
        nlvi.Tag  = lvi.Tag;

        // The target list is chosen from cl, not from inListView; both callers pass the matching
        // pair.
        switch (cl)
        {
          case (Employee.EClassification.eApplicant):
            lv_AppGroups.Items.Add(nlvi);
            break;
          case (Employee.EClassification.eEmployee):
            lv_EmpGroups.Items.Add(nlvi);
            break;
        };
      }
    }
    //--------------------------------------------------
    private void b_AddAppGroup_Click(object sender, EventArgs e)
    {
      AddGroup(lv_AppGroups, Employee.EClassification.eApplicant);
    }
    //--------------------------------------------------
    private void b_RemoveAppGroup_Click(object sender, EventArgs e)
    {
      // Acts only on the first selected item. Toggling Deleted lets a second click restore it, and
      // the item stays in the list until Save.
      if (lv_AppGroups.SelectedItems.Count==0) return;
      PKListItem<PrimaryKey> lvi = (PKListItem<PrimaryKey>)lv_AppGroups.SelectedItems[0];
      lvi.Deleted = !lvi.Deleted;
    }
    //--------------------------------------------------
    private void b_AddEmpGroup_Click(object sender, EventArgs e)
    {
      AddGroup(lv_EmpGroups, Employee.EClassification.eEmployee);
    }
    //--------------------------------------------------
    private void b_RemoveEmpGroup_Click(object sender, EventArgs e)
    {
      if (lv_EmpGroups.SelectedItems.Count==0) return;
      PKListItem<PrimaryKey> lvi = (PKListItem<PrimaryKey>)lv_EmpGroups.SelectedItems[0];
      lvi.Deleted = !lvi.Deleted;
    }
    //--------------------------------------------------
    private void b_Save_Click(object sender, EventArgs e)
    {
      // Each write runs immediately on its own NonQuery. An exception partway through leaves the
      // earlier writes applied and the dialog open.
      SaveOptions();

      foreach (PKListItem<PrimaryKey> lvi in lv_AppGroups.Items) 
        SaveGroup(lvi, Employee.EClassification.eApplicant);

      foreach (PKListItem<PrimaryKey> lvi in lv_EmpGroups.Items) 
        SaveGroup(lvi, Employee.EClassification.eEmployee);

      foreach (PKListItem<PrimaryKey> lvi in lv_Reqs.Items)
        SaveReq(lvi);

      // Setting DialogResult on a modal form ends it with OK for the caller.
      DialogResult = DialogResult.OK;
      Close();
    }
    //--------------------------------------------------
    void SaveReq(PKListItem<PrimaryKey> lvi)
    {
      // Deleted new items were never stored, so they are skipped. Deleted stored items are removed
      // by their own key. Stored items that are not deleted are left as they are, because
      // requirement rows are never updated in place.
      if (lvi.Deleted) 
      {
        if (lvi.New) return;
        string cmd = "DELETE FROM aca_reqs WHERE "+PrimaryKey.WhereClause;
        NonQuery q = new NonQuery(mConnMgr, cmd);
        lvi.Key.AddWhereParms(q);
        q.Run();
        q.Close();
        return;
      }

      if (lvi.New)
      {
        // MySQL's INSERT ... SET form names each column next to its parameter.
        string cmd = "INSERT aca_reqs SET "
                    +"OwnerKey=@OwnerKey, "
                    +"Owner=@Owner, "
                    +"ReqKey=@ReqKey, "
                    +"ReqType=@ReqType";
        NonQuery q = new NonQuery(mConnMgr, cmd);
        q.AddInputParameter("@Owner", (Int32)mOwner);
        q.AddInputParameter("@OwnerKey", mOwnerKey);
        // Data is the key of the skill, authorization or receivable row, and Tag is its type.
        q.AddInputParameter("@ReqKey", lvi.Data);
        q.AddInputParameter("@ReqType", (Int32)lvi.Tag);
        q.Run();
        q.Close();
      }
    }
    //--------------------------------------------------
    void SaveOptions()
    {
      // Both values start from eNone and gain one bit per checked box, so unchecked boxes clear
      // their bits. For example, EmailPass and DenyDrop checked gives ePassEmail|eDropDeny.
      School.EAutomationOptions appOpt = School.EAutomationOptions.eNone;
      School.EAutomationOptions empOpt = School.EAutomationOptions.eNone;

      if (c_AppEmailPass.Checked)   appOpt |= School.EAutomationOptions.ePassEmail;
      if (c_AppEmailFail.Checked)   appOpt |= School.EAutomationOptions.eFailEmail;
      if (c_AppEmailDrop.Checked)   appOpt |= School.EAutomationOptions.eDropEmail;

      if (c_AppDenyPass.Checked)    appOpt |= School.EAutomationOptions.ePassDeny;
      if (c_AppDenyFail.Checked)    appOpt |= School.EAutomationOptions.eFailDeny;
      if (c_AppDenyDrop.Checked)    appOpt |= School.EAutomationOptions.eDropDeny;

      if (c_EmpEmailPass.Checked)   empOpt |= School.EAutomationOptions.ePassEmail;
      if (c_EmpEmailFail.Checked)   empOpt |= School.EAutomationOptions.eFailEmail;
      if (c_EmpEmailDrop.Checked)   empOpt |= School.EAutomationOptions.eDropEmail;

      // Only the two option columns of the owner's row are written; the row is located the same
      // way as in LoadData.
      string cmd = "UPDATE "+Table+" SET AppOptions=@AppOptions, EmpOptions=@EmpOptions WHERE "+PrimaryKey.WhereClause;
      NonQuery q = new NonQuery(mConnMgr, cmd);
      mOwnerKey.AddWhereParms(q);
      q.AddInputParameter("@AppOptions", (int)appOpt);
      q.AddInputParameter("@EmpOptions", (int)empOpt);
      q.Run();
      q.Close();
    }
    //--------------------------------------------------
    void SaveGroup(PKListItem<PrimaryKey> lvi, Employee.EClassification cl)
    {
      // Follows the same delete, skip or insert rules as SaveReq, but for group links.
      if (lvi.Deleted) 
      {
        if (lvi.New) return;
        string cmd = "DELETE FROM aca_groups WHERE "+PrimaryKey.WhereClause;
        NonQuery q = new NonQuery(mConnMgr, cmd);
        lvi.Key.AddWhereParms(q);
        q.Run();
        q.Close();
        return;
      }

      if (lvi.New)
      {
        string cmd = "INSERT aca_groups SET "
                    +"OwnerKey=@OwnerKey, "
                    +"Owner=@Owner,"
                    +"FK_EmpGroups=@FK_EmpGroups, "
                    +"StudentStatus=@StudentStatus, "
                    +"Classification=@Classification";
        NonQuery q = new NonQuery(mConnMgr, cmd);
        q.AddInputParameter("@Owner", (Int32)mOwner);
        q.AddInputParameter("@OwnerKey", mOwnerKey);
        // The classification comes from the list being saved, not from the item itself.
        q.AddInputParameter("@Classification", (Int32)cl);
        q.AddInputParameter("@FK_EmpGroups", lvi.Data);
        q.AddInputParameter("@StudentStatus", (Int32)lvi.Tag);
        q.Run();
        q.Close();
      }
    }
    //--------------------------------------------------
    void AddReq(PrimaryKey.EOwner inReqType)
    {
      string tableName = "";
      string title = "";
      string reqDescr = "";
      string type = "";

      switch (inReqType)
      {
        case (PrimaryKey.EOwner.eSkill):
          tableName = "skilltypes";
          title = "Select Skill";
          reqDescr = "Select the skills to add to this class:";
          type = "Skill";
          break;
        case (PrimaryKey.EOwner.eAuthorization):
          tableName = "authtypes";
          title = "Select Authorizations";
          reqDescr = "Select the authorizations to add to this class:";
          type = "Authorization";
          break;
        case (PrimaryKey.EOwner.eReceivable):
          tableName = "receivables";
          title = "Select Receivables";
          reqDescr = "Select the receivables to add to this class:";
          type = "Receviable";
          break;
        // eLicense and every other type return before any query or dialog.
        case (PrimaryKey.EOwner.eLicense):
        default:
          return;
      }

      // Only rows with Deprecated false are offered. Unlike AddGroup, requirements already listed
      // are not filtered out, and an empty result still opens the dialog.
      string cmd = "SELECT PK_Index, Descr FROM "+tableName+" WHERE Deprecated=@Deprecated";
      Query q = new Query(mConnMgr, cmd, "skilltypes", false);
      q.AddInputParameter("@Deprecated", false);
      DataTable dt = q.Run();
      q.Close();

      PKListDialog plDlg = new PKListDialog(title, reqDescr, true);
      plDlg.Checkboxes = true;
      // Uses a single column, titled with the type text that also fills the second list column.
      plDlg.AddColumn(type);  
      foreach (DataRow row in dt.Rows)
        plDlg.AddRow(row,row["Descr"] as string,false);

      DialogResult dlr = plDlg.ShowDialog(this);
      if (dlr == DialogResult.Cancel) return;

      IList<PKListItem> selItems = plDlg.GetSelection();
      // Each selection is appended as a new item whose Data is the chosen row's key and whose Tag
      // is the requested type.
      foreach (PKListItem lvi in selItems)
      {
        string[] cols = new string[] { lvi.Text, type };
        PKListItem<PrimaryKey> nlvi = new PKListItem<PrimaryKey>((PrimaryKey)null,cols);
        nlvi.Data = lvi.Key;
        nlvi.Tag  = inReqType;
        lv_Reqs.Items.Add(nlvi);
      }
    }
    //--------------------------------------------------
    private void b_AddSkill_Click(object sender, EventArgs e)
    {
      AddReq(PrimaryKey.EOwner.eSkill);
    }
    //--------------------------------------------------
    private void b_RemoveReq_Click(object sender, EventArgs e)
    {
      // Removes requirements of any type, using the same first-selected toggle as the group lists.
      if (lv_Reqs.SelectedItems.Count==0) return;
      PKListItem<PrimaryKey> lvi = (PKListItem<PrimaryKey>)lv_Reqs.SelectedItems[0];
      lvi.Deleted = !lvi.Deleted;
    }
    //--------------------------------------------------
    private void b_AddAuth_Click(object sender, EventArgs e)
    {
      AddReq(PrimaryKey.EOwner.eAuthorization);
    }
    //--------------------------------------------------
    private void b_AddRec_Click(object sender, EventArgs e)
    {
      AddReq(PrimaryKey.EOwner.eReceivable);
    }
    //--------------------------------------------------
    #region Windows Form Designer generated code
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Designer components are disposed only on an explicit Dispose, not during finalization.
      if (disposing)
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }


    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.ListView lv_AppGroups;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.CheckBox c_AppDenyDrop;
    private System.Windows.Forms.CheckBox c_AppDenyFail;
    private System.Windows.Forms.CheckBox c_AppDenyPass;
    private System.Windows.Forms.CheckBox c_AppEmailDrop;
    private System.Windows.Forms.CheckBox c_AppEmailFail;
    private System.Windows.Forms.CheckBox c_AppEmailPass;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.ListView lv_EmpGroups;
    private System.Windows.Forms.ColumnHeader columnHeader3;
    private System.Windows.Forms.ColumnHeader columnHeader4;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.CheckBox c_EmpEmailDrop;
    private System.Windows.Forms.CheckBox c_EmpEmailFail;
    private System.Windows.Forms.CheckBox c_EmpEmailPass;
    private System.Windows.Forms.Button b_Save;
    /// <summary>
    /// b_Cancel has no click handler. Its DialogResult of Cancel, together with CancelButton,
    /// closes the dialog with no database writes.
    /// </summary>
    private System.Windows.Forms.Button b_Cancel;
    private System.Windows.Forms.Button b_RemoveAppGroup;
    private System.Windows.Forms.Button b_AddAppGroup;
    private System.Windows.Forms.Button b_RemoveEmpGroup;
    private System.Windows.Forms.Button b_AddEmpGroup;
    private System.Windows.Forms.GroupBox groupBox3;
    /// <summary>
    /// Despite its name, this button raises b_RemoveReq_Click, which applies to every requirement
    /// type.
    /// </summary>
    private System.Windows.Forms.Button b_RemoveSkill;
    private System.Windows.Forms.Button b_AddSkill;
    private System.Windows.Forms.ListView lv_Reqs;
    private System.Windows.Forms.ColumnHeader columnHeader5;
    /// <summary>
    /// button2 raises b_AddRec_Click and button1 raises b_AddAuth_Click, as wired in
    /// InitializeComponent.
    /// </summary>
    private System.Windows.Forms.Button button2;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.ColumnHeader columnHeader6;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClassOptions));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.b_RemoveAppGroup = new System.Windows.Forms.Button();
            this.b_AddAppGroup = new System.Windows.Forms.Button();
            this.lv_AppGroups = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.c_AppDenyDrop = new System.Windows.Forms.CheckBox();
            this.c_AppDenyFail = new System.Windows.Forms.CheckBox();
            this.c_AppDenyPass = new System.Windows.Forms.CheckBox();
            this.c_AppEmailDrop = new System.Windows.Forms.CheckBox();
            this.c_AppEmailFail = new System.Windows.Forms.CheckBox();
            this.c_AppEmailPass = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.b_RemoveEmpGroup = new System.Windows.Forms.Button();
            this.b_AddEmpGroup = new System.Windows.Forms.Button();
            this.lv_EmpGroups = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.label2 = new System.Windows.Forms.Label();
            this.c_EmpEmailDrop = new System.Windows.Forms.CheckBox();
            this.c_EmpEmailFail = new System.Windows.Forms.CheckBox();
            this.c_EmpEmailPass = new System.Windows.Forms.CheckBox();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.b_RemoveSkill = new System.Windows.Forms.Button();
            this.b_AddSkill = new System.Windows.Forms.Button();
            this.lv_Reqs = new System.Windows.Forms.ListView();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.b_RemoveAppGroup);
            this.groupBox1.Controls.Add(this.b_AddAppGroup);
            this.groupBox1.Controls.Add(this.lv_AppGroups);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.c_AppDenyDrop);
            this.groupBox1.Controls.Add(this.c_AppDenyFail);
            this.groupBox1.Controls.Add(this.c_AppDenyPass);
            this.groupBox1.Controls.Add(this.c_AppEmailDrop);
            this.groupBox1.Controls.Add(this.c_AppEmailFail);
            this.groupBox1.Controls.Add(this.c_AppEmailPass);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // b_RemoveAppGroup
            // 
            resources.ApplyResources(this.b_RemoveAppGroup, "b_RemoveAppGroup");
            this.b_RemoveAppGroup.Name = "b_RemoveAppGroup";
            this.b_RemoveAppGroup.UseVisualStyleBackColor = true;
            this.b_RemoveAppGroup.Click += new System.EventHandler(this.b_RemoveAppGroup_Click);
            // 
            // b_AddAppGroup
            // 
            resources.ApplyResources(this.b_AddAppGroup, "b_AddAppGroup");
            this.b_AddAppGroup.Name = "b_AddAppGroup";
            this.b_AddAppGroup.UseVisualStyleBackColor = true;
            this.b_AddAppGroup.Click += new System.EventHandler(this.b_AddAppGroup_Click);
            // 
            // lv_AppGroups
            // 
            resources.ApplyResources(this.lv_AppGroups, "lv_AppGroups");
            this.lv_AppGroups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.lv_AppGroups.FullRowSelect = true;
            this.lv_AppGroups.MultiSelect = false;
            this.lv_AppGroups.Name = "lv_AppGroups";
            this.lv_AppGroups.UseCompatibleStateImageBehavior = false;
            this.lv_AppGroups.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // c_AppDenyDrop
            // 
            resources.ApplyResources(this.c_AppDenyDrop, "c_AppDenyDrop");
            this.c_AppDenyDrop.Name = "c_AppDenyDrop";
            this.c_AppDenyDrop.UseVisualStyleBackColor = true;
            // 
            // c_AppDenyFail
            // 
            resources.ApplyResources(this.c_AppDenyFail, "c_AppDenyFail");
            this.c_AppDenyFail.Name = "c_AppDenyFail";
            this.c_AppDenyFail.UseVisualStyleBackColor = true;
            // 
            // c_AppDenyPass
            // 
            resources.ApplyResources(this.c_AppDenyPass, "c_AppDenyPass");
            this.c_AppDenyPass.Name = "c_AppDenyPass";
            this.c_AppDenyPass.UseVisualStyleBackColor = true;
            // 
            // c_AppEmailDrop
            // 
            resources.ApplyResources(this.c_AppEmailDrop, "c_AppEmailDrop");
            this.c_AppEmailDrop.Name = "c_AppEmailDrop";
            this.c_AppEmailDrop.UseVisualStyleBackColor = true;
            // 
            // c_AppEmailFail
            // 
            resources.ApplyResources(this.c_AppEmailFail, "c_AppEmailFail");
            this.c_AppEmailFail.Name = "c_AppEmailFail";
            this.c_AppEmailFail.UseVisualStyleBackColor = true;
            // 
            // c_AppEmailPass
            // 
            resources.ApplyResources(this.c_AppEmailPass, "c_AppEmailPass");
            this.c_AppEmailPass.Name = "c_AppEmailPass";
            this.c_AppEmailPass.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.b_RemoveEmpGroup);
            this.groupBox2.Controls.Add(this.b_AddEmpGroup);
            this.groupBox2.Controls.Add(this.lv_EmpGroups);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.c_EmpEmailDrop);
            this.groupBox2.Controls.Add(this.c_EmpEmailFail);
            this.groupBox2.Controls.Add(this.c_EmpEmailPass);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // b_RemoveEmpGroup
            // 
            resources.ApplyResources(this.b_RemoveEmpGroup, "b_RemoveEmpGroup");
            this.b_RemoveEmpGroup.Name = "b_RemoveEmpGroup";
            this.b_RemoveEmpGroup.UseVisualStyleBackColor = true;
            this.b_RemoveEmpGroup.Click += new System.EventHandler(this.b_RemoveEmpGroup_Click);
            // 
            // b_AddEmpGroup
            // 
            resources.ApplyResources(this.b_AddEmpGroup, "b_AddEmpGroup");
            this.b_AddEmpGroup.Name = "b_AddEmpGroup";
            this.b_AddEmpGroup.UseVisualStyleBackColor = true;
            this.b_AddEmpGroup.Click += new System.EventHandler(this.b_AddEmpGroup_Click);
            // 
            // lv_EmpGroups
            // 
            resources.ApplyResources(this.lv_EmpGroups, "lv_EmpGroups");
            this.lv_EmpGroups.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader4});
            this.lv_EmpGroups.FullRowSelect = true;
            this.lv_EmpGroups.MultiSelect = false;
            this.lv_EmpGroups.Name = "lv_EmpGroups";
            this.lv_EmpGroups.UseCompatibleStateImageBehavior = false;
            this.lv_EmpGroups.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // c_EmpEmailDrop
            // 
            resources.ApplyResources(this.c_EmpEmailDrop, "c_EmpEmailDrop");
            this.c_EmpEmailDrop.Name = "c_EmpEmailDrop";
            this.c_EmpEmailDrop.UseVisualStyleBackColor = true;
            // 
            // c_EmpEmailFail
            // 
            resources.ApplyResources(this.c_EmpEmailFail, "c_EmpEmailFail");
            this.c_EmpEmailFail.Name = "c_EmpEmailFail";
            this.c_EmpEmailFail.UseVisualStyleBackColor = true;
            // 
            // c_EmpEmailPass
            // 
            resources.ApplyResources(this.c_EmpEmailPass, "c_EmpEmailPass");
            this.c_EmpEmailPass.Name = "c_EmpEmailPass";
            this.c_EmpEmailPass.UseVisualStyleBackColor = true;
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
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.button2);
            this.groupBox3.Controls.Add(this.button1);
            this.groupBox3.Controls.Add(this.b_RemoveSkill);
            this.groupBox3.Controls.Add(this.b_AddSkill);
            this.groupBox3.Controls.Add(this.lv_Reqs);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.b_AddRec_Click);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.b_AddAuth_Click);
            // 
            // b_RemoveSkill
            // 
            resources.ApplyResources(this.b_RemoveSkill, "b_RemoveSkill");
            this.b_RemoveSkill.Name = "b_RemoveSkill";
            this.b_RemoveSkill.UseVisualStyleBackColor = true;
            this.b_RemoveSkill.Click += new System.EventHandler(this.b_RemoveReq_Click);
            // 
            // b_AddSkill
            // 
            resources.ApplyResources(this.b_AddSkill, "b_AddSkill");
            this.b_AddSkill.Name = "b_AddSkill";
            this.b_AddSkill.UseVisualStyleBackColor = true;
            this.b_AddSkill.Click += new System.EventHandler(this.b_AddSkill_Click);
            // 
            // lv_Reqs
            // 
            resources.ApplyResources(this.lv_Reqs, "lv_Reqs");
            this.lv_Reqs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader5,
            this.columnHeader6});
            this.lv_Reqs.FullRowSelect = true;
            this.lv_Reqs.MultiSelect = false;
            this.lv_Reqs.Name = "lv_Reqs";
            this.lv_Reqs.UseCompatibleStateImageBehavior = false;
            this.lv_Reqs.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader5
            // 
            resources.ApplyResources(this.columnHeader5, "columnHeader5");
            // 
            // columnHeader6
            // 
            resources.ApplyResources(this.columnHeader6, "columnHeader6");
            // 
            // ClassOptions
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ClassOptions";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

    }
    #endregion
  }
}
