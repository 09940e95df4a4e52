/*
 * A Windows Forms dialog that lists fringe type rows from the empfringetypes table and edits
 * fringe groups. It runs in one of two modes. Base mode comes from the public constructor: it
 * shows the rows that have no FringeGroup and is read-only. Group mode comes from the private
 * constructor: it shows one group's children and edits the group's own row. LoadData reloads the
 * list for the current mode after any nested EditFringe or DefineFringe dialog closes with a
 * result other than Cancel.
 */
namespace HQ {

	public class DefineFringe : System.Windows.Forms.Form {

		private HQ.ConnMgr mConnMgr;
		/// <summary>
		/// True only when the public constructor is used. It makes LoadData call LoadBaseFringe and
		/// makes DoSave return true without writing anything.
		/// </summary>
		private bool mUseBaseGroup;
		/// <summary>
		/// Stays null in base mode and for a new group until DoSave inserts the row and stores the
		/// key that command.Run returns.
		/// </summary>
		private HQ.PrimaryKey mGroupKey = null;
		/// <summary>
		/// Written to the FringeGroup column on save.
		/// </summary>
		private HQ.PrimaryKey mParentGroupKey = null;
		/// <summary>
		/// Bitmask used both to filter the base list and to seed the apply checkboxes. It is also
		/// passed on to every nested dialog.
		/// </summary>
		private HQ.EmpFringe.EFringeSystem mGroupSystem = EmpFringe.EFringeSystem.eUniversal;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox t_GroupName;
		private System.Windows.Forms.CheckBox c_ApplyApps;
		private System.Windows.Forms.CheckBox c_ApplyEmps;
		private System.Windows.Forms.CheckBox c_ApplyClients;
		private System.Windows.Forms.CheckBox c_ApplyContacts;
		private System.Windows.Forms.ListView lv_Items;
		private System.Windows.Forms.ColumnHeader ch_Name;
		private System.Windows.Forms.ColumnHeader ch_Type;
		private System.Windows.Forms.ColumnHeader ch_Application;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.CheckBox c_ShowAll;
		private System.Windows.Forms.Button b_NewItem;
		private System.Windows.Forms.Button b_NewGroup;
		private System.Windows.Forms.Button b_Edit;
		private System.Windows.Forms.CheckBox c_Deprecated;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public DefineFringe(ConnMgr inConnMgr, PrimaryKey inParentGroupKey, EmpFringe.EFringeSystem inSystem) {
			InitializeComponent();
			StringSorter sorter = new StringSorter(lv_Items, 0, true);

			mConnMgr = inConnMgr;
			mUseBaseGroup = true;
			mGroupKey = null;
			mParentGroupKey = inParentGroupKey;
			mGroupSystem = inSystem;
			if(inSystem != EmpFringe.EFringeSystem.eUniversal) {
				// Apply is called with false here, so the checkboxes are only set and none are
				// disabled. LoadBaseFringe disables all of them right after.
				Apply(inSystem, false);
				}

			LoadBaseFringe();
			}

		private void LoadBaseFringe() {
			string sql = "SELECT * FROM empfringetypes WHERE FringeGroup IS NULL";
			if(!c_ShowAll.Checked) {
				sql += " AND Deprecated=0";
			}
			if(mGroupSystem != EmpFringe.EFringeSystem.eUniversal) {
				// A row matches when it shares at least one system bit with mGroupSystem. For
				// example, a row flagged eApplicant|eClient appears when mGroupSystem is eClient.
				sql += " AND (FringeSystem & @FringeSystem)<>0";
				}
			Query query = new Query(mConnMgr, sql, "empfringetypes", false);
			if(mGroupSystem != EmpFringe.EFringeSystem.eUniversal) {
				query.AddInputParameter("@FringeSystem", (int)mGroupSystem);
				}
			System.Data.DataTable dt = query.Run();
			query.Close();

			LoadFringe(dt);

			// Base mode is view-only: Save is off and the Cancel button is relabelled as Close.
			b_Save.Enabled = false;
			b_Cancel.Text = "Close";
			c_Deprecated.Enabled = false;
			t_GroupName.Enabled = false;
			c_ApplyApps.Enabled = false;
			c_ApplyEmps.Enabled = false;
			c_ApplyClients.Enabled = false;
			c_ApplyContacts.Enabled = false;
		}

