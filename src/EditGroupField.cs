/*
 * A modal dialog that edits one Groups.Field: its name, type, dependent key, default values and
 * enumeration value list. The constructor loads the given field, or a new one, into the controls
 * through LoadData, which ends with UpdateUI so that only the default-value controls matching the
 * type are enabled. Choosing a type may open a lookup over a database table, a criteria picker, or
 * show the checklist editor button, and the chosen key is held in mDepKey. Save copies the
 * controls back into the same field object, sets DialogResult to OK and closes. Changes to the
 * value list go into the field's list as soon as they are made.
 */
using System;

using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;

namespace HQ
{
	public class EditGroupField : System.Windows.Forms.Form
	{
		#region Constructor/Destructor
		/// <summary>
		/// InitializeComponent must run before LoadData, because LoadData writes into the controls.
		/// A null inField gives a new Field, and any other field is edited in place.
		/// </summary>
		public EditGroupField(ConnMgr inConnMgr, Groups.Field inField)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			mConnMgr = inConnMgr;
			if(inField == null)
			{
				mField = new Groups.Field();
			}
			else
			{
				mField = inField;
			}

			LoadData();
		}
		#endregion

		#region Member Properties
		/// <summary>
		/// Returns the same object that was passed in or created, so read it after an OK result.
		/// </summary>
		public Groups.Field Field
		{
			get
			{
				return mField;
			}
		}
		#endregion

		#region GUI
		protected void LoadData()
		{
			t_Name.Text = mField.Name;
			mDepKey = mField.DepTypeKey;
			// The combo index is cast straight from EFieldType, so the combo items must stay in
			// enum order. Setting SelectedIndex raises SelectedIndexChanged, so the type handler
			// also runs during loading, after mDepKey is set.
			cb_Type.SelectedIndex = (int)mField.Type;
			t_DefString.Text = mField.DefText;
			// When DefBool has no value, both radio buttons are left unchecked.
			if(mField.DefBool.HasValue)
			{
				rb_DefYes.Checked = mField.DefBool.Value;
				rb_DefNo.Checked = !mField.DefBool.Value;
			}
			// Both pickers get the same DateTime. One shows its date part and the other its time
			// part.
			dt_DefDate.Value = mField.DefDateTime;
			dt_DefTime.Value = mField.DefDateTime;
			// The items added are the objects held in mField.Values, so later edits to them change
			// the field's list directly.
			if(mField.Values != null)
			{
				foreach(PKListItem li in mField.Values)
					lv_Values.Items.Add(li);
			}
			UpdateUI();
		}

