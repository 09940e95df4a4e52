/*
 * A fixed dialog for editing a list of requirements (authorizations, licenses, skills, groups and
 * criteria), each held as an LVI_Requirement. The constructor moves the caller's items into this
 * form's list view; each Add button opens a picker, excluding types already required where it
 * builds a list, and appends new items to both mReqs and the view. Removal only flags items
 * Deleted, so Requirements returns additions and deletions together once the dialog closes with
 * OK. Only the authorization picker queries the database directly, using the contract key to hide
 * types bound to other contracts.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using HQ;
using HQ.Scheduling;

//*****************************************************************************/

namespace HQ
  {
  public class SiteAuths : System.Windows.Forms.Form
    {
    public SiteAuths(
            ConnMgr inConnMgr,
            ArrayList inAuths,
            PrimaryKey inContractKey)
      {
      InitializeComponent();

      mConnMgr = inConnMgr;
      mContractKey = inContractKey;
      mReqs = new ArrayList();

      // add in authorizations
      if (inAuths != null)
        {
        // Each item is taken out of its previous ListView first because a ListViewItem can belong
        // to only one. Items flagged Deleted stay in mReqs but are not shown, so they still travel
        // back to the caller.
        foreach (LVI_Requirement aReq in inAuths)
          {
          // remove from its parent list-view
          if (aReq.ListView != null)
            aReq.ListView.Items.Remove(aReq);

          // add to our own list-view
          if (!aReq.Deleted)
            {
            lv_Requirements.Items.Add(aReq);
            aReq.UpdateItems();
            }

          // add to our own list
          mReqs.Add(aReq);
          }
        }
      }

    /// <summary>
    /// Returns every requirement passed in or added, including those flagged Deleted; callers must
    /// check the flag.
    /// </summary>
    public ArrayList
Requirements
    {
    get { return mReqs; }
    }

    /*** PRIVATE ********************************************************/

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
            {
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void
    InitializeComponent()
      {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SiteAuths));
      this.b_Save = new System.Windows.Forms.Button();
      this.b_Cancel = new System.Windows.Forms.Button();
      this.lv_Requirements = new System.Windows.Forms.ListView();
      this.ch_Requirement = new System.Windows.Forms.ColumnHeader();
      this.ch_Type = new System.Windows.Forms.ColumnHeader();
      this.b_Add = new System.Windows.Forms.Button();
      this.b_Remove = new System.Windows.Forms.Button();
      this.b_AddSkill = new System.Windows.Forms.Button();
      this.b_AddLicense = new System.Windows.Forms.Button();
      this.b_AddGroup = new System.Windows.Forms.Button();
      this.b_AddCriteria = new System.Windows.Forms.Button();
      this.SuspendLayout();
      //
      // lv_Requirements
      //
      resources.ApplyResources(this.lv_Requirements, "lv_Requirements");
      this.lv_Requirements.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
      this.ch_Requirement,
      this.ch_Type});
      this.lv_Requirements.FullRowSelect = true;
      this.lv_Requirements.Name = "lv_Requirements";
      this.lv_Requirements.UseCompatibleStateImageBehavior = false;
      this.lv_Requirements.View = System.Windows.Forms.View.Details;
      //
      // ch_Requirement
      //
      resources.ApplyResources(this.ch_Requirement, "ch_Requirement");
      //
      // ch_Type
      //
      resources.ApplyResources(this.ch_Type, "ch_Type");
      //
      // b_Save
      //
      resources.ApplyResources(this.b_Save, "b_Save");
      this.b_Save.Name = "b_Save";
      this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
      //
      // b_Cancel
      //
      resources.ApplyResources(this.b_Cancel, "b_Cancel");
      this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.b_Cancel.Name = "b_Cancel";
      //
      // b_Add
      //
      resources.ApplyResources(this.b_Add, "b_Add");
      this.b_Add.Name = "b_Add";
      this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
      //
      // b_Remove
      //
      resources.ApplyResources(this.b_Remove, "b_Remove");
      this.b_Remove.Name = "b_Remove";
      this.b_Remove.Click += new System.EventHandler(this.b_Remove_Click);
      //
      // b_AddSkill
      //
      resources.ApplyResources(this.b_AddSkill, "b_AddSkill");
      this.b_AddSkill.Name = "b_AddSkill";
      this.b_AddSkill.Click += new System.EventHandler(this.b_AddSkill_Click);
      //
      // b_AddLicense
      //
      resources.ApplyResources(this.b_AddLicense, "b_AddLicense");
      this.b_AddLicense.Name = "b_AddLicense";
      this.b_AddLicense.Click += new System.EventHandler(this.b_AddLicense_Click);
      //
      // b_AddGroup
      //
      resources.ApplyResources(this.b_AddGroup, "b_AddGroup");
      this.b_AddGroup.Name = "b_AddGroup";
      this.b_AddGroup.Click += new System.EventHandler(this.b_AddGroup_Click);
      //
      // b_AddCriteria
      //
      resources.ApplyResources(this.b_AddCriteria, "b_AddCriteria");
      this.b_AddCriteria.Name = "b_AddCriteria";
      this.b_AddCriteria.Click += new System.EventHandler(this.b_AddCriteria_Click);
      //
      // SiteAuths
      //
      this.AcceptButton = this.b_Save;
      resources.ApplyResources(this, "$this");
      this.CancelButton = this.b_Cancel;
      this.ControlBox = false;
      this.Controls.Add(this.b_AddCriteria);
      this.Controls.Add(this.b_AddGroup);
      this.Controls.Add(this.b_AddSkill);
      this.Controls.Add(this.b_AddLicense);
      this.Controls.Add(this.b_Remove);
      this.Controls.Add(this.b_Add);
      this.Controls.Add(this.b_Cancel);
      this.Controls.Add(this.b_Save);
      this.Controls.Add(this.lv_Requirements);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "SiteAuths";
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
      }

    private void b_Add_Click(object sender, System.EventArgs e)
      {
      // first get a list of all authorization that are allowed to be added
      // target authorization types are all those that CAN be added but are
      //  either for another contract or for no contract, and then any
      //  authorizations that are already listed as a requirement
      string                    exceptions = "";
      // This flag turns true once the first id is appended and decides whether a comma separator
      // is needed; it stays false when nothing is excluded.
      bool                      firstexception = false;
      // For each authdeps row tied to some contract, ShouldBeAllowed counts rows linking the same
      // auth type to this contract. A count of 0 means the type is tied only to other contracts,
      // so its id is excluded.
      string                    sqlcmd =
"SELECT App_Contracts, FK_AuthType_Base,"
+ " (SELECT COUNT(*) FROM authdeps AS TestAuthDeps"
+ " WHERE TestAuthDeps.App_Contracts=@Contract"
+ " AND TestAuthDeps.FK_AuthType_Base=authdeps.FK_AuthType_Base)"
+ " AS ShouldBeAllowed"
+ " FROM authdeps WHERE App_Contracts IS NOT NULL";

      Query                     query = new Query(
        mConnMgr,
        sqlcmd,
        "authtypes",
        false);
      query.AddInputParameter("@Contract", mContractKey);

      DataTable                 table = query.Run();
      foreach (DataRow row in table.Rows)
        {
        if ((long)row[2] == 0)
          {
          long                  appCon = (long)row[0];
          long                  fkAuthB = (long)row[1];

          // Rows whose own contract is this one are never excluded.
          if (appCon == mContractKey.Index)
            continue;

          if (!firstexception)
            firstexception = true;
          else
            exceptions += ", ";

          // Ids are joined as text, so types 4 and 9 give "4, 9"; a type listed under several
          // contracts can appear more than once, which NOT IN accepts.
          exceptions += fkAuthB.ToString ();
          }
        }

      // Active authorization requirements are also excluded so a type cannot be picked twice; ones
      // flagged Deleted may be picked again.
      foreach (LVI_Requirement aReq in mReqs)
        if (aReq.ReqType == LVI_Requirement.EType.eAuthorization
            && !aReq.Deleted)
          {
          if (!firstexception) firstexception = true;
          else exceptions += ", ";

          exceptions += aReq.ReqKey.Index.ToString();
          }

      sqlcmd = "SELECT authtypes.PK_Index, authtypes.Descr FROM authtypes"
        + " WHERE Deprecated=@Deprecated";
      // The NOT IN clause is added only when at least one id exists, since an empty list would be
      // invalid SQL.
      if (firstexception)
          sqlcmd += "   AND PK_Index NOT IN ("
            + exceptions
            + ")";
      sqlcmd += " ORDER BY Descr";

      // The same Query object is reused with the new text; only non-deprecated types are listed,
      // ordered by description.
      query.Reset(sqlcmd);
      query.AddInputParameter("@Deprecated", false);
      table = query.Run();
      query.Close();

      // bring up dialog
      PKListDialog                      dialog = new PKListDialog(
        "Select an authorization",
        "Select an authorization to add to this site:",
        true);
      dialog.AddColumn("Authorization");

      foreach (DataRow row in table.Rows)
        dialog.AddRow(row, (row["Descr"] as string), false);

      if (dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
        return;

      // Each selected row becomes a new authorization requirement, appended to both mReqs and the
      // list view.
      foreach (PKListItem aSelection in dialog.GetSelection())
        {
        PrimaryKey              key = aSelection.Key;
        LVI_Requirement         req = new LVI_Requirement(
          aSelection.Text,
          key,
          LVI_Requirement.EType.eAuthorization);

        mReqs.Add(req);
        lv_Requirements.Items.Add(req);
        }
      }

    private void b_Remove_Click(object sender, System.EventArgs e)
      {
      // Removed items are only flagged Deleted and dropped from the view; they stay in mReqs so
      // the caller can see what was removed.
      foreach (LVI_Requirement aReq in lv_Requirements.SelectedItems)
        {
        aReq.Deleted = true;
        lv_Requirements.Items.Remove(aReq);
        }
      }

    private void b_Save_Click(object sender, System.EventArgs e)
      {
      // OK is set here; Cancel comes from b_Cancel's DialogResult set in the designer. With
      // ControlBox off, these buttons, plus Enter and Escape via AcceptButton and CancelButton,
      // close the form.
      this.DialogResult = DialogResult.OK;
      Close();
      }

    private void b_AddLicense_Click(object sender, System.EventArgs e)
      {
      // Collects keys of non-deleted license requirements and hands them to PickSimple as its
      // ignore list.
      List<PrimaryKey>                ignore = new List<PrimaryKey>(mReqs.Count);

      foreach (LVI_Requirement aReq in mReqs)
        if (aReq.ReqType == LVI_Requirement.EType.eLicense && !aReq.Deleted)
          ignore.Add(aReq.ReqKey);

      PickSimple                      dlg;

      dlg = new PickSimple(mConnMgr,
        "Select a License",
        "Select a license to add as a requirement for this site:",
        "licensetypes",
        "Descr",
        "Description",
        true,
        ignore);

      if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
        return;

      ArrayList                       picks = dlg.SelectedItems;
      ArrayList                       names = dlg.SelectedItemsNames;

      // SelectedItems and SelectedItemsNames are read as parallel lists: index i of each describes
      // the same pick.
      for (int i = 0; i < picks.Count; ++i)
        {
        PrimaryKey                    key = picks[i] as PrimaryKey;
        string                        name = names[i] as string;

        LVI_Requirement               req = new LVI_Requirement(
          name, key,
          LVI_Requirement.EType.eLicense);

        mReqs.Add(req);
        lv_Requirements.Items.Add(req);
        }
      }

    private void b_AddSkill_Click(object sender, System.EventArgs e)
      {
      List<PrimaryKey>                ignore = new List<PrimaryKey>(mReqs.Count);

      // Same pattern as licenses, over skill requirements and the skilltypes table.
      foreach (LVI_Requirement aReq in mReqs)
        if (aReq.ReqType == LVI_Requirement.EType.eSkill && !aReq.Deleted)
          ignore.Add(aReq.ReqKey);

      PickSimple                      dlg;

      dlg = new PickSimple(mConnMgr,
        "Select a Skill",
        "Select a skill to add as a requirement for this site:",
        "skilltypes",
        "Descr",
        "Description",
        true,
        ignore);

      if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
        return;

      ArrayList                       picks = dlg.SelectedItems;
      ArrayList                       names = dlg.SelectedItemsNames;

      for (int i = 0; i < picks.Count; ++i)
        {
        PrimaryKey                    key = picks[i] as PrimaryKey;
        string                        name = names[i] as string;

        LVI_Requirement               req = new LVI_Requirement(
          name, key,
          LVI_Requirement.EType.eSkill);

        mReqs.Add(req);
        lv_Requirements.Items.Add(req);
        }
      }

    private void b_AddGroup_Click(object sender, System.EventArgs e)
      {
      List<PrimaryKey>                ignore = new List<PrimaryKey>(mReqs.Count);

      // Same pattern again, over group requirements and the empgroups table, showing its Name
      // column.
      foreach (LVI_Requirement aReq in mReqs)
        if (aReq.ReqType == LVI_Requirement.EType.eGroup && !aReq.Deleted)
          ignore.Add(aReq.ReqKey);

      PickSimple                      dlg;

      dlg = new PickSimple(mConnMgr,
              "Select a Group",
              "Select a group to add as a requirement for this site:",
              "empgroups",
              "Name",
              "Group",
              true,
              ignore);

      if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.Cancel)
        return;

      ArrayList                       picks = dlg.SelectedItems;
      ArrayList                       names = dlg.SelectedItemsNames;

      for (int i = 0; i < picks.Count; ++i)
        {
        PrimaryKey                    key = picks[i] as PrimaryKey;
        string                        name =  names[i] as string;

        LVI_Requirement               req = new LVI_Requirement(
          name, key,
          LVI_Requirement.EType.eGroup);

        mReqs.Add(req);
        lv_Requirements.Items.Add(req);
        }
      }

    private void