		private DefineFringe(ConnMgr inConnMgr, PrimaryKey inGroupKey, EmpFringe.EFringeSystem inSystem, string inDefaultName) {
			InitializeComponent();
			StringSorter sorter = new StringSorter(lv_Items, 0, true);

			// A null name leaves the designer text alone. Any loaded group's Descr later replaces
			// whatever is set here.
			if(inDefaultName != null) {
				t_GroupName.Text = inDefaultName;
			}

			mConnMgr = inConnMgr;
			mGroupKey = inGroupKey;
			mGroupSystem = inSystem;

			Apply(inSystem, true);
			// When inGroupKey is null (a new group), LoadFringe returns at once and the form
			// starts empty until the first save.
			LoadFringe();
		}

		private void LoadData() {
			if(mUseBaseGroup) {
				LoadBaseFringe();
				}
			else {
				LoadFringe();
				}
			}

		private void LoadFringe() {
			if(mGroupKey == null) {
				return;
				}

			// The first query fills the list with the group's children. The same Query object is
			// then reset to read the group's own row.
			string sql = "SELECT * FROM empfringetypes WHERE FringeGroup=@FringeGroup";
			if(!c_ShowAll.Checked) {
				sql += " AND Deprecated=0";
				}
			Query query = new Query(mConnMgr, sql, "empfringetypes", false);
			query.AddInputParameter("@FringeGroup", mGroupKey);
			System.Data.DataTable dt = query.Run();
			LoadFringe(dt);

			sql = "SELECT Descr, FringeSystem, FringeGroup, Deprecated FROM empfringetypes WHERE " + PrimaryKey.WhereClause;
			query.Reset(sql);
			mGroupKey.AddWhereParms(query);
			dt = query.Run();
			query.Close();
			if(dt.Rows.Count == 0) {
				return;
				}
			System.Data.DataRow dr = dt.Rows[0];

			t_GroupName.Text = dr["Descr"] as string;
			// The parent key is only replaced when the row has one, so a null FringeGroup keeps
			// the existing value.
			if(!dr.IsNull("FringeGroup")) {
				mParentGroupKey = new PrimaryKey(dr, "FringeGroup", PrimaryKey.EOwner.eUnknown);
				}
			c_Deprecated.Checked = Query.ExtractBool(dr, "Deprecated", false);
			// FringeSystem is unboxed as byte before the enum cast, so the column must come back
			// as a byte or the unboxing throws.
			mGroupSystem = (EmpFringe.EFringeSystem)(byte)dr["FringeSystem"];
			Apply(mGroupSystem, false);
			}

		private void Apply(EmpFringe.EFringeSystem inSystem, bool inDisableOthers) {
			c_ApplyApps.Checked = (inSystem & EmpFringe.EFringeSystem.eApplicant) != 0;
			c_ApplyEmps.Checked = (inSystem & EmpFringe.EFringeSystem.eEmployee) != 0;
			c_ApplyClients.Checked = (inSystem & EmpFringe.EFringeSystem.eClient) != 0;
			c_ApplyContacts.Checked = (inSystem & EmpFringe.EFringeSystem.eContact) != 0;
			// When restricting, each unchecked system becomes disabled and the user can only clear
			// flags, never add them. For example, eApplicant|eEmployee leaves Apps and Emps
			// checked and enabled, and Clients and Contacts unchecked and disabled.
			if(inDisableOthers && inSystem != EmpFringe.EFringeSystem.eUniversal) {
				c_ApplyApps.Enabled = c_ApplyApps.Checked;
				c_ApplyEmps.Enabled = c_ApplyEmps.Checked;
				c_ApplyClients.Enabled = c_ApplyClients.Checked;
				c_ApplyContacts.Enabled = c_ApplyContacts.Checked;
				}
			}

