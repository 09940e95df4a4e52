/*
 * Lets a user create or edit one row of the testrandtypes table, which holds the settings for a
 * random test selection, and optionally links that row to a managed employee group. The
 * constructor either fills in defaults or loads the stored row, and picking an item in the
 * division, client, contract or site list reloads the list below it through its
 * SelectedIndexChanged handler. DoSave inserts or updates the row and stores the returned key in
 * mRTKey. If groups are wanted and none exists yet, CreateGroup then builds the group, its two
 * fields and the user's permission, and writes the group back onto the row. Run Now saves first,
 * asks for an optional target quantity, runs RandomTests.RunRandomSelector on the saved key and
 * reloads the form.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

namespace HQ
{
	public class DefineRandomTest : System.Windows.Forms.Form
	{
		private HQ.MainForm mMainForm;
		private HQ.ConnMgr mConnMgr;
		/// <summary>
		/// Null while the dialog is editing a new record; DoSave replaces it with the key returned
		/// by the insert, so later saves, CreateGroup and Run Now all work on that row.
		/// </summary>
		private HQ.PrimaryKey mRTKey;
		/// <summary>
		/// Must be set, by LoadData or the test type picker, before DoSave will write anything.
		/// </summary>
		private HQ.PrimaryKey mTestTypeKey;
		/// <summary>
		/// Null until a stored row has FK_Groups or CreateGroup runs; it decides whether the group
		/// buttons and Run Now are enabled.
		/// </summary>
		private HQ.PrimaryKey mGroupKey;
		/// <summary>
		/// Read from the stored row and written back unchanged on save; a new record starts at 0.
		/// </summary>
		private double mCumSel;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cb_Post;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cb_Site;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cb_Contract;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cb_Client;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cb_Division;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox t_Pct;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label l_TestType;
		private System.Windows.Forms.Button b_TestType;
		private System.Windows.Forms.CheckBox c_Active;
		private System.Windows.Forms.DateTimePicker dt_NextDate;
		private System.Windows.Forms.ComboBox cb_Period;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Button b_ViewGroup;
		private System.Windows.Forms.Button b_GroupPerms;
		private System.Windows.Forms.CheckBox c_UseGroup;
		private System.Windows.Forms.CheckBox c_Auto;
		private System.Windows.Forms.Button b_RunNow;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.ComboBox cb_Skill;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.ComboBox cb_License;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.ComboBox cb_Auth;
		private System.Windows.Forms.ComboBox cb_DOW;
		private System.Windows.Forms.Label label13;
		
		public DefineRandomTest(HQ.MainForm inMainForm, HQ.ConnMgr inConnMgr, HQ.PrimaryKey inRTKey)
		{
		//
		// Required for Windows Form Designer support
		//
			InitializeComponent();
			
			// Only the percent box gets this filter, and DoSave still parses its text and rejects
			// a value it can't parse.
			new HQ.DigitFilter(t_Pct);
			mMainForm = inMainForm;
			mConnMgr = inConnMgr;
			mRTKey = inRTKey;
			
			// A null key means a new record, so nothing is read from the database.
			if(mRTKey == null)
				PrepareForNew();
			else
				LoadData();
		}

		private void PrepareForNew()
		{
		// default: this division
			LoadDivisions(null);
			// Selecting the division raises cb_Division_SelectedIndexChanged, which loads that
			// division's clients, so the lower lists start out filled.
			SelectItem(mConnMgr.GetDivision().Index,cb_Division);
			LoadAuths(null);
			LoadLicenses(null);
			LoadSkills(null);

			mCumSel = 0.0;
			// Period index 1 and the first day of the week are the defaults for a new record; a
			// period above index 0 keeps cb_DOW enabled through cb_Period_SelectedIndexChanged.
			cb_Period.SelectedIndex = 1;
			cb_DOW.SelectedIndex = 0;
			dt_NextDate.Value = DateTime.Today;
			c_Active.Checked = true;
			c_UseGroup.Checked = true;
			// No group exists yet for a new record, so there is nothing to view or grant
			// permissions on.
			b_GroupPerms.Enabled = false;
			b_ViewGroup.Enabled = false;
		}

		/// <summary>
		/// Selects the item whose key index equals inKey; if no item matches, the current selection
		/// stays as it is.
		/// </summary>
		protected void SelectItem(Int64 inKey, ComboBox inCB)
		{
		// Note: all ComboBoxes always have a PKL with a null key (<All> or <None>)
			foreach(PKListItem Item in inCB.Items) {
				// Placeholder items carry a null key and are skipped, so they are never matched.
				if((Item.Key != null) && (Item.Key.Index == inKey)) {
					inCB.SelectedItem = Item;
					return;
				}
			}
		}
		
		protected void LoadData()
		{
			// The join brings in the test type's name for the label, so the picker does not have
			// to be opened to show it.
			string SQL = "SELECT testrandtypes.*, testtypes.Name FROM testrandtypes "
				+ "INNER JOIN testtypes ON testrandtypes.FK_TestTypes=testtypes.PK_Index WHERE testrandtypes." + HQ.PrimaryKey.WhereClause;
			HQ.Query Qry = new HQ.Query(mConnMgr,SQL,"testrandtypes",false);
			mRTKey.AddWhereParms(Qry);
			DataTable DT = Qry.Run();
			Qry.Close();
			// With no matching row the form keeps its designer defaults and mTestTypeKey stays
			// null, so DoSave will refuse to save.
			if(DT.Rows.Count == 0) return;
			DataRow DR = DT.Rows[0];

			mTestTypeKey = new HQ.PrimaryKey(DR,"FK_TestTypes",HQ.PrimaryKey.EOwner.eUnknown);
			l_TestType.Text = DR["Name"] as string;
			// Period and DOW are stored as byte indexes into the designer-filled lists. The cast
			// must match the stored column type, or an InvalidCastException is thrown.
			cb_Period.SelectedIndex = (byte)DR["Period"];
			cb_DOW.SelectedIndex = (byte)DR["DOW"];
			// The percentage is stored as a fraction and shown as a whole percent, so a stored
			// 0.05 becomes 5.0 and then displays as "5".
			double Pct = (float)DR["AnnualPct"];
			t_Pct.Text = string.Format("{0:F0}",(Pct*100.0));
			mCumSel = (float)DR["CumSel"];
			dt_NextDate.Value = (DateTime)DR["NextDate"];
			c_Active.Checked = HQ.Query.ExtractBool(DR,"Active",false);
			c_Auto.Checked = HQ.Query.ExtractBool(DR,"AutoRun",false);
			c_UseGroup.Checked = HQ.Query.ExtractBool(DR,"UseGroups",false);
			if(DR.IsNull("FK_Groups") == false)
				mGroupKey = new HQ.PrimaryKey(DR,"FK_Groups",PrimaryKey.EOwner.eUnknown);
			b_GroupPerms.Enabled = (mGroupKey != null);
			b_ViewGroup.Enabled = (mGroupKey != null);
			// Same rule that c_Active_CheckedChanged applies when the box is toggled later.
			b_RunNow.Enabled = (mGroupKey != null) && (c_Active.Checked);
			// The stored division is passed in so it stays listed even if it is no longer active.
			LoadDivisions(DR.IsNull("FK_Divisions") ? null : new HQ.PrimaryKey(DR,"FK_Divisions",HQ.PrimaryKey.EOwner.eUnknown));
			// CurKey is reset to null before each lookup, so a null column never reuses the key
			// from the previous column.
			PrimaryKey CurKey = null;
			if(DR.IsNull("FK_AuthTypes") == false)
				CurKey = new HQ.PrimaryKey(DR,"FK_AuthTypes",PrimaryKey.EOwner.eUnknown);
			LoadAuths(CurKey);
			CurKey = null;
			if(DR.IsNull("FK_LicenseTypes") == false)
				CurKey = new HQ.PrimaryKey(DR,"FK_LicenseTypes",PrimaryKey.EOwner.eUnknown);
			LoadLicenses(CurKey);
			CurKey = null;
			if(DR.IsNull("FK_SkillTypes") == false)
				CurKey = new HQ.PrimaryKey(DR,"FK_SkillTypes",PrimaryKey.EOwner.eUnknown);
			LoadSkills(CurKey);

			// These selections must run from top to bottom. Each one raises the handler that fills
			// the next list, so the child's items exist only after the parent is selected. If a
			// stored key is not found, that list stays on its "All" item and every list below it
			// stays empty.
			if(DR.IsNull("FK_Divisions") == false)
				SelectItem((Int64)DR["FK_Divisions"],cb_Division);
			if(DR.IsNull("FK_Clients") == false)
				SelectItem((Int64)DR["FK_Clients"],cb_Client);
			if(DR.IsNull("FK_Contracts") == false)
				SelectItem((Int64)DR["FK_Contracts"],cb_Contract);
			if(DR.IsNull("FK_Sites") == false)
				SelectItem((Int64)DR["FK_Sites"],cb_Site);
			if(DR.IsNull("FK_Posts") == false)
				SelectItem((Int64)DR["FK_Posts"],cb_Post);
		}

		/// <summary>
		/// Fills a lookup list with the rows not marked deprecated, plus the current key's row even
		/// if it is deprecated. A "&lt;None&gt;" item with a null key comes first, and the current
		/// key's item or "&lt;None&gt;" ends up selected.
		/// </summary>
		private void LoadCombo(ComboBox inCB, string inTable, string inNameField, PrimaryKey inCurKey)
		{
		// Note: "inCurKey" can be null
			inCB.Enabled = false;
			inCB.Items.Clear();
			inCB.SelectedIndex = -1;
			// The OR clause is added only when there is a current key, and the @CurKey parameter
			// is bound under the same condition, so the SQL text and the parameters always agree.
			string SQL = "SELECT PK_Index," + inNameField + " FROM " + inTable + " WHERE Deprecated=@Deprecated"
				+ ((inCurKey != null) ? " OR PK_Index=@CurKey" : "") + " ORDER BY " + inNameField;
			Query Qry = new Query(mConnMgr,SQL,inTable,false);
			if(inCurKey != null)
				Qry.AddInputParameter("@CurKey",inCurKey);
			Qry.AddInputParameter("@Deprecated",false);
			// Starts as the "<None>" item, so a null or unmatched key leaves the placeholder
			// selected.
			PKListItem Sel = new PKListItem("<None>");
			inCB.Items.Add(Sel);
			DataTable DT = Qry.Run(); Qry.Close();
			foreach(DataRow DR in DT.Rows)
			{
				PKListItem Item = new PKListItem(DR,DR[inNameField] as string);
				inCB.Items.Add(Item);
				// The key is compared with the == operator, not by comparing Index values as
				// SelectItem does.
				if((inCurKey != null) && (inCurKey == Item.Key))
					Sel = Item;
			}
			if(Sel != null)
				inCB.SelectedItem = Sel;
			inCB.Enabled = true;
		}
		
		private void LoadAuths(PrimaryKey inCurKey)
		{
			LoadCombo(cb_Auth,"authtypes","Descr",inCurKey);
		}

		private void LoadLicenses(PrimaryKey inCurKey)
		{
			LoadCombo(cb_License,"licensetypes","Descr",inCurKey);
		}

		private void LoadSkills(PrimaryKey inCurKey)
		{
			LoadCombo(cb_Skill,"skilltypes","Descr",inCurKey);
		}
		
		/// <summary>
		/// Unlike the other lists, divisions get no placeholder item, so SelectedIndex can stay at
		/// -1. DoSave treats -1 as an error, and CreateGroup checks for it.
		/// </summary>
		protected void LoadDivisions(PrimaryKey inSelDiv)
		{
			cb_Division.Enabled = false;
			cb_Division.Items.Clear();
			cb_Division.SelectedIndex = -1;

			string SQL = "SELECT Name,PK_Index FROM divisions WHERE Active=@Active"
					+ ((inSelDiv != null) ? " OR PK_Index=@FK_Divisions" : "") + " ORDER BY Name";
			HQ.Query Qry = new HQ.Query(mConnMgr,SQL,"divisions",false);
			Qry.AddInputParameter("@Active",true);
			if(inSelDiv != null)
				Qry.AddInputParameter("@FK_Divisions",inSelDiv);
			DataTable DT = Qry.Run(); Qry.Close();
			foreach(DataRow DR in DT.Rows)
			{
				HQ.PKListItem Item = new HQ.PKListItem(DR,DR["Name"] as string);
				cb_Division.Items.Add(Item);
			}
			cb_Division.Enabled = true;
		}

		/// <summary>
		/// Generic loader for a list that depends on the selection in inDepCB. The first item is
		/// inAllItems with a null key, and it is selected before any query runs.
		/// </summary>
		protected void LoadComboBox(ComboBox inCB, ComboBox inDepCB, string inAllItems, string inTable, string inDepField,
				bool inCheckDates, bool inUseActive)
		{
		// Note: inCheckDates assumes an EndDate field; inUseActive uses Active, else Status
			inCB.Enabled = false;
			inCB.Items.Clear();
			inCB.Items.Add(new PKListItem(inAllItems));
			inCB.SelectedIndex = 0;
			// While the parent is on its placeholder item, this list holds only its own
			// placeholder, which in turn empties the lists below it through their handlers.
			if(inDepCB.SelectedIndex == 0) return;		// "All..." -- leave the list empty

			string SQL = "SELECT PK_Index,Name FROM " + inTable + " WHERE ";
			// inCheckDates takes priority: when it is true, the Active test is not added even if
			// inUseActive is also true, as with posts.
			if(inCheckDates)
				SQL += "(EndDate IS NULL || EndDate>=@Today)";
			else if(inUseActive)
				SQL += "Active=@Active";
			else
				SQL += "Status<=@Status";
			SQL += " AND " + inDepField + "=@Dep ORDER BY Name";
			HQ.Query Qry = new HQ.Query(mConnMgr,SQL,inTable,false);
			// The same if/else chain as the SQL above, so the parameter that is bound always
			// matches the clause that was chosen.
			if(inCheckDates)
				Qry.AddInputParameter("@Today",DateTime.Today);
			else if(inUseActive)
				Qry.AddInputParameter("@Active",true);
			else
				Qry.AddInputParameter("@Status",250);
			// The parent's selected item is not index 0 here, so it is a data row whose key fills
			// @Dep.
			PKListItem Item = (PKListItem)inDepCB.SelectedItem;
			Item.Key.AddWhereParms(Qry,"@Dep");

			DataTable DT = Qry.Run(); Qry.Close();
			foreach(DataRow DR in DT.Rows)
			{
				Item = new PKListItem(DR,DR["Name"] as string);
				inCB.Items.Add(Item);
			}
			inCB.Enabled = true;
		}

		protected void LoadClients()
		{
			LoadComboBox(cb_Client,cb_Division,"All Clients","clients","FK_Divisions",false,false);
		}

		/// <summary>
		/// Same pattern as LoadComboBox, with a fixed Status limit of 1 and FK_Clients as the
		/// parent column.
		/// </summary>
		protected void LoadContracts()
		{
			cb_Contract.Enabled = false;
			cb_Contract.Items.Clear();
			cb_Contract.Items.Add(new PKListItem("All Contracts"));
			cb_Contract.SelectedIndex = 0;
			if(cb_Client.SelectedIndex == 0) return;		// "All Clients" -- leave contracts empty

			string SQL = "SELECT PK_Index,Name FROM contracts WHERE Status<=@Status AND FK_Clients=@Dep ORDER BY Name";
			Query Qry = new Query(mConnMgr,SQL,"contracts",false);
			Qry.AddInputParameter("@Status",1);
			PKListItem Item = (PKListItem)cb_Client.SelectedItem;
			Item.Key.AddWhereParms(Qry,"@Dep");

			DataTable DT = Qry.Run(); Qry.Close();
			foreach(DataRow DR in DT.Rows)
			{
				Item = new PKListItem(DR,DR["Name"] as string);
				cb_Contract.Items.Add(Item);
			}
			cb_Contract.Enabled = true;
		}

		/// <summary>
		/// Same pattern, filtering sites whose Status equals true and whose FK_Contracts matches
		/// the chosen contract.
		/// </summary>
		protected void LoadSites()
		{
			cb_Site.Enabled = false;
			cb_Site.Items.Clear();
			cb_Site.Items.Add(new PKListItem("All Sites"));
			cb_Site.SelectedIndex = 0;
			if(cb_Contract.SelectedIndex == 0) return;
		
			string SQL = "SELECT PK_Index,Name FROM sites WHERE Status=@Status AND FK_Contracts=@Dep ORDER BY Name";
			Query Qry = new Query(mConnMgr,SQL,"sites",false);
			Qry.AddInputParameter("@Status",true);
			PKListItem Item = (PKListItem)cb_Contract.SelectedItem;
			Item.Key.AddWhereParms(Qry,"@Dep");
			
			DataTable DT = Qry.Run(); Qry.Close();
			foreach(DataRow DR in DT.Rows)
			{
				Item = new PKListItem(DR,DR["Name"] as string);
				cb_Site.Items.Add(Item);
			}
			cb_Site.Enabled = true;
		}

		protected void LoadPosts()
		{
			LoadComboBox(cb_Post,cb_Site,"All Posts","posts","FK_Sites",true,true);
		}

		/// <summary>
		/// Must run after the row has been saved, because the final UPDATE uses mRTKey. The order
		/// matters: the group key is needed by the fields and the permission row, and the Requested
		/// field's key is needed by the update.
		/// </summary>
		private void CreateGroup()
		{
		// only if one doesn't exist yet -- otherwise, directly edit the group
			if(mGroupKey != null)
				throw new Exception("Cannot create a group for a random test where a group already exists.");
			
			// Names the group after the most specific level chosen. Division uses >= 0 because its
			// list has no placeholder; for example, with only a division picked, Target is that
			// division's name.
			string Target = "<unknown>";
			if(cb_Post.SelectedIndex > 0)		Target = cb_Post.Text;
			else if(cb_Site.SelectedIndex > 0)	Target = cb_Site.Text;
			else if(cb_Contract.SelectedIndex > 0) Target = cb_Contract.Text;
			else if(cb_Client.SelectedIndex > 0) Target = cb_Client.Text;
			else if(cb_Division.SelectedIndex >= 0) Target = cb_Division.Text;

			// For example, "Random Tests: <site name> | <test type label>".
			string Name = string.Format("Random Tests: {0} | {1}", Target, l_TestType.Text);

		// create the group
			string SQL = "INSERT INTO empgroups SET Name=@Name, Comments=@Comments, DisplayFields=@DisplayFields, Options=@Options";
			HQ.NonQuery Qry = new HQ.NonQuery(mConnMgr,SQL);
			Qry.AddInputParameter("@Name",Name);
			Qry.AddInputParameter("@Comments","Managed group for random test selection");
			Qry.AddInputParameter("@DisplayFields",2849);
			Qry.AddInputParameter("@Options",7);
			// mGroupKey is null here, and the key returned by the insert becomes the group key
			// used by every later step.
			mGroupKey = Qry.Run(mGroupKey);

		// create "requested" column, which is used to indicate who was requested but got no test
			SQL = "INSERT INTO empgroupfields SET Name=@Name, Type=@Type, FK_Groups=@FK_Groups, Ordinal=@Ordinal, Width=@Width";
			// Reset lets the same NonQuery object run the next statement with a fresh set of
			// parameters.
			Qry.Reset(SQL);
			Qry.AddInputParameter("@Name","Requested");
			Qry.AddInputParameter("@Type",2);
			Qry.AddInputParameter("@FK_Groups",mGroupKey);
			Qry.AddInputParameter("@Ordinal",(Int32)1);
			Qry.AddInputParameter("@Width",(Int32)75);
			// This key is kept so the random test row can point at the Requested column.
			HQ.PrimaryKey ReqKey = Qry.Run("empgroupfields");
			Qry.Reset(SQL);
			Qry.AddInputParameter("@Name","Comments");
			Qry.AddInputParameter("@Type",0);
			Qry.AddInputParameter("@FK_Groups",mGroupKey);
			Qry.AddInputParameter("@Ordinal",(Int32)2);
			Qry.AddInputParameter("@Width",(Int32)300);
			Qry.Run("empgroupfields");

		// grant the current user full permissions to the new group
			SQL = "INSERT INTO empgroupperms SET FK_Users=@FK_Users, FK_Groups=@FK_Groups, PermFlags=@PermFlags";
			Qry.Reset(SQL);
			Qry.AddInputParameter("@FK_Users",mConnMgr.UserKey);
			Qry.AddInputParameter("@FK_Groups",mGroupKey);
			Qry.AddInputParameter("@PermFlags",(-1));
			Qry.Run();

		// tie everything together: set random test with group and field reference
			SQL = "UPDATE testrandtypes SET FK_Groups=@FK_Groups, Field_Requested=@Field_Requested WHERE " + HQ.PrimaryKey.WhereClause;
			Qry.Reset(SQL);
			mRTKey.AddWhereParms(Qry);
			Qry.AddInputParameter("@FK_Groups",mGroupKey);
			Qry.AddInputParameter("@Field_Requested",ReqKey);
			Qry.Run();
			
			Qry.Close();
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			// The dialog stays open when validation fails, so the user can correct the input.
			if(!DoSave()) return;
			this.DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Validates the input and writes the row. It returns false, with nothing written, if no
		/// division is chosen, no test type is set, or the percent box cannot be parsed.
		/// </summary>
		private bool DoSave()
		{
			if(cb_Division.SelectedIndex < 0) {
				MessageBox.Show(this,"You must select an employee pool before saving.","Error Saving",
						MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}
			if(mTestTypeKey == null) {
				MessageBox.Show(this,"You must select a test type before saving.","Error Saving",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}
			double Pct = 0.0;
			try {
				// Entered as a whole percent and stored as a fraction: "5" becomes 0.05. Empty or
				// non-numeric text throws and is caught below.
				Pct = Double.Parse(t_Pct.Text);
				Pct = Pct / 100.0;
			} catch {
				MessageBox.Show(this,"Invalid percentage","Error Saving",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}

			// Insert and update share one SET list; only the update gets the key's WHERE clause
			// and parameters.
			string SQL = mRTKey == null ? "INSERT INTO " : "UPDATE ";
			SQL += "testrandtypes SET AnnualPct=@AnnualPct, Period=@Period, NextDate=@NextDate, AutoRun=@AutoRun,"
				+ "DOW=@DOW, Active=@Active, CumSel=@CumSel, UseGroups=@UseGroups, FK_TestTypes=@FK_TestTypes,"
				+ "FK_Divisions=@FK_Divisions, FK_Clients=@FK_Clients, FK_Contracts=@FK_Contracts,"
				+ "FK_Sites=@FK_Sites, FK_Posts=@FK_Posts,"
				+ "FK_AuthTypes=@FK_AuthTypes, FK_LicenseTypes=@FK_LicenseTypes, FK_SkillTypes=@FK_SkillTypes";
			if(mRTKey != null)
				SQL += " WHERE " + HQ.PrimaryKey.WhereClause;
			
			int PeriodIndex = cb_Period.SelectedIndex;
			
			HQ.NonQuery Qry = new HQ.NonQuery(mConnMgr,SQL);
			if(mRTKey != null)
				mRTKey.AddWhereParms(Qry);
			Qry.AddInputParameter("@FK_TestTypes",mTestTypeKey);
			Qry.AddInputParameter("@AnnualPct",Pct);
			Qry.AddInputParameter("@Period",PeriodIndex);
			Qry.AddInputParameter("@DOW",cb_DOW.SelectedIndex);
			Qry.AddInputParameter("@NextDate",dt_NextDate.Value);
			Qry.AddInputParameter("@Active",c_Active.Checked);
			Qry.AddInputParameter("@AutoRun",c_Auto.Checked);
			Qry.AddInputParameter("@CumSel",mCumSel);
			Qry.AddInputParameter("@UseGroups",c_UseGroup.Checked);
			
			// Safe to cast here, because the division check above guarantees that an item is
			// selected.
			PrimaryKey DivKey = ((PKListItem)cb_Division.SelectedItem).Key;
			// Index 0 is the "All" item, so a null key is stored and the test is not narrowed to
			// that level.
			PrimaryKey ClientKey = (cb_Client.SelectedIndex == 0) ? null : ((PKListItem)cb_Client.SelectedItem).Key;
			PrimaryKey ContractKey = (cb_Contract.SelectedIndex == 0) ? null : ((PKListItem)cb_Contract.SelectedItem).Key;
			PrimaryKey SiteKey = (cb_Site.SelectedIndex == 0) ? null : ((PKListItem)cb_Site.SelectedItem).Key;
			PrimaryKey PostKey = (cb_Post.SelectedIndex == 0) ? null : ((PKListItem)cb_Post.SelectedItem).Key;
			Qry.AddInputParameter("@FK_Divisions",DivKey);
			Qry.AddInputParameter("@FK_Clients",ClientKey);
			Qry.AddInputParameter("@FK_Contracts",ContractKey);
			Qry.AddInputParameter("@FK_Sites",SiteKey);
			Qry.AddInputParameter("@FK_Posts",PostKey);

			// Selecting "<None>" in these lists supplies its null key.
			Qry.AddInputParameter("@FK_AuthTypes",((PKListItem)cb_Auth.SelectedItem).Key);
			Qry.AddInputParameter("@FK_LicenseTypes",((PKListItem)cb_License.SelectedItem).Key);
			Qry.AddInputParameter("@FK_SkillTypes",((PKListItem)cb_Skill.SelectedItem).Key);
			
			// After a new insert, the returned key replaces null, so saving again updates the same
			// row instead of inserting a second one.
			mRTKey = Qry.Run(mRTKey); Qry.Close();

			// The group is built only after the row exists, and only once, because mGroupKey is
			// set from then on.
			if((c_UseGroup.Checked)	&& (mGroupKey == null))
				CreateGroup();
			
			return true;
		}

		/// <summary>
		/// Each list handler refills only its direct child; the resulting change in the child's
		/// selection passes the reload further down the chain.
		/// </summary>
		private void cb_Division_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadClients();
		}

		private void cb_Client_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadContracts();
		}

		private void cb_Contract_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadSites();
		}

		private void cb_Site_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadPosts();
		}

		/// <summary>
		/// Lists the test types that are not deprecated and have Type of at least 1. Cancelling
		/// leaves the current test type and label as they were.
		/// </summary>
		private void b_TestType_Click(object sender, System.EventArgs e)
		{
			string SQL = "SELECT PK_Index, Name, Descr FROM testtypes WHERE Deprecated=@Deprecated AND Type>=@Type";
			Query Qry = new Query(mConnMgr,SQL,"testtypes",false);
			Qry.AddInputParameter("@Deprecated",false);
			Qry.AddInputParameter("@Type",1);
			DataTable DT = Qry.Run(); Qry.Close();
			PKListDialog PLD = new PKListDialog("Select Test Type","Select the test type for this random test pool",false);
			PLD.AddColumn("Test Type",200);
			PLD.AddColumn("Description",400);
			foreach(DataRow DR in DT.Rows)
			{
				string[] Sels = new string[] { (DR["Name"] as string), (DR["Descr"] as string) };
				PLD.AddRow(DR,Sels);
			}
			if(PLD.ShowDialog(this) == DialogResult.Cancel) return;
			mTestTypeKey = PLD.Selection;
			// The label takes the chosen row's first column, the test type name.
			l_TestType.Text = PLD.LVI.Text;
		}

		private void b_ViewGroup_Click(object sender, System.EventArgs e)
		{
			if(mGroupKey == null) return;
			mMainForm.ShowGroup(mGroupKey);
		}

		private void b_GroupPerms_Click(object sender, System.EventArgs e)
		{
			if(mGroupKey == null) return;
			EditEmpGroup EditGroup = new EditEmpGroup(mConnMgr,mGroupKey);
			EditGroup.ShowDialog(this);
		}

		private void b_RunNow_Click(object sender, System.EventArgs e)
		{
			// Running requires an active, already saved record.
			if((c_Active.Checked == false) || (mRTKey == null)) return;
			
			// When Auto is checked, the prompt adds a warning and defaults to No (Button2).
			if(c_Auto.Checked) {
				if(MessageBox.Show(this,"Are you sure that you want to run this random selector now?  This cannot be undone."
						+ "  This test is set for Auto - manually running the test is not advised.",
						"Run Random Selector",MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2)
						== DialogResult.No)
					return;
			} else {
				if(MessageBox.Show(this,"Are you sure that you want to run this random selector now?  This cannot be undone.",
						"Run Random Selector",MessageBoxButtons.YesNo,MessageBoxIcon.Question)
						== DialogResult.No)
					return;
			}

			// Saving first makes the selector run on the settings shown on screen; if validation
			// fails, nothing runs.
			if(DoSave() == false) return;

			// Null means the default run; only a blank entry keeps it null, and any text that is
			// not an integer stops the run.
			int? TargetQty = null;
			GetString GS = new GetString(GetString.EButtonStyle.eOKCancel,"Target Quantity","Enter the target quantity for this run.  Leave blank for default run.","");
			if(GS.ShowDialog(this) == DialogResult.Cancel) return;
			if(GS.String.Length > 0) {
				int Qty;
				if(!int.TryParse(GS.String, out Qty)) {
					MessageBox.Show(this,"Invalid target quantity","Run Random Selector",MessageBoxButtons.OK,MessageBoxIcon.Error);
					return;
				}
				TargetQty = Qty;
			}
				
		// do the update
			string Status = null;
			if(RandomTests.RunRandomSelector(mConnMgr,mRTKey, TargetQty, null)) {
				Status = "The test run has completed.";
				// The message depends on whether this record has a group.
				if(mGroupKey != null) {
					Status += "  You may view the group to see the results.";
				} else {
					Status += "  Email notifications have been sent.";
				}
			} else {
				Status = "The test failed to run.  Please check your settings.";
			}
			// Reloads the stored row so the form shows the values stored after the run.
			LoadData();

			MessageBox.Show(this,Status,"Run Random Test");
		}
		
		private void c_Auto_CheckedChanged(object sender, System.EventArgs e)
		{
		}

		private void c_Active_CheckedChanged(object sender, System.EventArgs e)
		{
			b_RunNow.Enabled = (mGroupKey != null) && (c_Active.Checked);
		}

		private void cb_DOW_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}

		private void cb_Period_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 0 of the period list disables the day-of-week choice; any later index enables
			// it.
			cb_DOW.Enabled = (cb_Period.SelectedIndex > 0);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only a disposing call releases the designer's components; base.Dispose always runs.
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
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefineRandomTest));
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label12 = new System.Windows.Forms.Label();
            this.cb_Skill = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.cb_License = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.cb_Auth = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cb_Post = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cb_Site = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cb_Contract = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cb_Client = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cb_Division = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cb_DOW = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.c_Auto = new System.Windows.Forms.CheckBox();
            this.cb_Period = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.dt_NextDate = new System.Windows.Forms.DateTimePicker();
            this.c_Active = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.t_Pct = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.l_TestType = new System.Windows.Forms.Label();
            this.b_TestType = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.c_UseGroup = new System.Windows.Forms.CheckBox();
            this.b_GroupPerms = new System.Windows.Forms.Button();
            this.b_ViewGroup = new System.Windows.Forms.Button();
            this.b_RunNow = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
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
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.cb_Skill);
            this.groupBox1.Controls.Add(this.label11);
            this.groupBox1.Controls.Add(this.cb_License);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.cb_Auth);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.cb_Post);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.cb_Site);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.cb_Contract);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.cb_Client);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.cb_Division);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // cb_Skill
            // 
            resources.ApplyResources(this.cb_Skill, "cb_Skill");
            this.cb_Skill.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Skill.Name = "cb_Skill";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // cb_License
            // 
            resources.ApplyResources(this.cb_License, "cb_License");
            this.cb_License.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_License.Name = "cb_License";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // cb_Auth
            // 
            resources.ApplyResources(this.cb_Auth, "cb_Auth");
            this.cb_Auth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Auth.Name = "cb_Auth";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // cb_Post
            // 
            resources.ApplyResources(this.cb_Post, "cb_Post");
            this.cb_Post.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Post.Name = "cb_Post";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // cb_Site
            // 
            resources.ApplyResources(this.cb_Site, "cb_Site");
            this.cb_Site.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Site.Name = "cb_Site";
            this.cb_Site.SelectedIndexChanged += new System.EventHandler(this.cb_Site_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cb_Contract
            // 
            resources.ApplyResources(this.cb_Contract, "cb_Contract");
            this.cb_Contract.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Contract.Name = "cb_Contract";
            this.cb_Contract.SelectedIndexChanged += new System.EventHandler(this.cb_Contract_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cb_Client
            // 
            resources.ApplyResources(this.cb_Client, "cb_Client");
            this.cb_Client.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Client.Name = "cb_Client";
            this.cb_Client.SelectedIndexChanged += new System.EventHandler(this.cb_Client_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cb_Division
            // 
            resources.ApplyResources(this.cb_Division, "cb_Division");
            this.cb_Division.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Division.Name = "cb_Division";
            this.cb_Division.SelectedIndexChanged += new System.EventHandler(this.cb_Division_SelectedIndexChanged);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.cb_DOW);
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Controls.Add(this.c_Auto);
            this.groupBox2.Controls.Add(this.cb_Period);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.dt_NextDate);
            this.groupBox2.Controls.Add(this.c_Active);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.t_Pct);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.l_TestType);
            this.groupBox2.Controls.Add(this.b_TestType);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // cb_DOW
            // 
            resources.ApplyResources(this.cb_DOW, "cb_DOW");
            this.cb_DOW.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_DOW.FormattingEnabled = true;
            this.cb_DOW.Items.AddRange(new object[] {
            resources.GetString("cb_DOW.Items"),
            resources.GetString("cb_DOW.Items1"),
            resources.GetString("cb_DOW.Items2"),
            resources.GetString("cb_DOW.Items3"),
            resources.GetString("cb_DOW.Items4"),
            resources.GetString("cb_DOW.Items5"),
            resources.GetString("cb_DOW.Items6")});
            this.cb_DOW.Name = "cb_DOW";
            this.cb_DOW.SelectedIndexChanged += new System.EventHandler(this.cb_DOW_SelectedIndexChanged);
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // c_Auto
            // 
            resources.ApplyResources(this.c_Auto, "c_Auto");
            this.c_Auto.Checked = true;
            this.c_Auto.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_Auto.Name = "c_Auto";
            this.c_Auto.UseVisualStyleBackColor = true;
            this.c_Auto.CheckedChanged += new System.EventHandler(this.c_Auto_CheckedChanged);
            // 
            // cb_Period
            // 
            resources.ApplyResources(this.cb_Period, "cb_Period");
            this.cb_Period.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Period.FormattingEnabled = true;
            this.cb_Period.Items.AddRange(new object[] {
            resources.GetString("cb_Period.Items"),
            resources.GetString("cb_Period.Items1"),
            resources.GetString("cb_Period.Items2"),
            resources.GetString("cb_Period.Items3")});
            this.cb_Period.Name = "cb_Period";
            this.cb_Period.SelectedIndexChanged += new System.EventHandler(this.cb_Period_SelectedIndexChanged);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // dt_NextDate
            // 
            resources.ApplyResources(this.dt_NextDate, "dt_NextDate");
            this.dt_NextDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dt_NextDate.Name = "dt_NextDate";
            // 
            // c_Active
            // 
            resources.ApplyResources(this.c_Active, "c_Active");
            this.c_Active.Checked = true;
            this.c_Active.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_Active.Name = "c_Active";
            this.c_Active.UseVisualStyleBackColor = true;
            this.c_Active.CheckedChanged += new System.EventHandler(this.c_Active_CheckedChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // t_Pct
            // 
            resources.ApplyResources(this.t_Pct, "t_Pct");
            this.t_Pct.Name = "t_Pct";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // l_TestType
            // 
            resources.ApplyResources(this.l_TestType, "l_TestType");
            this.l_TestType.Name = "l_TestType";
            // 
            // b_TestType
            // 
            resources.ApplyResources(this.b_TestType, "b_TestType");
            this.b_TestType.Name = "b_TestType";
            this.b_TestType.UseVisualStyleBackColor = true;
            this.b_TestType.Click += new System.EventHandler(this.b_TestType_Click);
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.c_UseGroup);
            this.groupBox3.Controls.Add(this.b_GroupPerms);
            this.groupBox3.Controls.Add(this.b_ViewGroup);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // c_UseGroup
            // 
            resources.ApplyResources(this.c_UseGroup, "c_UseGroup");
            this.c_UseGroup.Checked = true;
            this.c_UseGroup.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_UseGroup.Name = "c_UseGroup";
            this.c_UseGroup.UseVisualStyleBackColor = true;
            // 
            // b_GroupPerms
            // 
            resources.ApplyResources(this.b_GroupPerms, "b_GroupPerms");
            this.b_GroupPerms.Name = "b_GroupPerms";
            this.b_GroupPerms.UseVisualStyleBackColor = true;
            this.b_GroupPerms.Click += new System.EventHandler(this.b_GroupPerms_Click);
            // 
            // b_ViewGroup
            // 
            resources.ApplyResources(this.b_ViewGroup, "b_ViewGroup");
            this.b_ViewGroup.Name = "b_ViewGroup";
            this.b_ViewGroup.UseVisualStyleBackColor = true;
            this.b_ViewGroup.Click += new System.EventHandler(this.b_ViewGroup_Click);
            // 
            // b_RunNow
            // 
            resources.ApplyResources(this.b_RunNow, "b_RunNow");
            this.b_RunNow.Name = "b_RunNow";
            this.b_RunNow.UseVisualStyleBackColor = true;
            this.b_RunNow.Click += new System.EventHandler(this.b_RunNow_Click);
            // 
            // DefineRandomTest
            // 
            this.AcceptButton = this.b_Save;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.b_Cancel;
            this.ControlBox = false;
            this.Controls.Add(this.b_RunNow);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.b_Save);
            this.Controls.Add(this.b_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DefineRandomTest";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
