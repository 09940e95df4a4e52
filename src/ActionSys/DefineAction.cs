/*
 * Edits one actions row under a trigger, along with the users (actions_usermap) and divisions
 * (actions_divmap) mapped to it. The chosen action drives a cascade: LoadItems fills the item list
 * for it and records mItemType, LoadFields fills the field list for the chosen item and records
 * mFieldType, and ShowValue enables only the value controls that fit that field. While the
 * constructor and LoadData fill the controls, mLoading keeps the combo events from restarting the
 * cascade, so LoadData runs each step itself between selecting stored values. DoSave writes the
 * row, then deletes and rewrites both maps from the checked entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace HQ.ActionSys
{
	/// <summary>
	/// Defines one action of a trigger (a row of actions): what the event server does for each row
	/// the trigger finds, which users are notified (actions_usermap) and for which divisions the
	/// action applies (actions_divmap). ActionProcessor reads it back as ActionDetail (the
	/// date values are ActionDetail.EDateRef/EDateOp/EDateUnit).
	/// </summary>
	public class DefineAction : System.Windows.Forms.Form
	{
		protected ConnMgr mConnMgr;
		protected PrimaryKey mTriggerKey;
		/// <summary>
		/// Null for a new action until DoSave stores the key that the save returns; ActionKey
		/// exposes it.
		/// </summary>
		protected PrimaryKey mActionKey;
		/// <summary>
		/// These are the owner types of the item and field lists, written to ItemType and FieldType
		/// when an item or field is chosen.
		/// </summary>
		private PrimaryKey.EOwner mItemType;
		private PrimaryKey.EOwner mFieldType;
		/// <summary>
		/// The type of the chosen group field, or eText when the chosen field is not a group field.
		/// </summary>
		private Groups.EFieldType mValueType;
		/// <summary>
		/// True while the constructor fills the controls, so the combo events don't rerun
		/// LoadItems, LoadFields or ShowValue.
		/// </summary>
		private bool mLoading;

		private System.ComponentModel.IContainer components = null;
		private Label label1;
		private TextBox t_Name;
		private Label label2;
		private ComboBox cb_Action;
		private CheckBox c_Active;
		private Label label3;
		private TextBox t_Ordinal;
		private Label label4;
		private ComboBox cb_Item;
		private Label label5;
		private ComboBox cb_Field;
		private Label label6;
		private TextBox t_Value;
		private CheckBox c_ValueBool;
		private ComboBox cb_ValueEnum;
		private GroupBox gb_Date;
		private ComboBox cb_DateRef;
		private ComboBox cb_DateOp;
		private NumericUpDown n_DateQty;
		private ComboBox cb_DateUnit;
		private Label label7;
		private CheckedListBox clb_Users;
		private Label label8;
		private CheckedListBox clb_Divisions;
		private Button b_Save;
		private Button b_Cancel;

		public DefineAction(ConnMgr inConnMgr, PrimaryKey inTriggerKey)
			: this(inConnMgr, inTriggerKey, null)
		{
		}

		public DefineAction(ConnMgr inConnMgr, PrimaryKey inTriggerKey, PrimaryKey inActionKey)
		{
			InitializeComponent();
			new DigitFilter(t_Ordinal);
			mConnMgr = inConnMgr;
			mTriggerKey = inTriggerKey;
			mActionKey = inActionKey;

			mLoading = true;
			// One entry is added per eActions value, in enum order, labelled by ActionSys.Action.
			foreach (ActionSys.eActions action in Enum.GetValues(typeof(ActionSys.eActions)))
			{
				PKListItem<ActionSys.eActions> item = new PKListItem<ActionSys.eActions>(ActionSys.Action(action), action);
				cb_Action.Items.Add(item);
			}
			// The position in each list is the byte stored in ValueDateRef, ValueDateOp and
			// ValueDateUnit; for example, Days, the default, is 1.
			cb_DateRef.Items.AddRange(new object[] { "Now", "Existing value" });
			cb_DateOp.Items.AddRange(new object[] { "Add", "Subtract" });
			cb_DateUnit.Items.AddRange(new object[] { "Hours", "Days", "Weeks", "Months", "Years" });
			LoadList(clb_Users, "SELECT PK_Index, FullName FROM users WHERE Active=@Active ORDER BY FullName", "users", "FullName");
			LoadList(clb_Divisions, "SELECT PK_Index, Name FROM divisions WHERE Active=@Active ORDER BY Name", "divisions", "Name");
			LoadData();
			mLoading = false;
			// This runs after mLoading is cleared, so the save button reflects the loaded name.
			UpdateUI();
		}

		/// <summary>
		/// Only active rows are listed. A user or division that is mapped to the action but no
		/// longer active therefore has no entry, is not checked, and is left out of the maps when
		/// the next save rewrites them.
		/// </summary>
		private void LoadList(CheckedListBox inList, string inSQL, string inTable, string inField)
		{
			Query q = new Query(mConnMgr, inSQL, inTable, false);
			q.AddInputParameter("@Active", true);
			DataTable dt = q.Run();
			q.Close();
			foreach (DataRow row in dt.Rows)
			{
				inList.Items.Add(new PKListItem(row, row[inField] as string));
			}
		}

		/// <summary>
		/// Checks every entry whose key equals a row's inField value; a row with no matching entry
		/// is skipped.
		/// </summary>
		private static void Check(CheckedListBox inList, DataTable inRows, string inField)
		{
			foreach (DataRow row in inRows.Rows)
			{
				PrimaryKey key = new PrimaryKey(row, inField, PrimaryKey.EOwner.eUnknown);
				for (int i = 0; i < inList.Items.Count; i++)
				{
					if (((PKListItem)inList.Items[i]).Key == key)
					{
						inList.SetItemChecked(i, true);
					}
				}
			}
		}

		/// <summary>
		/// Selects the first entry with inKey. A null or unmatched key leaves the current
		/// selection, which LoadItems and LoadFields have set to the first entry.
		/// </summary>
		private static void Select(ComboBox inBox, PrimaryKey inKey)
		{
			foreach (PKListItem item in inBox.Items)
			{
				if (item.Key == inKey)
				{
					inBox.SelectedItem = item;
					return;
				}
			}
		}

		//---------------------------------------------------------------------------
		// Loading
		//---------------------------------------------------------------------------
		private void LoadData()
		{
			// These are the defaults for a new action: the first action, active, ordinal 0, and
			// Now, Add, Days for the date rule.
			cb_Action.SelectedIndex = 0;
			c_Active.Checked = true;
			t_Ordinal.Text = "0";
			cb_DateRef.SelectedIndex = 0;
			cb_DateOp.SelectedIndex = 0;
			cb_DateUnit.SelectedIndex = 1;
			if (mActionKey == null)
			{
				LoadItems();
				return;
			}

			Query q = new Query(mConnMgr, "SELECT * FROM actions WHERE " + PrimaryKey.WhereClause, "actions", false);
			mActionKey.AddWhereParms(q);
			DataTable dt = q.Run();
			// When no row is found the defaults stay, and because mActionKey is kept, saving still
			// takes the UPDATE path.
			if (dt.Rows.Count == 0)
			{
				q.Close();
				LoadItems();
				return;
			}
			DataRow row = dt.Rows[0];
			t_Name.Text = row["Name"] as string;
			c_Active.Checked = Query.ExtractBool(row, "Active", true);
			t_Ordinal.Text = row.IsNull("Ordinal") ? "0" : row["Ordinal"].ToString();
			ActionSys.eActions action = (ActionSys.eActions)(int)row["Action"];
			foreach (PKListItem<ActionSys.eActions> item in cb_Action.Items)
			{
				if (item.Data == action)
				{
					cb_Action.SelectedItem = item;
				}
			}
			// The order matters. The items must be those of the stored action before the item is
			// selected, and the fields must be those of that item before the field is selected.
			// ShowValue must then enable the right controls before the values are put in.
			LoadItems();
			Select(cb_Item, row.IsNull("FK_ItemKey") ? null : new PrimaryKey(row, "FK_ItemKey", PrimaryKey.EOwner.eUnknown));
			LoadFields();
			Select(cb_Field, row.IsNull("FK_FieldKey") ? null : new PrimaryKey(row, "FK_FieldKey", PrimaryKey.EOwner.eUnknown));
			ShowValue();
			t_Value.Text = row["ValueText"] as string;
			c_ValueBool.Checked = Query.ExtractBool(row, "ValueBool", false);
			Select(cb_ValueEnum, row.IsNull("ValueEnum") ? null : new PrimaryKey(row, "ValueEnum", PrimaryKey.EOwner.eUnknown));
			// Each stored byte is capped at the last index, so an out-of-range value picks the
			// last entry: a stored unit of 7 selects Years.
			cb_DateRef.SelectedIndex = Math.Min((byte)row["ValueDateRef"], cb_DateRef.Items.Count - 1);
			cb_DateOp.SelectedIndex = Math.Min((byte)row["ValueDateOp"], cb_DateOp.Items.Count - 1);
			cb_DateUnit.SelectedIndex = Math.Min((byte)row["ValueDateUnit"], cb_DateUnit.Items.Count - 1);
			// The stored quantity goes straight into the control, whose range of 0 to 255 matches
			// the byte.
			n_DateQty.Value = (byte)row["ValueDateQty"];

			q.Reset("SELECT FK_Users FROM actions_usermap WHERE FK_Actions=@FK_Actions");
			q.AddInputParameter("@FK_Actions", mActionKey);
			Check(clb_Users, q.Run(), "FK_Users");
			q.Reset("SELECT FK_Divisions FROM actions_divmap WHERE FK_Actions=@FK_Actions");
			q.AddInputParameter("@FK_Actions", mActionKey);
			Check(clb_Divisions, q.Run(), "FK_Divisions");
			q.Close();
		}

		private ActionSys.eActions Action
		{
			get { return ((PKListItem<ActionSys.eActions>)cb_Action.SelectedItem).Data; }
		}

		/// <summary>
		/// The item an action works on: a group, a checklist item, an authorization type or a
		/// deduction type.
		/// </summary>
		private void LoadItems()
		{
			// Each handled action picks the table of its items and records mItemType; other
			// actions get eUnknown and an empty, disabled list. Only rows with Deprecated set to
			// false are listed. The first item is selected when there is one, and the fields are
			// always reloaded for it.
			cb_Item.Items.Clear();
			string sql = null, table = null, field = null;
			switch (Action)
			{
				case ActionSys.eActions.eAddToGroup:
				case ActionSys.eActions.eRemoveFromGroup:
				case ActionSys.eActions.eUpdateGroup:
					mItemType = PrimaryKey.EOwner.eGroup;
					sql = "SELECT PK_Index, Name FROM empgroups WHERE Deprecated=@Deprecated ORDER BY Name";
					table = "empgroups";
					field = "Name";
					break;
				case ActionSys.eActions.eUpdateChecklist:
					mItemType = PrimaryKey.EOwner.eChecklistItem;
					sql = "SELECT PK_Index, Title FROM chk_items WHERE Deprecated=@Deprecated ORDER BY Title";
					table = "chk_items";
					field = "Title";
					break;
				case ActionSys.eActions.eDenyAuthorization:
				case ActionSys.eActions.eSuspendAuthorization:
				case ActionSys.eActions.eGrantAuthorization:
					mItemType = PrimaryKey.EOwner.eAuthorization;
					sql = "SELECT PK_Index, Descr FROM authtypes WHERE Deprecated=@Deprecated ORDER BY Descr";
					table = "authtypes";
					field = "Descr";
					break;
				case ActionSys.eActions.eCreateDeduction:
					mItemType = PrimaryKey.EOwner.eDeductionType;
					sql = "SELECT PK_Index, Name FROM deductiontypes WHERE Deprecated=@Deprecated ORDER BY Name";
					table = "deductiontypes";
					field = "Name";
					break;
				default:
					mItemType = PrimaryKey.EOwner.eUnknown;
					break;
			}
			if (sql != null)
			{
				Query q = new Query(mConnMgr, sql, table, false);
				q.AddInputParameter("@Deprecated", false);
				DataTable dt = q.Run();
				q.Close();
				foreach (DataRow row in dt.Rows)
				{
					cb_Item.Items.Add(new PKListItem(row, row[field] as string));
				}
			}
			cb_Item.Enabled = cb_Item.Items.Count > 0;
			if (cb_Item.Enabled)
			{
				cb_Item.SelectedIndex = 0;
			}
			LoadFields();
		}

		/// <summary>
		/// A group action may set one custom field of the group; a checklist action sets the
		/// item's value; a deduction takes its amount from the value or from the equipment costs.
		/// </summary>
		private void LoadFields()
		{
			// mFieldType is eGroupField only for the add-to-group and update-group actions, so
			// every other action saves FieldType as eUnknown even when a field is chosen.
			cb_Field.Items.Clear();
			mFieldType = PrimaryKey.EOwner.eUnknown;
			PKListItem item = cb_Item.SelectedItem as PKListItem;
			switch (Action)
			{
				case ActionSys.eActions.eAddToGroup:
				case ActionSys.eActions.eUpdateGroup:
					mFieldType = PrimaryKey.EOwner.eGroupField;
					// This first entry has a null key, which ShowValue and DoSave treat as no
					// field.
					cb_Field.Items.Add(new PKListItem<Groups.EFieldType>((PrimaryKey)null, "<No Field>"));
					if (item != null)
					{
						// The group's own fields are listed in their Ordinal order, each carrying
						// its type in Data for ShowValue.
						Query q = new Query(mConnMgr, "SELECT PK_Index, Name, Type FROM empgroupfields WHERE FK_Groups=@FK_Groups ORDER BY Ordinal", "empgroupfields", false);
						q.AddInputParameter("@FK_Groups", item.Key);
						DataTable dt = q.Run();
						q.Close();
						foreach (DataRow row in dt.Rows)
						{
							PKListItem<Groups.EFieldType> field = new PKListItem<Groups.EFieldType>(row, row["Name"] as string);
							field.Data = (Groups.EFieldType)(int)row["Type"];
							cb_Field.Items.Add(field);
						}
					}
					break;
				case ActionSys.eActions.eUpdateChecklist:
					foreach (CheckListControl.EValue value in Enum.GetValues(typeof(CheckListControl.EValue)))
					{
						// One entry is added per CheckListControl.EValue, keyed by the value and
						// labelled with its name minus the first character.
						cb_Field.Items.Add(new PKListItem<Groups.EFieldType>(new PrimaryKey((long)value), value.ToString().Substring(1)));
					}
					break;
				case ActionSys.eActions.eCreateDeduction:
					// For a deduction, the null-keyed Amount entry takes its sum from t_Value,
					// while the entry keyed 1 takes equipment costs instead.
					cb_Field.Items.Add(new PKListItem<Groups.EFieldType>((PrimaryKey)null, "Amount"));
					cb_Field.Items.Add(new PKListItem<Groups.EFieldType>(new PrimaryKey(1L), "Equipment costs"));
					break;
			}
			cb_Field.Enabled = cb_Field.Items.Count > 0;
			if (cb_Field.Enabled)
			{
				cb_Field.SelectedIndex = 0;
			}
			ShowValue();
		}

		private void ShowValue()
		{
			PKListItem<Groups.EFieldType> field = cb_Field.SelectedItem as PKListItem<Groups.EFieldType>;
			// Only a group field with a key counts; <No Field> and the checklist and deduction
			// entries do not.
			bool groupField = mFieldType == PrimaryKey.EOwner.eGroupField && field != null && field.Key != null;
			mValueType = groupField ? field.Data : Groups.EFieldType.eText;

			// t_Value is enabled for text and document group fields, and for the deduction's
			// Amount entry, whose key is null. Equipment costs, keyed 1, leaves it disabled.
			t_Value.Enabled = (groupField && (mValueType == Groups.EFieldType.eText || mValueType == Groups.EFieldType.eDocument))
				|| (Action == ActionSys.eActions.eCreateDeduction && field != null && field.Key == null);
			c_ValueBool.Enabled = groupField && mValueType == Groups.EFieldType.eBoolean;
			gb_Date.Enabled = groupField && (mValueType == Groups.EFieldType.eDate || mValueType == Groups.EFieldType.eDateTime);
			// The enum list is cleared on every call, so an enum field never shows another field's
			// values; the new values start unselected.
			cb_ValueEnum.Items.Clear();
			cb_ValueEnum.Enabled = groupField && mValueType == Groups.EFieldType.eEnum;
			if (cb_ValueEnum.Enabled)
			{
				Query q = new Query(mConnMgr, "SELECT PK_Index, Value FROM empgroupenum WHERE FK_EmpGroupFields=@FK_EmpGroupFields ORDER BY Value", "empgroupenum", false);
				q.AddInputParameter("@FK_EmpGroupFields", field.Key);
				DataTable dt = q.Run();
				q.Close();
				foreach (DataRow row in dt.Rows)
				{
					cb_ValueEnum.Items.Add(new PKListItem(row, row["Value"] as string));
				}
			}
		}

		private void UpdateUI()
		{
			// Saving needs a non-blank name and a trigger key; t_Name's TextChanged event reruns
			// this check.
			b_Save.Enabled = t_Name.Text.Trim().Length > 0 && mTriggerKey != null;
		}

		//---------------------------------------------------------------------------
		// Saving
		//---------------------------------------------------------------------------
		private void DoSave()
		{
			PKListItem item = cb_Item.SelectedItem as PKListItem;
			PKListItem field = cb_Field.SelectedItem as PKListItem;
			PKListItem enumValue = cb_ValueEnum.SelectedItem as PKListItem;

			// FK_Triggers is written only on insert, so an existing action stays with its trigger.
			string sql = mActionKey == null ? "INSERT actions SET FK_Triggers=@FK_Triggers, " : "UPDATE actions SET ";
			sql += "Name=@Name, Action=@Action, Active=@Active, Ordinal=@Ordinal, FK_ItemKey=@FK_ItemKey, ItemType=@ItemType,"
				+ " FK_FieldKey=@FK_FieldKey, FieldType=@FieldType, ValueBool=@ValueBool, ValueText=@ValueText, ValueEnum=@ValueEnum,"
				+ " ValueDateOp=@ValueDateOp, ValueDateQty=@ValueDateQty, ValueDateUnit=@ValueDateUnit, ValueDateRef=@ValueDateRef";
			if (mActionKey != null)
			{
				sql += " WHERE " + PrimaryKey.WhereClause;
			}
			NonQuery q = new NonQuery(mConnMgr, sql);
			if (mActionKey == null)
			{
				q.AddInputParameter("@FK_Triggers", mTriggerKey);
			}
			else
			{
				mActionKey.AddWhereParms(q);
			}
			q.AddInputParameter("@Name", t_Name.Text.Trim());
			q.AddInputParameter("@Action", (int)Action);
			q.AddInputParameter("@Active", c_Active.Checked);
			// An empty ordinal is saved as 0.
			q.AddInputParameter("@Ordinal", t_Ordinal.Text.Length == 0 ? 0 : int.Parse(t_Ordinal.Text));
			q.AddInputParameter("@FK_ItemKey", item?.Key);
			q.AddInputParameter("@ItemType", (int)(item == null ? PrimaryKey.EOwner.eUnknown : mItemType));
			q.AddInputParameter("@FK_FieldKey", field?.Key);
			q.AddInputParameter("@FieldType", (int)(field?.Key == null ? PrimaryKey.EOwner.eUnknown : mFieldType));
			// Disabled value controls save false or null, so values left over from another field
			// type aren't stored. The date parts are always saved from their lists, even when
			// gb_Date is disabled.
			q.AddInputParameter("@ValueBool", c_ValueBool.Enabled && c_ValueBool.Checked);
			q.AddInputParameter("@ValueText", t_Value.Enabled ? t_Value.Text : null);
			q.AddInputParameter("@ValueEnum", cb_ValueEnum.Enabled ? enumValue?.Key : null);
			q.AddInputParameter("@ValueDateOp", (byte)cb_DateOp.SelectedIndex);
			q.AddInputParameter("@ValueDateQty", (byte)n_DateQty.Value);
			q.AddInputParameter("@ValueDateUnit", (byte)cb_DateUnit.SelectedIndex);
			q.AddInputParameter("@ValueDateRef", (byte)cb_DateRef.SelectedIndex);
			// mActionKey becomes what Run returns, so the maps below and ActionKey use the saved
			// row's key.
			mActionKey = q.Run(mActionKey);

			// Each map is emptied, then one row is inserted per checked entry; with nothing
			// checked, the map stays empty.
			q.Reset("DELETE FROM actions_usermap WHERE FK_Actions=@FK_Actions");
			q.AddInputParameter("@FK_Actions", mActionKey);
			q.Exec();
			foreach (PKListItem user in clb_Users.CheckedItems)
			{
				q.Reset("INSERT actions_usermap SET FK_Actions=@FK_Actions, FK_Users=@FK_Users");
				q.AddInputParameter("@FK_Actions", mActionKey);
				q.AddInputParameter("@FK_Users", user.Key);
				q.Run();
			}
			q.Reset("DELETE FROM actions_divmap WHERE FK_Actions=@FK_Actions");
			q.AddInputParameter("@FK_Actions", mActionKey);
			q.Exec();
			foreach (PKListItem div in clb_Divisions.CheckedItems)
			{
				q.Reset("INSERT actions_divmap SET FK_Actions=@FK_Actions, FK_Divisions=@FK_Divisions");
				q.AddInputParameter("@FK_Actions", mActionKey);
				q.AddInputParameter("@FK_Divisions", div.Key);
				q.Run();
			}
			q.Close();
		}

		public PrimaryKey ActionKey
		{
			get { return mActionKey; }
		}

		//---------------------------------------------------------------------------
		// Events
		//---------------------------------------------------------------------------
		private void cb_Action_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!mLoading)
			{
				LoadItems();
			}
		}

		private void cb_Item_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!mLoading)
			{
				LoadFields();
			}
		}

		private void cb_Field_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!mLoading)
			{
				ShowValue();
			}
		}

		private void t_Name_TextChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			// The row and maps are written before the dialog closes with OK, after which the
			// caller can read ActionKey.
			DoSave();
			DialogResult = DialogResult.OK;
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Text, sizes and positions come from the form's resources. n_DateQty's maximum of 255
		/// keeps the byte cast in DoSave in range, and its minimum stays at the control's default
		/// of 0.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineAction));
			this.label1 = new System.Windows.Forms.Label();
			this.t_Name = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cb_Action = new System.Windows.Forms.ComboBox();
			this.c_Active = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.t_Ordinal = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cb_Item = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cb_Field = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.t_Value = new System.Windows.Forms.TextBox();
			this.c_ValueBool = new System.Windows.Forms.CheckBox();
			this.cb_ValueEnum = new System.Windows.Forms.ComboBox();
			this.gb_Date = new System.Windows.Forms.GroupBox();
			this.cb_DateRef = new System.Windows.Forms.ComboBox();
			this.cb_DateOp = new System.Windows.Forms.ComboBox();
			this.n_DateQty = new System.Windows.Forms.NumericUpDown();
			this.cb_DateUnit = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.clb_Users = new System.Windows.Forms.CheckedListBox();
			this.label8 = new System.Windows.Forms.Label();
			this.clb_Divisions = new System.Windows.Forms.CheckedListBox();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.gb_Date.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.n_DateQty)).BeginInit();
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
			this.t_Name.TextChanged += new System.EventHandler(this.t_Name_TextChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cb_Action
			// 
			resources.ApplyResources(this.cb_Action, "cb_Action");
			this.cb_Action.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Action.Name = "cb_Action";
			this.cb_Action.SelectedIndexChanged += new System.EventHandler(this.cb_Action_SelectedIndexChanged);
			// 
			// c_Active
			// 
			resources.ApplyResources(this.c_Active, "c_Active");
			this.c_Active.Name = "c_Active";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// t_Ordinal
			// 
			resources.ApplyResources(this.t_Ordinal, "t_Ordinal");
			this.t_Ordinal.Name = "t_Ordinal";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// cb_Item
			// 
			resources.ApplyResources(this.cb_Item, "cb_Item");
			this.cb_Item.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Item.Name = "cb_Item";
			this.cb_Item.SelectedIndexChanged += new System.EventHandler(this.cb_Item_SelectedIndexChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// cb_Field
			// 
			resources.ApplyResources(this.cb_Field, "cb_Field");
			this.cb_Field.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Field.Name = "cb_Field";
			this.cb_Field.SelectedIndexChanged += new System.EventHandler(this.cb_Field_SelectedIndexChanged);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// t_Value
			// 
			resources.ApplyResources(this.t_Value, "t_Value");
			this.t_Value.Name = "t_Value";
			// 
			// c_ValueBool
			// 
			resources.ApplyResources(this.c_ValueBool, "c_ValueBool");
			this.c_ValueBool.Name = "c_ValueBool";
			// 
			// cb_ValueEnum
			// 
			resources.ApplyResources(this.cb_ValueEnum, "cb_ValueEnum");
			this.cb_ValueEnum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_ValueEnum.Name = "cb_ValueEnum";
			// 
			// gb_Date
			// 
			resources.ApplyResources(this.gb_Date, "gb_Date");
			this.gb_Date.Controls.Add(this.cb_DateRef);
			this.gb_Date.Controls.Add(this.cb_DateOp);
			this.gb_Date.Controls.Add(this.n_DateQty);
			this.gb_Date.Controls.Add(this.cb_DateUnit);
			this.gb_Date.Name = "gb_Date";
			this.gb_Date.TabStop = false;
			// 
			// cb_DateRef
			// 
			resources.ApplyResources(this.cb_DateRef, "cb_DateRef");
			this.cb_DateRef.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_DateRef.Name = "cb_DateRef";
			// 
			// cb_DateOp
			// 
			resources.ApplyResources(this.cb_DateOp, "cb_DateOp");
			this.cb_DateOp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_DateOp.Name = "cb_DateOp";
			// 
			// n_DateQty
			// 
			resources.ApplyResources(this.n_DateQty, "n_DateQty");
			this.n_DateQty.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
			this.n_DateQty.Name = "n_DateQty";
			// 
			// cb_DateUnit
			// 
			resources.ApplyResources(this.cb_DateUnit, "cb_DateUnit");
			this.cb_DateUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_DateUnit.Name = "cb_DateUnit";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// clb_Users
			// 
			resources.ApplyResources(this.clb_Users, "clb_Users");
			this.clb_Users.CheckOnClick = true;
			this.clb_Users.Name = "clb_Users";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// clb_Divisions
			// 
			resources.ApplyResources(this.clb_Divisions, "clb_Divisions");
			this.clb_Divisions.CheckOnClick = true;
			this.clb_Divisions.Name = "clb_Divisions";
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
			// DefineAction
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.b_Cancel;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.t_Name);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cb_Action);
			this.Controls.Add(this.c_Active);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.t_Ordinal);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.cb_Item);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.cb_Field);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.t_Value);
			this.Controls.Add(this.c_ValueBool);
			this.Controls.Add(this.cb_ValueEnum);
			this.Controls.Add(this.gb_Date);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.clb_Users);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.clb_Divisions);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.b_Cancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DefineAction";
			this.Text = "Define Action";
			this.gb_Date.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.n_DateQty)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