		private void LoadFringe(System.Data.DataTable dt) {
			lv_Items.Items.Clear();
			foreach(System.Data.DataRow dr in dt.Rows) {
				string[] row = new string[] {
													 dr["Descr"] as string,
													 EmpFringe.FringeTypes((EmpFringe.EFringeTypes)(int)dr["FringeType"]),
													 EmpFringe.AppliesTo((EmpFringe.EFringeSystem)(byte)dr["FringeSystem"])
												 };
				// Data keeps the fringe type so DoEditItem can tell group rows from plain items.
				HQ.PKListItem<EmpFringe.EFringeTypes> item = new PKListItem<EmpFringe.EFringeTypes>(dr, row);
				item.Data = (EmpFringe.EFringeTypes)(int)dr["FringeType"];
				lv_Items.Items.Add(item);
				// The deprecated gray is checked first, so a deprecated group gets gray text and
				// no cyan background.
				if(Query.ExtractBool(dr, "Deprecated", false)) {
					item.ForeColor = System.Drawing.Color.Gray;
					}
				else if(item.Data == EmpFringe.EFringeTypes.eFringeGroup) {
					item.BackColor = System.Drawing.Color.LightCyan;
					}
				}
			}

		#region GUI Events

		private void b_NewItem_Click(object sender, System.EventArgs e) {
			// An unsaved group is saved first so the nested dialog gets a key. In base mode DoSave
			// returns true without saving, so a null key is passed on.
			if(mGroupKey == null) {
				if(!DoSave()) {
					return;
					}
				}	// if

			EditFringe dialog = new EditFringe(mConnMgr, mGroupKey, mGroupSystem, null);
			if(dialog.ShowDialog(this) == DialogResult.Cancel) {
				return;
				}	// if
			LoadData();
		}

		private void b_NewGroup_Click(object sender, System.EventArgs e) {
			// Same save-first rule as b_NewItem_Click: mGroupKey is set by DoSave when the group
			// has not been saved yet.
			if(mGroupKey == null) {
				if(!DoSave()) {
					return;
					}	// if
				}	// if

			DefineFringe dialog = new DefineFringe(mConnMgr, mGroupKey, mGroupSystem, null);
			if(dialog.ShowDialog(this) == DialogResult.Cancel) {
				return;
				}	// if
			LoadData();
		}

		private void b_Edit_Click(object sender, System.EventArgs e) {
			DoEditItem();
		}

		private void lv_Items_DoubleClick(object sender, System.EventArgs e) {
			DoEditItem();
			}

		private void DoEditItem() {
			if(lv_Items.SelectedItems.Count == 0) {
				return;
			}	// if

			HQ.PKListItem<EmpFringe.EFringeTypes> item = (lv_Items.SelectedItems[0] as HQ.PKListItem<EmpFringe.EFringeTypes>);
			// Group rows open a nested DefineFringe in group mode. The empty default name is
			// overwritten by the loaded Descr.
			if(item.Data == EmpFringe.EFringeTypes.eFringeGroup) {
				DefineFringe dialog = new DefineFringe(mConnMgr, item.Key, mGroupSystem, "");
				if(dialog.ShowDialog(this) == DialogResult.Cancel) {
					return;
				}	// if
				}
			else {
				EditFringe dialog = new EditFringe(mConnMgr, item.Key, mGroupSystem);
				if(dialog.ShowDialog(this) == DialogResult.Cancel) {
					return;
				}	// if
				}
			LoadData();
		}

		private void b_Save_Click(object sender, System.EventArgs e) {
			if(!DoSave()) {
				return;
				}	// if

			// return dialog result as ok
			DialogResult = DialogResult.OK;
			// close the dialog
			Close();
		}