b_AddCriteria_Click(
    object              inSender,
    System.EventArgs    inArgs)
    {
    HQ.CriteriaSys.GlobalCriteria         dlg;

    // No ignore list is built here, and the dialog yields one Selection, which becomes a single
    // criteria requirement.
    dlg = new HQ.CriteriaSys.GlobalCriteria(mConnMgr, "REQS", true);

    if (dlg.ShowDialog(this) == DialogResult.Cancel)
      return;

    LVI_Requirement                 r;

    r = new
    LVI_Requirement(dlg.SelectionName,
        dlg.Selection, LVI_Requirement.EType.eCriteria);

    mReqs.Add(r);
    lv_Requirements.Items.Add(r);
    }

    private Button b_Save;
    private Button b_Cancel;
    private Button b_Add;
    private Button b_Remove;
    private Button b_AddSkill;
    private Button b_AddLicense;
    private ColumnHeader ch_Requirement;
    private ColumnHeader ch_Type;
    private ListView lv_Requirements;
    private Button b_AddGroup;
    private Button b_AddCriteria;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    private ConnMgr               mConnMgr;

    /// <summary>
    /// Every requirement this dialog holds, including ones flagged Deleted; the list view shows
    /// only the rest.
    /// </summary>
    private ArrayList             mReqs;
    /// <summary>
    /// Contract key compared against authdeps rows when building the authorization picker.
    /// </summary>
    private PrimaryKey            mContractKey;
    }
  }