		protected void UpdateUI()
		{
			// Disable all default value controls, then enable based on type later.
			t_DefString.Enabled = false;
			rb_DefYes.Enabled = false;
			rb_DefNo.Enabled = false;
			dt_DefDate.Enabled = false;
			dt_DefTime.Enabled = false;

			// Cannot change the type of an existing field.
			cb_Type.Enabled = mField.New;
			// Types with no case here, such as the table-backed ones, keep every default control
			// disabled.
			switch((Groups.EFieldType)cb_Type.SelectedIndex)
			{
				case Groups.EFieldType.eText:
					t_DefString.Enabled = true;
					break;
				case Groups.EFieldType.eBoolean:
					rb_DefYes.Enabled = true;
					rb_DefNo.Enabled = true;
					break;
				case Groups.EFieldType.eDate:
					dt_DefDate.Enabled = true;
					break;
				case Groups.EFieldType.eDateTime:
					dt_DefDate.Enabled = true;
					dt_DefTime.Enabled = true;
					break;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditGroupField));
            this.label1 = new System.Windows.Forms.Label();
            this.t_Name = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cb_Type = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.t_DefString = new System.Windows.Forms.TextBox();
            this.rb_DefYes = new System.Windows.Forms.RadioButton();
            this.rb_DefNo = new System.Windows.Forms.RadioButton();
            this.dt_DefDate = new System.Windows.Forms.DateTimePicker();
            this.dt_DefTime = new System.Windows.Forms.DateTimePicker();
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.lv_Values = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.label4 = new System.Windows.Forms.Label();
            this.b_Add = new System.Windows.Forms.Button();
            this.b_Edit = new System.Windows.Forms.Button();
            this.b_Remove = new System.Windows.Forms.Button();
            this.b_ChecklistEditor = new System.Windows.Forms.Button();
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
            this.cb_Type.DropDownHeight = 260;
            this.cb_Type.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cb_Type, "cb_Type");
            this.cb_Type.Items.AddRange(new object[] {
            resources.GetString("cb_Type.Items"),
            resources.GetString("cb_Type.Items1"),
            resources.GetString("cb_Type.Items2"),
            resources.GetString("cb_Type.Items3"),
            resources.GetString("cb_Type.Items4"),
            resources.GetString("cb_Type.Items5"),
            resources.GetString("cb_Type.Items6"),
            resources.GetString("cb_Type.Items7"),
            resources.GetString("cb_Type.Items8"),
            resources.GetString("cb_Type.Items9"),
            resources.GetString("cb_Type.Items10"),
            resources.GetString("cb_Type.Items11"),
            resources.GetString("cb_Type.Items12"),
            resources.GetString("cb_Type.Items13"),
            resources.GetString("cb_Type.Items14")});
            this.cb_Type.Name = "cb_Type";
            this.cb_Type.SelectedIndexChanged += new System.EventHandler(this.cb_Type_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // t_DefString
            // 
            resources.ApplyResources(this.t_DefString, "t_DefString");
            this.t_DefString.HideSelection = false;
            this.t_DefString.Name = "t_DefString";
            // 
            // rb_DefYes
            // 
            resources.ApplyResources(this.rb_DefYes, "rb_DefYes");
            this.rb_DefYes.Name = "rb_DefYes";
            // 
            // rb_DefNo
            // 
            resources.ApplyResources(this.rb_DefNo, "rb_DefNo");
            this.rb_DefNo.Name = "rb_DefNo";
            // 
            // dt_DefDate
            // 
            resources.ApplyResources(this.dt_DefDate, "dt_DefDate");
            this.dt_DefDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dt_DefDate.Name = "dt_DefDate";
            // 
            // dt_DefTime
            // 
            resources.ApplyResources(this.dt_DefTime, "dt_DefTime");
            this.dt_DefTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dt_DefTime.Name = "dt_DefTime";
            // 
            // b_Save
            // 
            resources.ApplyResources(this.b_Save, "b_Save");
            this.b_Save.Name = "b_Save";
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Cancel
            // 
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.b_Cancel, "b_Cancel");
            this.b_Cancel.Name = "b_Cancel";
            // 
            // lv_Values
            // 
            this.lv_Values.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            resources.ApplyResources(this.lv_Values, "lv_Values");
            this.lv_Values.FullRowSelect = true;
            this.lv_Values.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lv_Values.MultiSelect = false;
            this.lv_Values.Name = "lv_Values";
            this.lv_Values.UseCompatibleStateImageBehavior = false;
            this.lv_Values.View = System.Windows.Forms.View.Details;
            this.lv_Values.DoubleClick += new System.EventHandler(this.lv_Values_DoubleClick);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // b_Add
            // 
            resources.ApplyResources(this.b_Add, "b_Add");
            this.b_Add.Name = "b_Add";
            this.b_Add.UseVisualStyleBackColor = true;
            this.b_Add.Click += new System.EventHandler(this.b_Add_Click);
            // 
            // b_Edit
            // 
            resources.ApplyResources(this.b_Edit, "b_Edit");
            this.b_Edit.Name = "b_Edit";
            this.b_Edit.UseVisualStyleBackColor = true;
            this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
            // 
            // b_Remove
            // 
            resources.ApplyResources(this.b_Remove, "b_Remove");
            this.b_Remove.Name = "b_Remove";
            this.b_Remove.UseVisualStyleBackColor = true;
            this.b_Remove.Click += new System.EventHandler(this.b_Remove_Click);
            // 
            // b_ChecklistEditor
            // 
            resources.ApplyResources(this.b_ChecklistEditor, "b_ChecklistEditor");
            this.b_ChecklistEditor.Name = "b_ChecklistEditor";
            this.b_ChecklistEditor.UseVisualStyleBackColor = true;
            this.b_ChecklistEditor.Click += new System.EventHandler(this.b_ChecklistEditor_Click);
            // 
            // EditGroupField
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_ChecklistEditor);
            this.Controls.Add(this.b_Remove);
            this.Controls.Add(this.b_Edit);
            this.Controls.Add(this.b_Add);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lv_Values);
            this.Controls.Add(this.b_Cancel);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.dt_DefTime);
            this.Controls.Add(this.dt_DefDate);
            this.Controls.Add(this.rb_DefNo);
            this.Controls.Add(this.rb_DefYes);
            this.Controls.Add(this.t_DefString);
            this.Controls.Add(this.t_Name);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cb_Type);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "EditGroupField";
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EditGroupField_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		#endregion

		#region GUI Event Handlers

		/// <summary>
		/// Copies every control into mField whatever the type, so unused defaults are written as
		/// well.
		/// </summary>
		private void b_Save_Click(object sender, System.EventArgs e)
		{
			mField.Name = t_Name.Text;
			mField.Type = (Groups.EFieldType)cb_Type.SelectedIndex;
			mField.DepTypeKey = mDepKey;
			mField.DefText = t_DefString.Text;
			// A field whose radio buttons were never checked is saved as false.
			mField.DefBool = rb_DefYes.Checked;
			// The stored value is the date picker's full Value plus the time picker's time of day.
			DateTime dt = dt_DefDate.Value;
			dt += dt_DefTime.Value.TimeOfDay;
			mField.DefDateTime = dt;
			// Sets OK before closing so the caller's ShowDialog returns it.
			this.DialogResult = DialogResult.OK;
			Close();
		}

		private void cb_Type_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Hidden here because only the checklist type shows it again.
			b_ChecklistEditor.Visible = false;
			// These are a "per type".
			bool isTable = true;
			bool isActive = true;
			string table = "";
			string columnName = "Descr"; // most get Descr, handle exception with column name below
			string additionalConstraint_SELECT = null;
			switch((Groups.EFieldType)cb_Type.SelectedIndex)
			{
				case Groups.EFieldType.eAuthorization:
					table = "authtypes";
					break;
				case Groups.EFieldType.eLicense:
					table = "licensetypes";
					break;
				case Groups.EFieldType.eSkill:
					table = "skilltypes";
					break;
				case Groups.EFieldType.eTest:
					table = "testtypes";
					columnName = "Name";
					break;
				case Groups.EFieldType.eReceivable:
					table = "receivables";
					break;
				case Groups.EFieldType.eGroup:
					table = "empgroups";
					columnName = "Name";
					// Groups are listed without a Deprecated filter.
					isActive = false;
					break;
				case Groups.EFieldType.eClassType:
					table = "aca_classtypes";
					columnName = "Name";
					isActive = true;
					break;
				case Groups.EFieldType.eCriteria:
						// Returns early without UpdateUI here. SelectCriteria calls UpdateUI
						// itself after a successful selection.
						SelectCriteria();
						return;
                case Groups.EFieldType.eChecklist:
                    StartChecklist();
                    return;
                // Types with no lookup table fall through to the value-list branch below.
                default:
					isTable = false;
					break;
			}
			if(isTable)
			{
				PKListDialog lstDg = new PKListDialog("Select Type", "Please select the desired type:", false);
				lstDg.AddColumn("Type");
				// The query is built from the fixed names in this switch. For example, eTest gives
				// "SELECT PK_Index,Name FROM testtypes WHERE Deprecated=@Deprecated ORDER BY
				// Name".
				string query = "SELECT PK_Index," + columnName + " FROM " + table;
				if(isActive)
				{
					query += " WHERE Deprecated=@Deprecated";
				}
				if(additionalConstraint_SELECT != null) query += " AND " + additionalConstraint_SELECT;
				query += " ORDER BY " + columnName;
				Query qry = new Query(mConnMgr, query, table, false);
				if(isActive)
				{
					qry.AddInputParameter("@Deprecated",false);
				}
				DataTable data = qry.Run();
				qry.Close();
				foreach(DataRow r in data.Rows)
				{
					lstDg.AddRow(r, new string[] { r[columnName] as string });
				}
				// On cancel, the previous mDepKey and name are kept.
				if(lstDg.ShowDialog(this) == DialogResult.Cancel)
					return;
				// The selected row's key becomes the dependent key, its text becomes the field
				// name, and the default text is cleared.
				mDepKey = lstDg.Selection;
				t_Name.Text = lstDg.LVI.Text;
				t_DefString.Text = "";
			}
			else
			{
				// Non-table types carry no dependent key. The value list is usable only when the
				// field already has values, or when a new field is an enumeration.
				mDepKey = null;
				bool enable = (mField.Values != null);
				// Check if null because we may be creating a new field, but we initialize values list.
				if(mField.New && cb_Type.SelectedIndex == (int)Groups.EFieldType.eEnum) enable = true; // let this type have values list
				lv_Values.Enabled = enable;
				b_Add.Enabled = enable;
				b_Edit.Enabled = enable;
				b_Remove.Enabled = enable;
			}
			UpdateUI();
		}

        private void StartChecklist()
        {
            b_ChecklistEditor.Visible = true;
            b_ChecklistEditor.Enabled = true;
        }
        /// <summary>
        /// If the field has no key yet, this runs the save handler, which copies the controls into
        /// the field, sets OK and closes this form before the checklist editor opens for
        /// mField.Key.
        /// </summary>
        private void b_ChecklistEditor_Click(object sender, EventArgs e)
        {
            if (mField.Key == null)
            {
                // save to get key, then if user doesn't want it, they delete it
                b_Save_Click(this, null);
            }
            ChecklistEditor frm = new ChecklistEditor(mConnMgr, PrimaryKey.EOwner.eGroupField, mField.Key);
            frm.ShowDialog(this);
        }

        private void SelectCriteria()
		{
			// Save stays disabled if the picker is cancelled or returns no selection, and is
			// enabled again only after a valid criteria choice.
			b_Save.Enabled = false;
			CriteriaSys.GlobalCriteria crit = new CriteriaSys.GlobalCriteria(mConnMgr, "GROUPS", true);
			if(crit.ShowDialog(this) == DialogResult.Cancel)
				return;
			if(crit.Selection == null)
				return;
			mDepKey = crit.Selection;
			t_Name.Text = crit.SelectionName;
			t_DefString.Text = "";
			lv_Values.Enabled = false;
			b_Add.Enabled = false;
			b_Edit.Enabled = false;
			b_Remove.Enabled = false;
			b_Save.Enabled = true;
			UpdateUI();
		}

		private void lv_Values_DoubleClick(object sender, System.EventArgs e)
		{
			DoEdit();
		}

		private void b_Edit_Click(object sender, System.EventArgs e)
		{
			DoEdit();
		}
		/// <summary>
		/// Works on the single selected item in place and flags it Changed, so the change reaches
		/// mField.Values without replacing the object.
		/// </summary>
		private void DoEdit()
		{
			if(lv_Values.SelectedItems.Count == 0)
				return;
			PKListItem item = lv_Values.SelectedItems[0] as PKListItem;
			GetString dlg = new GetString(GetString.EButtonStyle.eOKCancel, "Edit Enumeration Value", "Enter the enumeration value", item.Text);
			if(dlg.ShowDialog(this) == DialogResult.Cancel)
				return;
			item.Text = dlg.String;
			item.Changed = true;
		}

		private void b_Add_Click(object sender, System.EventArgs e)
		{
			GetString dlg = new GetString(GetString.EButtonStyle.eOKCancel, "Edit Enumeration Value", "Enter the enumeration value", "");
			if(dlg.ShowDialog(this) == DialogResult.Cancel)
				return;
			PKListItem item = new PKListItem(dlg.String);
			lv_Values.Items.Add(item);
			// A field with no list gets one on its first added value.
			if(mField.Values == null)
			{
				mField.Values = new List<PKListItem>();
			}
			mField.Values.Add(item);
		}

		private void b_Remove_Click(object sender, System.EventArgs e)
		{
			if(lv_Values.SelectedItems.Count == 0)
				return;
			PKListItem item = lv_Values.SelectedItems[0] as PKListItem;
			DialogResult result =
				MessageBox.Show(this, "Are you sure you want to remove this value?", "Remove Value", 
								MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if(result == DialogResult.No)
				return;
			// The item is flagged Deleted and only removed from the view. It stays in
			// mField.Values so the flag reaches the field's list.
			item.Deleted = true;
			lv_Values.Items.Remove(item);
		}

		private void EditGroupField_FormClosed(object sender, FormClosedEventArgs e)
		{
			lv_Values.Items.Clear(); // kill all the items so they cannot affect subsequent instances of editgroupfield, which can occur if editing a template (create a new field then edit it).
		}
		#endregion

		#region Member Variables
		/// <summary>
		/// The field being edited. It is shared with the caller and changed in place.
		/// </summary>
		private Groups.Field mField;
		/// <summary>
		/// Passed on to the table query, the criteria picker and the checklist editor.
		/// </summary>
		private ConnMgr mConnMgr;
		/// <summary>
		/// The dependent key chosen in this dialog. It is copied into the field only on save.
		/// </summary>
		private PrimaryKey mDepKey;
		#endregion

		#region Form Variables
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox t_DefString;
		private System.Windows.Forms.RadioButton rb_DefYes;
		private System.Windows.Forms.RadioButton rb_DefNo;
		private System.Windows.Forms.DateTimePicker dt_DefDate;
		private System.Windows.Forms.DateTimePicker dt_DefTime;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.TextBox t_Name;
		private System.Windows.Forms.ComboBox cb_Type;
		private System.Windows.Forms.ListView lv_Values;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button b_Add;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.Button b_Remove;
		private Button b_ChecklistEditor;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion
	}
}