		private bool DoSave() {
			if(mUseBaseGroup) {
				return true;
				}

			// The apply checkboxes are folded into one bitmask. For example, Emps and Contacts
			// checked gives eUniversal|eEmployee|eContact.
			HQ.EmpFringe.EFringeSystem system = EmpFringe.EFringeSystem.eUniversal;
			if(c_ApplyApps.Checked)		system |= EmpFringe.EFringeSystem.eApplicant;
			if(c_ApplyEmps.Checked)		system |= EmpFringe.EFringeSystem.eEmployee;
			if(c_ApplyClients.Checked)	system |= EmpFringe.EFringeSystem.eClient;
			if(c_ApplyContacts.Checked)	system |= EmpFringe.EFringeSystem.eContact;

			// A null mGroupKey means the row does not exist yet, so the statement is an INSERT.
			// Otherwise it is an UPDATE limited by the key's where clause.
			string sql = (mGroupKey == null) ? "INSERT " : "UPDATE ";
			sql += "empfringetypes SET Descr=@Descr, Deprecated=@Deprecated, FringeGroup=@FringeGroup, FringeSystem=@FringeSystem,FringeType=@FringeType, HelpText=@HelpText";
			if(mGroupKey != null) {
				sql = sql + " WHERE " + HQ.PrimaryKey.WhereClause;
				}

			HQ.NonQuery command = new NonQuery(mConnMgr, sql);
			if(mGroupKey != null) {
				mGroupKey.AddWhereParms(command);
				}
			command.AddInputParameter("@Descr", t_GroupName.Text);
			command.AddInputParameter("@Deprecated", c_Deprecated.Checked);
			command.AddInputParameter("@FringeGroup", mParentGroupKey);
			command.AddInputParameter("@FringeSystem", (int)system);
			// Every row saved here gets type code 90.
			command.AddInputParameter("@FringeType", 90);
			command.AddInputParameter("@HelpText", (PrimaryKey)null);
			// Storing the returned key turns later saves from this form into UPDATEs of the same
			// row.
			mGroupKey = command.Run(mGroupKey);
			command.Close();

			return true;
			}

