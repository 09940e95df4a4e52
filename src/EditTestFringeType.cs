/*
 * A modal dialog edits one test fringe type: its name, description, default text, kind (text,
 * contact or variable) and option flags, plus a list of predefined values for variable fringes.
 * The constructor must run InitializeComponent first and then either loads an existing fringe and
 * its non-deprecated values from testfringeopts, or selects the first kind for a new one. Adding,
 * editing, toggling or scoping a value only changes VarValue items in the list view, and nothing
 * reaches the database until Save. Save rebuilds or updates the fringe from the controls and
 * writes the testfringetypes row when an owner key was given. It then writes the value rows,
 * closes with OK and leaves the result in the Fringe property.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Collections.Generic;

namespace HQ
{
	public class EditTestFringeType : System.Windows.Forms.Form
	{
		/// <summary>
		/// Connection used by every query, insert and update in this dialog.
		/// </summary>
		private ConnMgr mConnMgr;
		private PrimaryKey mOwnerKey;
		/// <summary>
		/// Owner kind chooses which foreign key column of testfringetypes receives mOwnerKey on
		/// save.
		/// </summary>
		private PrimaryKey.EOwner mOwner;
		/// <summary>
		/// Null while creating a new fringe until Save constructs one, and the same object is
		/// updated in place when editing.
		/// </summary>
		private Tests.TestFringe mFringe;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox t_Name;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cb_Type;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.CheckBox c_Mandatory;
		private System.Windows.Forms.CheckBox c_Deprecated;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox t_Descr;
		private System.Windows.Forms.CheckBox c_Web;
		private System.Windows.Forms.CheckBox c_Report;
		private System.Windows.Forms.CheckBox c_Uppercase;
		private System.Windows.Forms.TextBox t_Default;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox c_RecordDef;
		private System.Windows.Forms.CheckBox c_AllowCustom;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button b_EditValue;
		private System.Windows.Forms.Button b_AddValue;
		private System.Windows.Forms.ListView lv_Values;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Button b_DepValue;

		///<summary>Required designer variable.</summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button b_Scope;
		private System.Windows.Forms.ColumnHeader columnHeader2;

		public EditTestFringeType(ConnMgr inConnMgr, PrimaryKey.EOwner inOwner, PrimaryKey inOwnerKey, Tests.TestFringe inFringe)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			mConnMgr = inConnMgr;
			mOwner = inOwner;
			mOwnerKey = inOwnerKey;
			mFringe = inFringe;
			// Runs after InitializeComponent because both paths set control values, and setting
			// cb_Type fires cb_Type_SelectedIndexChanged, which enables or disables the value
			// controls.
			if (mFringe != null)
				LoadData();
			else
				PrepareForNew();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditTestFringeType));
			this.label1 = new System.Windows.Forms.Label();
			this.t_Name = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cb_Type = new System.Windows.Forms.ComboBox();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.c_Mandatory = new System.Windows.Forms.CheckBox();
			this.c_Deprecated = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.t_Descr = new System.Windows.Forms.TextBox();
			this.c_Web = new System.Windows.Forms.CheckBox();
			this.c_Report = new System.Windows.Forms.CheckBox();
			this.c_Uppercase = new System.Windows.Forms.CheckBox();
			this.t_Default = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.c_RecordDef = new System.Windows.Forms.CheckBox();
			this.c_AllowCustom = new System.Windows.Forms.CheckBox();
			this.label5 = new System.Windows.Forms.Label();
			this.b_EditValue = new System.Windows.Forms.Button();
			this.b_AddValue = new System.Windows.Forms.Button();
			this.lv_Values = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.b_DepValue = new System.Windows.Forms.Button();
			this.b_Scope = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// t_Name
			// 
			resources.ApplyResources(this.t_Name, "t_Name");
			this.t_Name.Name = "t_Name";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cb_Type
			// 
			this.cb_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Type.FormattingEnabled = true;
			this.cb_Type.Items.AddRange(new object[] {
				resources.GetString("cb_Type.Items"),
				resources.GetString("cb_Type.Items1"),
				resources.GetString("cb_Type.Items2")});
			resources.ApplyResources(this.cb_Type, "cb_Type");
			this.cb_Type.Name = "cb_Type";
			this.cb_Type.SelectedIndexChanged += new System.EventHandler(this.cb_Type_SelectedIndexChanged);
			// 
			// b_Cancel
			// 
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			// 
			// b_Save
			// 
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.UseVisualStyleBackColor = true;
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// c_Mandatory
			// 
			resources.ApplyResources(this.c_Mandatory, "c_Mandatory");
			this.c_Mandatory.Name = "c_Mandatory";
			this.c_Mandatory.UseVisualStyleBackColor = true;
			// 
			// c_Deprecated
			// 
			resources.ApplyResources(this.c_Deprecated, "c_Deprecated");
			this.c_Deprecated.Name = "c_Deprecated";
			this.c_Deprecated.UseVisualStyleBackColor = true;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// t_Descr
			// 
			resources.ApplyResources(this.t_Descr, "t_Descr");
			this.t_Descr.Name = "t_Descr";
			// 
			// c_Web
			// 
			resources.ApplyResources(this.c_Web, "c_Web");
			this.c_Web.Name = "c_Web";
			this.c_Web.UseVisualStyleBackColor = true;
			// 
			// c_Report
			// 
			resources.ApplyResources(this.c_Report, "c_Report");
			this.c_Report.Name = "c_Report";
			this.c_Report.UseVisualStyleBackColor = true;
			// 
			// c_Uppercase
			// 
			resources.ApplyResources(this.c_Uppercase, "c_Uppercase");
			this.c_Uppercase.Name = "c_Uppercase";
			this.c_Uppercase.UseVisualStyleBackColor = true;
			// 
			// t_Default
			// 
			resources.ApplyResources(this.t_Default, "t_Default");
			this.t_Default.Name = "t_Default";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// c_RecordDef
			// 
			resources.ApplyResources(this.c_RecordDef, "c_RecordDef");
			this.c_RecordDef.Name = "c_RecordDef";
			this.c_RecordDef.UseVisualStyleBackColor = true;
			// 
			// c_AllowCustom
			// 
			resources.ApplyResources(this.c_AllowCustom, "c_AllowCustom");
			this.c_AllowCustom.Name = "c_AllowCustom";
			this.c_AllowCustom.UseVisualStyleBackColor = true;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// b_EditValue
			// 
			resources.ApplyResources(this.b_EditValue, "b_EditValue");
			this.b_EditValue.Name = "b_EditValue";
			this.b_EditValue.UseVisualStyleBackColor = true;
			this.b_EditValue.Click += new System.EventHandler(this.b_EditValue_Click);
			// 
			// b_AddValue
			// 
			resources.ApplyResources(this.b_AddValue, "b_AddValue");
			this.b_AddValue.Name = "b_AddValue";
			this.b_AddValue.UseVisualStyleBackColor = true;
			this.b_AddValue.Click += new System.EventHandler(this.b_AddValue_Click);
			// 
			// lv_Values
			// 
			resources.ApplyResources(this.lv_Values, "lv_Values");
			this.lv_Values.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeader1,
				this.columnHeader2});
			this.lv_Values.FullRowSelect = true;
			this.lv_Values.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lv_Values.Name = "lv_Values";
			this.lv_Values.UseCompatibleStateImageBehavior = false;
			this.lv_Values.View = System.Windows.Forms.View.Details;
			this.lv_Values.DoubleClick += new System.EventHandler(this.lv_Values_DoubleClick);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// b_DepValue
			// 
			resources.ApplyResources(this.b_DepValue, "b_DepValue");
			this.b_DepValue.Name = "b_DepValue";
			this.b_DepValue.UseVisualStyleBackColor = true;
			this.b_DepValue.Click += new System.EventHandler(this.b_DepValue_Click);
			// 
			// b_Scope
			// 
			resources.ApplyResources(this.b_Scope, "b_Scope");
			this.b_Scope.Name = "b_Scope";
			this.b_Scope.UseVisualStyleBackColor = true;
			this.b_Scope.Click += new System.EventHandler(this.b_Scope_Click);
			// 
			// EditTestFringeType
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.b_Scope);
			this.Controls.Add(this.b_DepValue);
			this.Controls.Add(this.b_EditValue);
			this.Controls.Add(this.b_AddValue);
			this.Controls.Add(this.lv_Values);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.c_AllowCustom);
			this.Controls.Add(this.c_RecordDef);
			this.Controls.Add(this.t_Default);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.c_Uppercase);
			this.Controls.Add(this.c_Report);
			this.Controls.Add(this.c_Web);
			this.Controls.Add(this.t_Descr);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.c_Deprecated);
			this.Controls.Add(this.c_Mandatory);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.cb_Type);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.t_Name);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "EditTestFringeType";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		public Tests.TestFringe Fringe
		{
			get { return mFringe; }
		}

		private void PrepareForNew()
		{
			// Moving from no selection to index 0 raises SelectedIndexChanged, which disables the
			// value list and its buttons for a text fringe.
			cb_Type.SelectedIndex = 0;
		}

		private void LoadData()
		{
			// This index mapping must match the switch in b_Save_Click: text is 0, contact is 1,
			// variable is 2. A type outside these three leaves the selection as it was.
			switch (mFringe.Type)
			{
				case Tests.EFringeTypes.eText:
					cb_Type.SelectedIndex = 0;
					break;

				case Tests.EFringeTypes.eContact:
					cb_Type.SelectedIndex = 1;
					break;

				case Tests.EFringeTypes.eVariable:
					cb_Type.SelectedIndex = 2;
					break;
			}

			t_Name.Text = mFringe.FringeName;
			t_Descr.Text = mFringe.Descr;
			t_Default.Text = mFringe.DefaultTextValue;
			// Each checkbox is only switched on here, so a flag absent from Options leaves its box
			// in its designer state.
			if ((mFringe.Options & Tests.EFringeOptions.eMandatory ) != 0)
				c_Mandatory.Checked = true;

			if ((mFringe.Options & Tests.EFringeOptions.eDeprecated) != 0)
				c_Deprecated.Checked = true;

			if ((mFringe.Options & Tests.EFringeOptions.eWeb) != 0)
				c_Web.Checked = true;

			if ((mFringe.Options & Tests.EFringeOptions.eReport) != 0)
				c_Report.Checked = true;

			if ((mFringe.Options & Tests.EFringeOptions.eUppercase) != 0)
				c_Uppercase.Checked = true;

			if ((mFringe.Options & Tests.EFringeOptions.eRecordDefs) != 0)
				c_RecordDef.Checked = true;	

			if ((mFringe.Options & Tests.EFringeOptions.eAllowCustomValue) != 0)
				c_AllowCustom.Checked = true;	

			LoadValues();
		}

		private void LoadValues()
		{
			if (mFringe == null)
				return;

			// Only values that are not deprecated are read, sorted by Descr. Each LEFT JOIN
			// matches only when FO_Scope equals that owner kind, and no joined column is selected.
			string sql = "SELECT testfringeopts.PK_Index, testfringeopts.Descr, FO_Scope, FK_Scope "
				+ "FROM testfringeopts "
				+ "LEFT JOIN sites ON FO_Scope=@Site AND FK_Scope=sites.PK_Index "
				+ "LEFT JOIN contracts ON FO_Scope=@Contract AND FK_Scope=contracts.PK_Index "
				+ "LEFT JOIN clients ON FO_Scope=@Client AND FK_Scope=clients.PK_Index "
				+ "LEFT JOIN divisions ON FO_Scope=@Division AND FK_Scope=divisions.PK_Index "
				+ "WHERE FK_TestFringeTypes=@FK_TestFringeTypes AND Deprecated=@Deprecated "
				+ "ORDER BY Descr";
			Query qry = new Query(mConnMgr, sql, "testfringetypes", false);

			qry.AddInputParameter("@FK_TestFringeTypes", mFringe.Key);
			qry.AddInputParameter("@Deprecated", false);
			// Owner kind enum values are bound as parameters so the joins can compare them with
			// the stored FO_Scope number.
			qry.AddInputParameter("@Site", PrimaryKey.EOwner.eSite);
			qry.AddInputParameter("@Contract", PrimaryKey.EOwner.eContract);
			qry.AddInputParameter("@Client", PrimaryKey.EOwner.eClient);
			qry.AddInputParameter("@Division", PrimaryKey.EOwner.eDivision);
			DataTable vals = qry.Run();
			qry.Close();
			foreach (DataRow row in vals.Rows)
			{
				VarValue val = new VarValue(row);
				// A value with no FK_Scope keeps the default scope fields. When FK_Scope is
				// present, FO_Scope is read as an int and cast to the owner enum.
				if (!row.IsNull("FK_Scope"))
				{
					val.ScopeName = "TODO";
					val.Scope = (PrimaryKey.EOwner)(int)row["FO_Scope"];
					val.ScopeKey = new PrimaryKey(row, "FK_Scope", PrimaryKey.EOwner.eUnknown);
				}
				// Fills both list columns, the value text and the scope name, before the item is
				// shown.
				val.UpdateItems();
				lv_Values.Items.Add(val);
			}
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// Flags are OR-ed per checked box. For example, Mandatory and Web checked gives
			// eMandatory | eWeb, and no boxes checked gives eNone.
			Tests.EFringeOptions options = Tests.EFringeOptions.eNone;
			if (c_Mandatory.Checked)
				options |= Tests.EFringeOptions.eMandatory;

			if (c_Deprecated.Checked)
				options |= Tests.EFringeOptions.eDeprecated;

			if (c_Web.Checked)
				options |= Tests.EFringeOptions.eWeb;

			if (c_Report.Checked)
				options |= Tests.EFringeOptions.eReport;

			if (c_Uppercase.Checked)
				options |= Tests.EFringeOptions.eUppercase;

			if (c_RecordDef.Checked)
				options |= Tests.EFringeOptions.eRecordDefs;

			if ( c_AllowCustom.Checked )
				options |= Tests.EFringeOptions.eAllowCustomValue;

			// Starts as eText, so a selection outside 0 to 2 still yields a text fringe.
			Tests.EFringeTypes type = Tests.EFringeTypes.eText;
			switch (cb_Type.SelectedIndex)
			{
				case 0:
					type = Tests.EFringeTypes.eText;
					break;

				case 1:
					type = Tests.EFringeTypes.eContact;
					break;

				case 2:
					type = Tests.EFringeTypes.eVariable;
					break;
			}

			// An existing fringe is changed in place so the caller's reference sees the edits, and
			// both paths mark it Changed.
			if (mFringe == null)
			{
				mFringe = new Tests.TestFringe(t_Name.Text, type, options);
				mFringe.Descr = t_Descr.Text;
			}
			else
			{
				mFringe.FringeName = t_Name.Text;
				mFringe.Descr = t_Descr.Text;
				mFringe.Options = options;
				mFringe.Type = type;
			}
			mFringe.Changed = true;

			// Save in database
			if (mOwnerKey != null)
			{
				string sql;
				string ownerCol;
				// Only four owner kinds have a column. Any other kind throws before anything is
				// written to the database.
				switch (mOwner)
				{
					case PrimaryKey.EOwner.eTestType:
						ownerCol = "FK_TestTypes";
						break;

					case PrimaryKey.EOwner.ePolyAuth:
						ownerCol = "FK_PolyAuths";
						break;

					case PrimaryKey.EOwner.eContract:
						ownerCol = "FK_Contracts";
						break;

					case PrimaryKey.EOwner.eClient:
						ownerCol = "FK_Clients";
						break;

					default:
						throw new Exception("Invalid owner");
				}

				// A fringe without a key is inserted and one with a key is updated. Both use the
				// same SET list, and the WHERE clause is added only for the update.
				if (mFringe.Key == null)
					sql = "INSERT ";
				else
					sql = "UPDATE ";
				sql += "testfringetypes SET " + ownerCol + "=@OwnerKey, Name=@Name, Descr=@Descr, Type=@Type, Options=@Options, DefTextValue=@DefTextValue";
				if (mFringe.Key != null)
					sql += " WHERE " + PrimaryKey.WhereClause;

				NonQuery nq = new NonQuery(mConnMgr, sql);

				if (mFringe.Key != null)
					mFringe.Key.AddWhereParms(nq);
				nq.AddInputParameter("@OwnerKey", mOwnerKey);
				nq.AddInputParameter("@Name", mFringe.FringeName);
				nq.AddInputParameter("@Descr", mFringe.Descr);
				nq.AddInputParameter("@Type", (int)mFringe.Type);
				nq.AddInputParameter("@Options", (int)mFringe.Options);
				// An empty default text box is stored as a database null rather than an empty
				// string.
				nq.AddInputParameter("@DefTextValue", t_Default.Text.Length == 0 ? null : t_Default.Text);
				// The key returned by Run replaces the fringe's key, and SaveValues needs it
				// afterwards as FK_TestFringeTypes for new value rows.
				mFringe.Key = nq.Run(mFringe.Key);
				nq.Close();
			}
			SaveValues();
			DialogResult = DialogResult.OK;
			Close();
		}

		private void SaveValues()
		{
			if (lv_Values.Items.Count == 0)
				return;

			// One command object is reused, and Reset swaps in each row's SQL and parameters.
			NonQuery nq = new NonQuery(mConnMgr);
			foreach (VarValue val in lv_Values.Items)
			{
				// A deleted value already in the database is flagged Deprecated rather than
				// removed, and a deleted value that was never saved writes nothing. A changed
				// existing value updates its text and scope, a new value is inserted and keeps the
				// returned key, and an unchanged existing value is skipped.
				if (val.Deleted)
				{
					if (!val.New)
					{
						string sql = "UPDATE testfringeopts SET Deprecated=@Deprecated WHERE " + PrimaryKey.WhereClause;
						nq.Reset(sql);
						val.Key.AddWhereParms(nq);
						nq.AddInputParameter("@Deprecated", val.Deleted);
						nq.Run();
					}
				}
				else if (val.Changed && !val.New)
				{
					string sql = "UPDATE testfringeopts SET Descr=@Descr, FO_Scope=@FO_Scope, FK_Scope=@FK_Scope WHERE " + PrimaryKey.WhereClause;
					nq.Reset(sql);
					val.Key.AddWhereParms(nq);
					nq.AddInputParameter("@Descr", val.Text);
					nq.AddInputParameter("@FO_Scope", val.Scope);
					nq.AddInputParameter("@FK_Scope", val.ScopeKey);
					nq.Run();
				}
				else if (val.New)
				{
					string sql = "INSERT testfringeopts SET FK_TestFringeTypes=@FK_TestFringeTypes, Descr=@Descr, FO_Scope=@FO_Scope, FK_Scope=@FK_Scope";

					nq.Reset(sql);
					nq.AddInputParameter("@FK_TestFringeTypes", mFringe.Key);
					nq.AddInputParameter("@Descr", val.Text);
					nq.AddInputParameter("@FO_Scope", val.Scope);
					nq.AddInputParameter("@FK_Scope", val.ScopeKey);
					val.Key = nq.Run(val.Key);
				}
			}
			nq.Close();
		}

		private void cb_Type_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The scope button is not part of this toggle.
			bool enable = cb_Type.SelectedIndex == 2; // Only Variable fringes can have predefined values
			c_AllowCustom.Enabled = enable;	// Allow user text too?
			lv_Values.Enabled = enable;
			b_AddValue.Enabled = enable;
			b_DepValue.Enabled = enable;
			b_EditValue.Enabled = enable;
		}

		/// <summary>
		/// Gives the first selected row when it is a VarValue, and null when nothing is selected.
		/// </summary>
		private VarValue SelectedValue 
		{
			get
			{
				if (lv_Values.SelectedItems.Count == 0)
					return null;
				else
				return lv_Values.SelectedItems[0] as VarValue;
			}
		}

		private void b_Values_Click(object sender, System.EventArgs e)
		{
			VarValue val = SelectedValue;
			b_AddValue.Enabled = lv_Values.Enabled;
			b_EditValue.Enabled = val != null;
			b_DepValue.Enabled = val != null;
		}

		private void b_AddValue_Click(object sender, System.EventArgs e)
		{
			// Cancel leaves the list untouched. Otherwise the typed text becomes a new item that
			// is saved only when the dialog is saved.
			GetComment dlg = new GetComment(GetComment.EButtonStyle.eOKCancel, "Add Value", "Enter the new value:", null, null);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			VarValue val = new VarValue(dlg.Comment);
			lv_Values.Items.Add(val);
		}

		private void b_EditValue_Click(object sender, System.EventArgs e)
		{
			DoEditValue();
		}

		private void b_DepValue_Click(object sender, System.EventArgs e)
		{
			VarValue val = SelectedValue;
			if (val == null)
				return;

			// Toggling lets a second click undo the mark. The item stays in the list, red while
			// marked, so SaveValues can deprecate it.
			val.Deleted = !val.Deleted;
			val.ForeColor = val.Deleted ? Color.Red : Color.Black;
			val.UpdateItems();
		}

		private void lv_Values_DoubleClick(object sender, System.EventArgs e)
		{
			DoEditValue();
		}

		/// <summary>
		/// Shared by the Edit button and a double-click on the list, so both behave the same.
		/// </summary>
		private void DoEditValue()
		{
			VarValue val = SelectedValue;
			if (val == null)
				return;

			GetComment dlg = new GetComment(GetComment.EButtonStyle.eOKCancel, "Edit Value", "Enter the new value:", val.Text, null);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			val.Text = dlg.Comment;
			val.Changed = true;
			val.UpdateItems();
		}

		/// <summary>
		/// List item for one predefined value, holding its text plus an optional scope given as
		/// owner kind, key and display name, shown in two columns.
		/// </summary>
		private class VarValue : PKListItem
		{
			public VarValue(string inText) : base(inText)
			{
			}

			/// <summary>
			/// Passes the whole row and its Descr column, read as a string, to the base item.
			/// </summary>
			public VarValue(DataRow inRow) : base(inRow, inRow["Descr"] as string)
			{
			}

			public override void UpdateItems()
			{
				string[] items = new string[2] { Text, ScopeName };
				SetItems(items);
			}

			public string ScopeName { get; set; }
			public PrimaryKey ScopeKey { get; set;  }
			public PrimaryKey.EOwner Scope { get; set; }
		}

		private void b_Scope_Click(object sender, System.EventArgs e)
		{
			VarValue val = SelectedValue;
			if (val == null)
				return;

			// The picker is opened for polygraph contracts with the site owner kind. Its Selection
			// tuple gives the owner kind, the key and the display name, in that order.
			PickContractSite dlg = new PickContractSite(mConnMgr, Contract.EContractType.ePolygraph, PrimaryKey.EOwner.eSite, false);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
				return;

			var tmp = dlg.Selection;
			PrimaryKey.EOwner owner = tmp.Item1;
			PrimaryKey key = tmp.Item2;
			string name = tmp.Item3;
			val.ScopeKey = key;
			val.Scope = owner;
			// A missing name is shown as an empty scope column, and marking the item Changed makes
			// SaveValues update FO_Scope and FK_Scope.
			val.ScopeName = name??"";
			val.Changed = true;
			val.UpdateItems();
		}
	}
}
