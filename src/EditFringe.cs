/*
 * A dialog for creating or editing one row of empfringetypes, and for an enumeration type also its
 * values in empfringeenums. The key constructor loads a stored row and locks its type. The group
 * constructor starts a blank row under a group and offers every type. Enumeration values are
 * edited only in lv_Enums until Save. Save writes the type row first and then the values, because
 * each value row needs the type key that an insert returns into mFringeKey.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace HQ;

public class EditFringe : Form
{
   private ConnMgr mConnMgr;
   /// <summary>
   /// Null means the row has not been stored yet. SaveGeneral then chooses INSERT and replaces this
   /// field with the key that the insert returns.
   /// </summary>
   private PrimaryKey mFringeKey;
   /// <summary>
   /// Set by the group constructor, or by LoadData from the stored row. Written back unchanged on
   /// every save.
   /// </summary>
   private PrimaryKey mFringeGroup;
   
   public EditFringe(ConnMgr inConnMgr, PrimaryKey inFringeKey,
                     EmpFringe.EFringeSystem inAllowSys)
   {
      InitializeComponent();

      mConnMgr = inConnMgr;
      mFringeKey = inFringeKey;
      // Enables only the checkboxes allowed by inAllowSys. LoadData later calls Apply with false,
      // which resets the ticks to the stored system but keeps these Enabled states, since nothing
      // else in the dialog re-enables a box.
      Apply(inAllowSys, true);

      // LoadTypes is not called on this path, so cb_Type ends up holding only the stored type.
      LoadData();
   }

   public EditFringe(ConnMgr inConnMgr, PrimaryKey inGroupKey,
                     EmpFringe.EFringeSystem inAllowSys,
                     string inDefaultName)
   {
      InitializeComponent();

      // A null name keeps whatever text the designer resources gave t_Name.
      if (inDefaultName != null)
         t_Name.Text = inDefaultName;

      mConnMgr = inConnMgr;
      mFringeKey = null;
      mFringeGroup = inGroupKey;
      // Setting SelectedIndex to 0 inside LoadTypes fires cb_Type_SelectedIndexChanged. The first
      // entry is eBoolean, so the enumeration controls start disabled.
      LoadTypes();
      Apply(inAllowSys, true);
   }

   private void LoadTypes()
   {
      cb_Type.Items.Clear();

      // The order of the adds below sets the order of the dropdown, and eBoolean at index 0 is the
      // default choice.
      PKListItem<EmpFringe.EFringeTypes> item =
         new PKListItem<EmpFringe.EFringeTypes>(
            EmpFringe.FringeTypes(EmpFringe.EFringeTypes.eBoolean));
      item.Data = EmpFringe.EFringeTypes.eBoolean;
      cb_Type.Items.Add(new PKListItem<EmpFringe.EFringeTypes>(item));

      item = new PKListItem<EmpFringe.EFringeTypes>(
         EmpFringe.FringeTypes(EmpFringe.EFringeTypes.eDate));
      item.Data = EmpFringe.EFringeTypes.eDate;
      cb_Type.Items.Add(new PKListItem<EmpFringe.EFringeTypes>(item));

      item = new PKListItem<EmpFringe.EFringeTypes>(
         EmpFringe.FringeTypes(EmpFringe.EFringeTypes.eDateTime));
      item.Data = EmpFringe.EFringeTypes.eDateTime;
      cb_Type.Items.Add(new PKListItem<EmpFringe.EFringeTypes>(item));

      item = new PKListItem<EmpFringe.EFringeTypes>(
         EmpFringe.FringeTypes(EmpFringe.EFringeTypes.eDocument));
      item.Data = EmpFringe.EFringeTypes.eDocument;
      cb_Type.Items.Add(new PKListItem<EmpFringe.EFringeTypes>(item));

      item = new PKListItem<EmpFringe.EFringeTypes>(
         EmpFringe.FringeTypes(EmpFringe.EFringeTypes.eEnumeration));
      item.Data = EmpFringe.EFringeTypes.eEnumeration;
      cb_Type.Items.Add(new PKListItem<EmpFringe.EFringeTypes>(item));

      item = new PKListItem<EmpFringe.EFringeTypes>(
         EmpFringe.FringeTypes(EmpFringe.EFringeTypes.eNumber));
      item.Data = EmpFringe.EFringeTypes.eNumber;
      cb_Type.Items.Add(new PKListItem<EmpFringe.EFringeTypes>(item));

      item = new PKListItem<EmpFringe.EFringeTypes>(
         EmpFringe.FringeTypes(EmpFringe.EFringeTypes.eString));
      item.Data = EmpFringe.EFringeTypes.eString;
      cb_Type.Items.Add(new PKListItem<EmpFringe.EFringeTypes>(item));
      
      item = new PKListItem<EmpFringe.EFringeTypes>(
         EmpFringe.FringeTypes(EmpFringe.EFringeTypes.eURL));
      item.Data = EmpFringe.EFringeTypes.eURL;
      cb_Type.Items.Add(new PKListItem<EmpFringe.EFringeTypes>(item));
      
      cb_Type.SelectedIndex = 0;
   }


   //**********************************************************************
   // private methods

   private void LoadData()
   {
      // PrimaryKey.WhereClause holds the parameter placeholders, and mFringeKey.AddWhereParms
      // supplies their values.
      string sql = ("SELECT * FROM empfringetypes WHERE " +
                    PrimaryKey.WhereClause);
      Query q = new Query(mConnMgr, sql, "empfringetypes", false);
      mFringeKey.AddWhereParms(q);
      DataTable tbl = q.Run();
      q.Close();

      // With no row, cb_Type stays empty. SaveGeneral then returns false, so Save leaves the
      // dialog open and writes nothing.
      if (tbl.Rows.Count == 0)
         return;

      DataRow row = tbl.Rows[0];

      t_Name.Text = row["Descr"] as string;
      t_Help.Text = row["HelpText"] as string;
      c_Deprecated.Checked = Query.ExtractBool(row, "Deprecated", false);
      
      if (!row.IsNull("FringeGroup"))
         mFringeGroup = new PrimaryKey(row, "FringeGroup", 
                                       PrimaryKey.EOwner.eUnknown);

      // These unboxing casts need FringeType to come back as an int and FringeSystem as a byte, or
      // they throw.
      EmpFringe.EFringeTypes tipe =
         (EmpFringe.EFringeTypes)(int)row["FringeType"];
      PKListItem<EmpFringe.EFringeTypes> item =
         new PKListItem<EmpFringe.EFringeTypes>(
            EmpFringe.FringeTypes(tipe));
      item.Data = tipe;
      cb_Type.Items.Add(new PKListItem<EmpFringe.EFringeTypes>(item));
      // Selecting the single entry runs the SelectedIndexChanged handler, which enables the value
      // list when the stored type is eEnumeration.
      cb_Type.SelectedIndex = 0;
      cb_Type.Enabled = false;

      EmpFringe.EFringeSystem sys =
         (EmpFringe.EFringeSystem)(byte)row["FringeSystem"];
      Apply(sys, false);

      if (tipe == EmpFringe.EFringeTypes.eEnumeration)
         LoadEnums();
   }

   /// <summary>
   /// Ticks each box whose flag is set in inSystem. For example, eApplicant|eEmployee ticks Apps
   /// and Emps, and with inDisableOthers it disables Clients and Contacts. A zero system ticks
   /// nothing and leaves every box's Enabled state as it was.
   /// </summary>
   private void Apply(EmpFringe.EFringeSystem inSystem, bool inDisableOthers)
   {
      c_ApplyApps.Checked =
         (inSystem & EmpFringe.EFringeSystem.eApplicant) != 0;
      c_ApplyEmps.Checked =
         (inSystem & EmpFringe.EFringeSystem.eEmployee) != 0;
      c_ApplyClients.Checked =
         (inSystem & EmpFringe.EFringeSystem.eClient) != 0;
      c_ApplyContacts.Checked =
         (inSystem & EmpFringe.EFringeSystem.eContact) != 0;

      if (inDisableOthers && inSystem != 0)
      {
         c_ApplyApps.Enabled = c_ApplyApps.Checked;
         c_ApplyEmps.Enabled = c_ApplyEmps.Checked;
         c_ApplyClients.Enabled = c_ApplyClients.Checked;
         c_ApplyContacts.Enabled = c_ApplyContacts.Checked;
      }
   }

   private void LoadEnums()
   {
      // Rows are read in Value order. Each list item keeps its row so that a later UPDATE or
      // DELETE can use its key.
      string sql =
         "SELECT PK_Index, Value FROM empfringeenums " +
         "WHERE FK_EmpFringeTypes=@FK_EmpFringeTypes " +
         "ORDER BY Value";

      Query q = new Query(mConnMgr, sql, "empfringeenums", false);
      q.AddInputParameter("@FK_EmpFringeTypes", mFringeKey);
      DataTable tbl = q.Run();
      q.Close();

      foreach (DataRow row in tbl.Rows)
      {
         PKListItem item = new PKListItem(row, row["Value"] as string);
         lv_Enums.Items.Add(item);
      }
   }

   private void b_New_Click(object sender, EventArgs e)
   {
      GetString dlg = new GetString(
         GetString.EButtonStyle.eOKCancel, "Edit Enumeration", 
         "Enter the value of this enumeration", "");
      DialogResult result = dlg.ShowDialog(this);
      if (result == DialogResult.Cancel)
         return;

      // Built from text alone with no stored row. It is inserted into empfringeenums only when
      // Save runs.
      PKListItem item = new PKListItem(dlg.String);
      lv_Enums.Items.Add(item);
   }

   private void b_Edit_Click(object sender, EventArgs e)
   {
      DoEditEnum();
   }

   private void lv_Enums_DoubleClick(object sender, EventArgs e)
   {
      DoEditEnum();
   }

   private void DoEditEnum()
   {
      // Acts only on the first selected item and changes only its text in the list. The database
      // is touched at save time.
      if (lv_Enums.SelectedItems.Count == 0)
         return;

      PKListItem item = (PKListItem)lv_Enums.SelectedItems[0];
      GetString dlg = new GetString(
         GetString.EButtonStyle.eOKCancel, "Edit Enumeration",
         "Enter the value of this enumeration", item.Text);
      DialogResult result = dlg.ShowDialog(this);
      if (result == DialogResult.Cancel)
         return;

      item.Text = dlg.String;
   }

   private void b_Delete_Click(object sender, EventArgs e)
   {
      if (lv_Enums.SelectedItems.Count == 0)
         return;

      PKListItem item = (PKListItem)lv_Enums.SelectedItems[0];
      // The item stays in the list but is marked Deleted. SaveEnums deletes its stored row, or
      // just skips it if it was never saved.
      item.Deleted = true;
   }

   private void b_Save_Click(object sender, EventArgs e)
   {
      // The dialog closes with OK only after both the type row and its values are written.
      if (!SaveAll())
         return;

      DialogResult = DialogResult.OK;
      Close();
   }

   private bool SaveAll()
   {
      // The type row must be saved first so that mFringeKey exists before the value rows refer to
      // it.
      if (!SaveGeneral())
         return false;

      if (!SaveEnums())
         return false;

      return true;
   }

   private bool SaveGeneral()
   {
      if (cb_Type.SelectedItem == null)
         return false;

      PKListItem<EmpFringe.EFringeTypes> item =
         (PKListItem<EmpFringe.EFringeTypes>)cb_Type.SelectedItem;

      // The mask starts from eUniversal and ORs in one flag per ticked box. For example, ticking
      // Emps and Contacts stores eUniversal|eEmployee|eContact as an int.
      EmpFringe.EFringeSystem sys = EmpFringe.EFringeSystem.eUniversal;
      if (c_ApplyApps.Checked)
         sys |= EmpFringe.EFringeSystem.eApplicant;
      if (c_ApplyEmps.Checked)
         sys |= EmpFringe.EFringeSystem.eEmployee;
      if (c_ApplyClients.Checked)
         sys |= EmpFringe.EFringeSystem.eClient;
      if (c_ApplyContacts.Checked)
         sys |= EmpFringe.EFringeSystem.eContact;

      // INSERT and UPDATE share the same SET list, and only UPDATE adds the key WHERE clause.
      string sql = (mFringeKey == null ? "INSERT " : "UPDATE ");
      sql = sql + "empfringetypes SET " +
            "FringeType=@FringeType, " +
            "Descr=@Descr, " +
            "Deprecated=@Deprecated," +
            "FringeGroup=@FringeGroup, " +
            "FringeSystem=@FringeSystem, " +
            "HelpText=@HelpText";
      if (mFringeKey != null)
         sql = sql + " WHERE " + PrimaryKey.WhereClause;

      NonQuery nq = new NonQuery(mConnMgr, sql);
      if (mFringeKey != null)
         mFringeKey.AddWhereParms(nq);

      nq.AddInputParameter("@FringeType", (int)item.Data);
      nq.AddInputParameter("@Descr", t_Name.Text);
      nq.AddInputParameter("@Deprecated", c_Deprecated.Checked);
      nq.AddInputParameter("@FringeGroup", mFringeGroup);
      nq.AddInputParameter("@FringeSystem", (int)sys);
      nq.AddInputParameter("@HelpText", t_Help.Text);

      // The key that Run returns becomes mFringeKey, so a second Save in the same session would
      // UPDATE this row instead of inserting again.
      mFringeKey = nq.Run(mFringeKey);
      nq.Close();

      return true;
   }

   private bool SaveEnums()
   {
      // One NonQuery is reused for every statement, and Reset loads each new SQL text before its
      // parameters are added.
      NonQuery nq = new NonQuery(mConnMgr);

      foreach (PKListItem item in lv_Enums.Items)
      {
         // A deleted item is handled before the New and Changed checks, so a value that was added
         // and then deleted is never written.
         if (item.Deleted)
         {
            if (!item.New)
            {
               string sql = 
                  "DELETE FROM empfringeenums WHERE " + PrimaryKey.WhereClause;
               nq.Reset(sql);
               item.Key.AddWhereParms(nq);
               nq.Run();
            }
         }
         else if (item.New || item.Changed)
         {
            string sql = (item.New ? "INSERT " : "UPDATE ");
            sql = sql + "empfringeenums SET " +
                  "Value=@Value, " +
                  "FK_EmpFringeTypes=@FK_EmpFringeTypes";
            if (!item.New)
               sql = sql + " WHERE " + PrimaryKey.WhereClause;

            nq.Reset(sql);
            if (!item.New)
               item.Key.AddWhereParms(nq);
            nq.AddInputParameter("@Value", item.Text);
            // Uses the mFringeKey just set by SaveGeneral, which ties new values to a newly
            // inserted type.
            nq.AddInputParameter("@FK_EmpFringeTypes", mFringeKey);
            nq.Run();
         }
      }

      nq.Close();

      return true;
   }

   private void cb_Type_SelectedIndexChanged(object sender, EventArgs e)
   {
      // The index is -1 when the combo has no selection, for example after Items.Clear.
      if (cb_Type.SelectedIndex == -1)
         return;

      // The enumeration value list and its buttons are usable only for the eEnumeration type.
      // Every other type disables all four controls.
      if (((PKListItem<EmpFringe.EFringeTypes>)cb_Type.SelectedItem).Data ==
          EmpFringe.EFringeTypes.eEnumeration)
      {
         lv_Enums.Enabled = true;
         b_Edit.Enabled = true;
         b_New.Enabled = true;
         b_Delete.Enabled = true;

         return;
      }

      lv_Enums.Enabled = false;
      b_Edit.Enabled = false;
      b_New.Enabled = false;
      b_Delete.Enabled = false;
   }

   //**********************************************************************
   // Windows Form Designer generated code

   private System.ComponentModel.IContainer components;
   private Button b_Cancel;
   private Button b_Save;
   private CheckBox c_ApplyContacts;
   private CheckBox c_ApplyClients;
   private CheckBox c_ApplyEmps;
   private CheckBox c_ApplyApps;
   private TextBox t_Name;
   private Label label1;
   private Label label2;
   private ComboBox cb_Type;
   private Label label3;
   private ListView lv_Enums;
   private Button b_New;
   private Button b_Edit;
   private Button b_Delete;
   private ColumnHeader columnHeader1;
   private TextBox t_Help;
   private Label label4;
   private CheckBox c_Deprecated;

   /// <summary>
   /// Clean up any resources being used.
   /// </summary>
   /// <param name="disposing">true if managed resources should be
   /// disposed; otherwise, false.</param>
   protected override void Dispose(bool disposing)
   {
      if (disposing && (components != null))
      {
         components.Dispose();
      }
      base.Dispose(disposing);
   }

   /// <summary>
   /// b_Cancel returns DialogResult.Cancel and is also the CancelButton, while AcceptButton makes
   /// Enter run the save handler. With ControlBox false, the dialog is left only through these
   /// buttons or their keys.
   /// </summary>
   private void InitializeComponent()
   {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(EditFringe));
      b_Cancel = new Button();
      b_Save = new Button();
      c_ApplyContacts = new CheckBox();
      c_ApplyClients = new CheckBox();
      c_ApplyEmps = new CheckBox();
      c_ApplyApps = new CheckBox();
      t_Name = new TextBox();
      label1 = new Label();
      label2 = new Label();
      cb_Type = new ComboBox();
      label3 = new Label();
      lv_Enums = new ListView();
      columnHeader1 = new ColumnHeader();
      b_New = new Button();
      b_Edit = new Button();
      b_Delete = new Button();
      t_Help = new TextBox();
      label4 = new Label();
      c_Deprecated = new CheckBox();
      SuspendLayout();
      // 
      // b_Cancel
      // 
      resources.ApplyResources(b_Cancel, "b_Cancel");
      b_Cancel.DialogResult = DialogResult.Cancel;
      b_Cancel.Name = "b_Cancel";
      b_Cancel.UseVisualStyleBackColor = true;
      // 
      // b_Save
      // 
      resources.ApplyResources(b_Save, "b_Save");
      b_Save.Name = "b_Save";
      b_Save.UseVisualStyleBackColor = true;
      b_Save.Click += b_Save_Click;
      // 
      // c_ApplyContacts
      // 
      resources.ApplyResources(c_ApplyContacts, "c_ApplyContacts");
      c_ApplyContacts.Name = "c_ApplyContacts";
      c_ApplyContacts.UseVisualStyleBackColor = true;
      // 
      // c_ApplyClients
      // 
      resources.ApplyResources(c_ApplyClients, "c_ApplyClients");
      c_ApplyClients.Name = "c_ApplyClients";
      c_ApplyClients.UseVisualStyleBackColor = true;
      // 
      // c_ApplyEmps
      // 
      resources.ApplyResources(c_ApplyEmps, "c_ApplyEmps");
      c_ApplyEmps.Name = "c_ApplyEmps";
      c_ApplyEmps.UseVisualStyleBackColor = true;
      // 
      // c_ApplyApps
      // 
      resources.ApplyResources(c_ApplyApps, "c_ApplyApps");
      c_ApplyApps.Name = "c_ApplyApps";
      c_ApplyApps.UseVisualStyleBackColor = true;
      // 
      // t_Name
      // 
      resources.ApplyResources(t_Name, "t_Name");
      t_Name.Name = "t_Name";
      // 
      // label1
      // 
      resources.ApplyResources(label1, "label1");
      label1.Name = "label1";
      // 
      // label2
      // 
      resources.ApplyResources(label2, "label2");
      label2.Name = "label2";
      // 
      // cb_Type
      // 
      resources.ApplyResources(cb_Type, "cb_Type");
      cb_Type.DropDownStyle = ComboBoxStyle.DropDownList;
      cb_Type.FormattingEnabled = true;
      cb_Type.Name = "cb_Type";
      cb_Type.SelectedIndexChanged += cb_Type_SelectedIndexChanged;
      // 
      // label3
      // 
      resources.ApplyResources(label3, "label3");
      label3.Name = "label3";
      // 
      // lv_Enums
      // 
      resources.ApplyResources(lv_Enums, "lv_Enums");
      lv_Enums.Columns.AddRange(new ColumnHeader[] { columnHeader1 });
      lv_Enums.Name = "lv_Enums";
      lv_Enums.UseCompatibleStateImageBehavior = false;
      lv_Enums.View = View.Details;
      lv_Enums.DoubleClick += lv_Enums_DoubleClick;
      // 
      // columnHeader1
      // 
      resources.ApplyResources(columnHeader1, "columnHeader1");
      // 
      // b_New
      // 
      resources.ApplyResources(b_New, "b_New");
      b_New.Name = "b_New";
      b_New.UseVisualStyleBackColor = true;
      b_New.Click += b_New_Click;
      // 
      // b_Edit
      // 
      resources.ApplyResources(b_Edit, "b_Edit");
      b_Edit.Name = "b_Edit";
      b_Edit.UseVisualStyleBackColor = true;
      b_Edit.Click += b_Edit_Click;
      // 
      // b_Delete
      // 
      resources.ApplyResources(b_Delete, "b_Delete");
      b_Delete.Name = "b_Delete";
      b_Delete.UseVisualStyleBackColor = true;
      b_Delete.Click += b_Delete_Click;
      // 
      // t_Help
      // 
      resources.ApplyResources(t_Help, "t_Help");
      t_Help.Name = "t_Help";
      // 
      // label4
      // 
      resources.ApplyResources(label4, "label4");
      label4.Name = "label4";
      // 
      // c_Deprecated
      // 
      resources.ApplyResources(c_Deprecated, "c_Deprecated");
      c_Deprecated.Name = "c_Deprecated";
      c_Deprecated.UseVisualStyleBackColor = true;
      // 
      // EditFringe
      // 
      AcceptButton = b_Save;
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      CancelButton = b_Cancel;
      ControlBox = false;
      Controls.Add(c_Deprecated);
      Controls.Add(t_Help);
      Controls.Add(label4);
      Controls.Add(b_Delete);
      Controls.Add(b_Edit);
      Controls.Add(b_New);
      Controls.Add(lv_Enums);
      Controls.Add(label3);
      Controls.Add(cb_Type);
      Controls.Add(label2);
      Controls.Add(c_ApplyContacts);
      Controls.Add(c_ApplyClients);
      Controls.Add(c_ApplyEmps);
      Controls.Add(c_ApplyApps);
      Controls.Add(t_Name);
      Controls.Add(label1);
      Controls.Add(b_Cancel);
      Controls.Add(b_Save);
      FormBorderStyle = FormBorderStyle.FixedSingle;
      Name = "EditFringe";
      ResumeLayout(false);
      PerformLayout();
   }
}