		/// <summary>
		/// Toggling this checkbox adds or removes the Deprecated=0 filter in either loader.
		/// </summary>
		private void c_ShowAll_CheckedChanged(object sender, System.EventArgs e) {
			LoadData();
		}
		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Disposes designer components before the base form.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. b_Cancel returns DialogResult.Cancel and is the form's CancelButton,
		/// and b_Save is the AcceptButton, so Enter runs b_Save_Click.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineFringe));
			this.label1 = new System.Windows.Forms.Label();
			this.t_GroupName = new System.Windows.Forms.TextBox();
			this.c_ApplyApps = new System.Windows.Forms.CheckBox();
			this.c_ApplyEmps = new System.Windows.Forms.CheckBox();
			this.c_ApplyClients = new System.Windows.Forms.CheckBox();
			this.c_ApplyContacts = new System.Windows.Forms.CheckBox();
			this.lv_Items = new System.Windows.Forms.ListView();
			this.ch_Name = new System.Windows.Forms.ColumnHeader();
			this.ch_Type = new System.Windows.Forms.ColumnHeader();
			this.ch_Application = new System.Windows.Forms.ColumnHeader();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.c_ShowAll = new System.Windows.Forms.CheckBox();
			this.b_NewItem = new System.Windows.Forms.Button();
			this.b_NewGroup = new System.Windows.Forms.Button();
			this.b_Edit = new System.Windows.Forms.Button();
			this.c_Deprecated = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// t_GroupName
			// 
			resources.ApplyResources(this.t_GroupName, "t_GroupName");
			this.t_GroupName.Name = "t_GroupName";
			// 
			// c_ApplyApps
			// 
			resources.ApplyResources(this.c_ApplyApps, "c_ApplyApps");
			this.c_ApplyApps.Name = "c_ApplyApps";
			this.c_ApplyApps.UseVisualStyleBackColor = true;
			// 
			// c_ApplyEmps
			// 
			resources.ApplyResources(this.c_ApplyEmps, "c_ApplyEmps");
			this.c_ApplyEmps.Name = "c_ApplyEmps";
			this.c_ApplyEmps.UseVisualStyleBackColor = true;
			// 
			// c_ApplyClients
			// 
			resources.ApplyResources(this.c_ApplyClients, "c_ApplyClients");
			this.c_ApplyClients.Name = "c_ApplyClients";
			this.c_ApplyClients.UseVisualStyleBackColor = true;
			// 
			// c_ApplyContacts
			// 
			resources.ApplyResources(this.c_ApplyContacts, "c_ApplyContacts");
			this.c_ApplyContacts.Name = "c_ApplyContacts";
			this.c_ApplyContacts.UseVisualStyleBackColor = true;
			// 
			// lv_Items
			// 
			resources.ApplyResources(this.lv_Items, "lv_Items");
			this.lv_Items.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ch_Name,
            this.ch_Type,
            this.ch_Application});
			this.lv_Items.FullRowSelect = true;
			this.lv_Items.Name = "lv_Items";
			this.lv_Items.UseCompatibleStateImageBehavior = false;
			this.lv_Items.View = System.Windows.Forms.View.Details;
			this.lv_Items.DoubleClick += new System.EventHandler(this.lv_Items_DoubleClick);
			// 
			// ch_Name
			// 
			resources.ApplyResources(this.ch_Name, "ch_Name");
			// 
			// ch_Type
			// 
			resources.ApplyResources(this.ch_Type, "ch_Type");
			// 
			// ch_Application
			// 
			resources.ApplyResources(this.ch_Application, "ch_Application");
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
			// c_ShowAll
			// 
			resources.ApplyResources(this.c_ShowAll, "c_ShowAll");
			this.c_ShowAll.Name = "c_ShowAll";
			this.c_ShowAll.UseVisualStyleBackColor = true;
			this.c_ShowAll.CheckedChanged += new System.EventHandler(this.c_ShowAll_CheckedChanged);
			// 
			// b_NewItem
			// 
			resources.ApplyResources(this.b_NewItem, "b_NewItem");
			this.b_NewItem.Name = "b_NewItem";
			this.b_NewItem.UseVisualStyleBackColor = true;
			this.b_NewItem.Click += new System.EventHandler(this.b_NewItem_Click);
			// 
			// b_NewGroup
			// 
			resources.ApplyResources(this.b_NewGroup, "b_NewGroup");
			this.b_NewGroup.Name = "b_NewGroup";
			this.b_NewGroup.UseVisualStyleBackColor = true;
			this.b_NewGroup.Click += new System.EventHandler(this.b_NewGroup_Click);
			// 
			// b_Edit
			// 
			resources.ApplyResources(this.b_Edit, "b_Edit");
			this.b_Edit.Name = "b_Edit";
			this.b_Edit.UseVisualStyleBackColor = true;
			this.b_Edit.Click += new System.EventHandler(this.b_Edit_Click);
			// 
			// c_Deprecated
			// 
			resources.ApplyResources(this.c_Deprecated, "c_Deprecated");
			this.c_Deprecated.Name = "c_Deprecated";
			this.c_Deprecated.UseVisualStyleBackColor = true;
			// 
			// DefineFringe
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.c_Deprecated);
			this.Controls.Add(this.b_Edit);
			this.Controls.Add(this.b_NewGroup);
			this.Controls.Add(this.b_NewItem);
			this.Controls.Add(this.c_ShowAll);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.lv_Items);
			this.Controls.Add(this.c_ApplyContacts);
			this.Controls.Add(this.c_ApplyClients);
			this.Controls.Add(this.c_ApplyEmps);
			this.Controls.Add(this.c_ApplyApps);
			this.Controls.Add(this.t_GroupName);
			this.Controls.Add(this.label1);
			this.Name = "DefineFringe";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
