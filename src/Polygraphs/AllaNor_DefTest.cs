/*
 * Dialog for creating or editing one mytest_types row: an active flag, a scope, poly_auths chosen
 * from two contract-filtered combos, one misconduct reason, one time bar, and a set of checked
 * relationship elements. The one-argument constructor fills empty lists for a new record. The
 * keyed constructor loads the row and its mytest_defs links and preselects them. Each poly-auth
 * combo has its own slot in mContractKey, and choosing its first entry opens a contract picker
 * that reloads that combo. Saving writes the mytest_types row, deletes and reinserts every
 * mytest_defs link for it, and closes with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace HQ.Polygraphs
{
	public class AllaNor_DefTest : System.Windows.Forms.Form
	{
		/// <summary>
		/// Passed to every Query, NonQuery and picker dialog this form creates.
		/// </summary>
		private ConnMgr mConnMgr; 
		/// <summary>
		/// Null while creating a new record; b_Save_Click tests it to choose INSERT or UPDATE, then
		/// replaces it with the key returned by the save.
		/// </summary>
		private PrimaryKey mTestKey;

		/// <summary>
		/// One contract key per poly-auth combo, index 0 for cb_PolyAuth and 1 for cb_PolyAuth1;
		/// LoadPolyAuths filters poly_auths by the entry at the same index.
		/// </summary>
		private PrimaryKey[] mContractKey = new PrimaryKey[]{new PrimaryKey(2008, PrimaryKey.EOwner.eUnknown), new PrimaryKey(2008, PrimaryKey.EOwner.eUnknown)};
		/// <summary>
		/// Lets the poly-auth helpers address either combo by index 0 or 1.
		/// </summary>
		private System.Windows.Forms.ComboBox[] mPolyAuthCB;

		///<summary> Required designer variable. </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Button b_Cancel;
		private System.Windows.Forms.ComboBox cb_Scope;
		private System.Windows.Forms.ComboBox cb_Reason;
		private System.Windows.Forms.ListView lv_Rels;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ComboBox cb_PolyAuth;
		private System.Windows.Forms.CheckBox c_Active;
		private System.Windows.Forms.ComboBox cb_PolyAuth1;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cb_TimeBar;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.LinkLabel ll_NewReason;
		private System.Windows.Forms.LinkLabel ll_NewTimebar;

		/// <summary>
		/// Opens the dialog for a new record; mTestKey stays null, so saving inserts.
		/// </summary>
		public AllaNor_DefTest(ConnMgr inConnMgr)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must follow InitializeComponent, because the array holds the controls it creates,
			// and must precede any loader that indexes mPolyAuthCB.
			SetupCBArray();

			mConnMgr = inConnMgr;
			PrepareForNew();
		}

		/// <summary>
		/// Opens the dialog on the mytest_types row identified by inKey; saving then updates that
		/// row.
		/// </summary>
		public AllaNor_DefTest(ConnMgr inConnMgr, PrimaryKey inKey)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			SetupCBArray();

			mConnMgr = inConnMgr;
			mTestKey = inKey;
			LoadData();
		}

		private void SetupCBArray()
		{
			mPolyAuthCB = new ComboBox[]{cb_PolyAuth, cb_PolyAuth1};
		}

		private void PrepareForNew()
		{
			LoadPolyAuths(0);
			LoadPolyAuths(1);
			LoadScopes();
			LoadElements();

			// Selects the first loaded reason and time bar so Save has a default for each.
			cb_Reason.SelectedIndex = 0;
			cb_TimeBar.SelectedIndex = 0;
		}

		// Load the Window Of Time combobox with the existing values.
		private void LoadScopes()
		{
			// Clears the entries the designer added from resources, so only the enum values listed
			// below remain.
			cb_Scope.Items.Clear();
			foreach (SelfTests.EScope eScope in Enum.GetValues(typeof(SelfTests.EScope)))
			{
				if (eScope == SelfTests.EScope.Unknown)
					continue;
				// Display text is the enum member's name and Data holds the value itself; LoadData
				// and b_Save_Click read Data, not the text.
				PKListItem<SelfTests.EScope> item = new PKListItem<SelfTests.EScope>(Enum.GetName(typeof(SelfTests.EScope), eScope));
				item.Data = eScope;
				cb_Scope.Items.Add(item);
			}
		}

		// Load the PolyAuths combobox with the PolyAuths from the selected Contract.
		private void LoadPolyAuths(int index)
		{
			ComboBox polyAuthCB = mPolyAuthCB[index];
			polyAuthCB.Items.Clear();
			string sql = @"SELECT poly_auths.PK_Index, EAC, Name FROM poly_auths INNER JOIN testtypes ON poly_auths.FK_TestTypes=testtypes.PK_Index WHERE Status=@Status AND poly_auths.FK_Contracts=@FK_Contracts ORDER BY Name";
			Query query = new Query(mConnMgr, sql, "mytest_elements", false);
			query.AddInputParameter("@Status", Contract.EPolyExamStatus.eActive);
			query.AddInputParameter("@FK_Contracts", mContractKey[index]);
			DataTable dt = query.Run();
			query.Close();

			// Placeholder at index 0; DoPolyAuthChanged treats selecting this index as a request
			// to pick a contract.
			PKListItem item = new PKListItem("<Select Contract>");
			polyAuthCB.Items.Add(item);
			foreach (DataRow row in dt.Rows)
			{
				// Only active poly_auths for this slot's contract are listed, sorted by Name and
				// shown as "EAC - Name".
				item = new PKListItem(row, $"{row["EAC"]} - {row["Name"]}");
				polyAuthCB.Items.Add(item);
			}
		}

		// Load the Reasons and the Relationship elements from the Database.
		private void LoadElements()
		{
			string sql = "SELECT * FROM mytest_elements WHERE Active=@Active ORDER BY Name";
			Query query = new Query(mConnMgr, sql, "mytest_elements", false);
			query.AddInputParameter("@Active", true);
			DataTable dt = query.Run();
			query.Close();

			foreach (DataRow row in dt.Rows)
			{
				SelfTests.ECategory eCat = (SelfTests.ECategory)(int)row["Category"];
				string text = row["Name"] as string;
				// A null Synonym column leaves Data null; otherwise Data holds the key of another
				// element this one is a synonym of.
				PrimaryKey synonym = row.IsNull("Synonym") ? (PrimaryKey)null : new PrimaryKey(row, "Synonym", PrimaryKey.EOwner.eUnknown);
				// Two display strings, so list-view items get a second column that starts empty
				// and is filled below.
				PKListItem<PrimaryKey> item = new PKListItem<PrimaryKey>(row, new string[]{text, ""});
				item.Data = synonym;
				// Categories other than these three are skipped and appear in no list.
				switch(eCat)
				{
					case SelfTests.ECategory.Misconduct:
						cb_Reason.Items.Add(item);
						break;
					case SelfTests.ECategory.Relationship:
						lv_Rels.Items.Add(item);
						break;
					case SelfTests.ECategory.TimeBar:
						cb_TimeBar.Items.Add(item);
						break;
				}
			}
			// Fills each relationship's second column with its synonym's name. For example, if A's
			// Synonym is B's key, A's row shows "B" there; a synonym with no matching relationship
			// item leaves the column empty.
			foreach (PKListItem<PrimaryKey> item in lv_Rels.Items)
			{
				if (item.Data != null)
				{
					foreach (PKListItem<PrimaryKey> item2 in lv_Rels.Items)
					{
						if (item2.Key == item.Data)
						{
							item.SubItems[1].Text = item2.Text;
							break;
						}
					}
				}
			}
		}

		// Setup up the PolyAuths combobox for an existing PolyAuth in the database.
		// If the PolyAuth is not in the list, it is added from the fields of the row.
		private void SetupPolyAuths(int index, DataRow row)
		{
			ComboBox polyAuthCB = mPolyAuthCB[index];
			// PolyAuth was found so the ContractKey should be in the row, except in weird cases where we lack it.
			if (!row.IsNull($"FK_Contracts{index}"))
			{
				mContractKey[index] = new PrimaryKey(row, $"FK_Contracts{index}", PrimaryKey.EOwner.eUnknown);
			}
			LoadPolyAuths(index);

			// With no FK_PolyAuths value the combo is left with no selection.
			if (!row.IsNull($"FK_PolyAuths{index}"))
			{
				PrimaryKey polyAuthKey = new PrimaryKey(row, $"FK_PolyAuths{index}", PrimaryKey.EOwner.eUnknown);
				foreach (PKListItem item in polyAuthCB.Items)
				{
					if (item.Key == polyAuthKey)
					{
						polyAuthCB.SelectedItem = item;
						return;
					}
				}
				// The stored poly-auth was not among the active ones for the contract, so an entry
				// is built from the joined row columns and selected.
				PrimaryKey testKey = new PrimaryKey(row, $"FK_TestTypes{index}", PrimaryKey.EOwner.eUnknown);
				PKListItem polyAuthItem = new PKListItem(testKey, $"{row[$"EAC{index}"]} - {row[$"Name{index}"]}");
				polyAuthCB.Items.Add(polyAuthItem);
				polyAuthCB.SelectedItem = polyAuthItem;
			}
		}

		// Load the existing AllaNorion Test from the Database.
		private void LoadData()
		{
			// Returns the test's flags plus, for each of its two poly_auths, the contract, test
			// type, EAC and name, suffixed 0 and 1 so SetupPolyAuths can pick columns by index.
			// The second poly_auth uses LEFT JOINs, so its columns may be null.
			string sql = @"SELECT Active, Scope, FK_PolyAuths0, FK_PolyAuths1,testtypes.Name AS Name0, testtypes1.Name AS Name1,poly_auths.FK_TestTypes AS FK_TestTypes0, poly_auths1.FK_TestTypes AS FK_TestTypes1,poly_auths.FK_Contracts AS FK_Contracts0, poly_auths1.FK_Contracts AS FK_Contracts1,poly_auths.EAC AS EAC0, poly_auths1.EAC AS EAC1 FROM mytest_types INNER JOIN poly_auths ON mytest_types.FK_PolyAuths=poly_auths.PK_Index INNER JOIN testtypes ON poly_auths.FK_TestTypes=testtypes.PK_Index LEFT JOIN poly_auths AS poly_auths1 ON mytest_types.FK_PolyAuths1=poly_auths1.PK_Index LEFT JOIN testtypes AS testtypes1 ON poly_auths1.FK_TestTypes=testtypes1.PK_Index WHERE " + PrimaryKey.WhereClauseForTable("mytest_types");
			Query query = new Query(mConnMgr, sql, "mytest_types", false);
			mTestKey.AddWhereParms(query);
			DataTable dt = query.Run();
			query.Close();
			// Zero or several matches leave the form unpopulated: no scope, reason or relationship
			// lists are loaded.
			if (dt.Rows.Count != 1)
			{
				return;
			}

			DataRow row = dt.Rows[0];
			SetupPolyAuths(0, row);
			SetupPolyAuths(1, row);

			c_Active.Checked = Query.ExtractBool(row, "Active", false);
			// Scope items must exist before the stored Scope can be matched against their Data.
			LoadScopes();
			SelfTests.EScope eScope = (SelfTests.EScope)(int)row["Scope"];
			foreach(PKListItem<SelfTests.EScope> item in cb_Scope.Items)
			{
				if (eScope == item.Data)
				{
					cb_Scope.SelectedItem = item;
					break ;
				}
			}
			// Reason, time bar and relationship lists must be filled before the links below can be
			// matched to their items.
			LoadElements();

			// Each linked element is matched by key in the list its category belongs to; keys not
			// found leave that selection unchanged.
			sql = @"SELECT mytest_elements.PK_Index, Category FROM mytest_defs INNER JOIN mytest_elements ON mytest_elements.PK_Index=mytest_defs.FK_MyTestElements WHERE FK_MyTestTypes=@FK_MyTestTypes";
			query = new Query(mConnMgr, sql, "mytest_elements", false);
			query.AddInputParameter("@FK_MyTestTypes", mTestKey);
			dt = query.Run();
			query.Close();
			foreach (DataRow check in dt.Rows)
			{
				SelfTests.ECategory eCat = (SelfTests.ECategory)(int)check["Category"];
				PrimaryKey key = new PrimaryKey(check, PrimaryKey.EOwner.eUnknown);
				if (eCat == SelfTests.ECategory.Misconduct)
				{
					foreach (PKListItem item in cb_Reason.Items)
					{
						if (item.Key == key)
						{
							cb_Reason.SelectedItem = item;
							break;
						}
					}
				}
				else if (eCat == SelfTests.ECategory.TimeBar)
				{
					foreach (PKListItem item in cb_TimeBar.Items)
					{
						if (item.Key == key)
						{
							cb_TimeBar.SelectedItem = item;
							break;
						}
					}
				}
				else
				{
					// Any category that is neither Misconduct nor TimeBar is looked up among the
					// relationship items and checked there.
					foreach (PKListItem<PrimaryKey> item in lv_Rels.Items)
					{
						if (item.Key == key)
						{
							item.Checked = true;
							break;
						}
					}
				}
			}
		}

		private void cb_PolyAuth_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			DoPolyAuthChanged(0);
		}

		private void cb_PolyAuth1_SelectedIndexChanged(object sender, EventArgs e)
		{
			DoPolyAuthChanged(1);
		}

		/// <summary>
		/// Acts only when the placeholder at index 0 is selected. Cancelling the picker keeps the
		/// current contract and list; choosing a contract stores it for this slot and reloads the
		/// combo.
		/// </summary>
		private void DoPolyAuthChanged(int index)
		{
			ComboBox polyAuthCB = mPolyAuthCB[index];
			if (polyAuthCB.SelectedIndex != 0)
			{
				return ;
			}

			PickContractSite pick = new PickContractSite(mConnMgr, Contract.EContractType.ePolygraph, PrimaryKey.EOwner.eContract, false);
			if (pick.ShowDialog(this) == DialogResult.Cancel)
			{
				return ;
			}
			mContractKey[index] = pick.ContractKey;
			LoadPolyAuths(index);
		}

		/// <summary>
		/// Grays every relationship whose synonym is checked. Checking B grays every item whose
		/// Data equals B's key. Unchecking rebuilds all colors from scratch, because another
		/// checked item may still require an item to stay gray. Only the color changes; checked
		/// states are left as they are.
		/// </summary>
		private void lv_Rels_ItemChecked(object sender, System.Windows.Forms.ItemCheckedEventArgs e)
		{
			PKListItem<PrimaryKey> item = (PKListItem<PrimaryKey>)e.Item;
			// First make sure there are no Item.Data that match the newly checked one.  If found, then this one should be disabled.
			if (item.Checked)
			{
				foreach (PKListItem<PrimaryKey> target in lv_Rels.Items)
				{
					if (target.Data == item.Key)
					{
						target.ForeColor = System.Drawing.Color.Gray;
					}
				}
			}
			else
			{
				// If unchecking, remove all the gray colors. Then recreate them as needed.
				lv_Rels.BeginUpdate();
				foreach (PKListItem<PrimaryKey> target in lv_Rels.Items)
				{
					target.ForeColor = Color.Black;
				}
				foreach (PKListItem<PrimaryKey> target in lv_Rels.Items)
				{
					if (target.Data == null)
						continue ;
					foreach (PKListItem<PrimaryKey> check in lv_Rels.Items)
					{
						if (check.Checked && target.Data == check.Key)
						{
							target.ForeColor = Color.Gray;
						}
					}
				}
				lv_Rels.EndUpdate();
			}
		}

		private void b_Save_Click(object sender, EventArgs e)
		{
			SelfTests.EScope eScope = ((PKListItem<SelfTests.EScope>)cb_Scope.SelectedItem).Data;
			// The second poly-auth is null when cb_PolyAuth1 has no selection; the first combo has
			// no such check.
			PrimaryKey[] polyAuthKey = {((PKListItem)cb_PolyAuth.SelectedItem).Key, cb_PolyAuth1.SelectedIndex < 0 ? (PrimaryKey)null : ((PKListItem)cb_PolyAuth1.SelectedItem).Key};

			string sql = (mTestKey == null) ? "INSERT" : " UPDATE";
			// FK_PolyAuths and FK_PolyAuths0 both receive the first poly-auth key.
			sql += " mytest_types SET Active=@Active, Scope=@Scope, FK_PolyAuths=@FK_PolyAuths, FK_PolyAuths0=@FK_PolyAuths0, FK_PolyAuths1=@FK_PolyAuths1";
			if (mTestKey != null)
			{
				sql += " WHERE " + PrimaryKey.WhereClause;
			}

			NonQuery nonQuery = new NonQuery(mConnMgr, sql);
			if (mTestKey != null)
			{
				mTestKey.AddWhereParms(nonQuery);
			}
			nonQuery.AddInputParameter("@Active", c_Active.Checked);
			nonQuery.AddInputParameter("@Scope", eScope);
			nonQuery.AddInputParameter("@FK_PolyAuths", polyAuthKey[0]);
			nonQuery.AddInputParameter("@FK_PolyAuths0", polyAuthKey[0]);
			nonQuery.AddInputParameter("@FK_PolyAuths1", polyAuthKey[1]);
			// The returned key is kept so the links written below, and any later save from this
			// form, refer to the same row.
			mTestKey = nonQuery.Run(mTestKey);

			// Links are replaced, not merged: every existing mytest_defs row for this test is
			// removed before the current selections are written.
			sql = @"DELETE FROM mytest_defs WHERE FK_MyTestTypes=@FK_MyTestTypes";
			nonQuery.Reset(sql);
			nonQuery.AddInputParameter("@FK_MyTestTypes", mTestKey);
			nonQuery.Run();

			sql =@"INSERT mytest_defs SET FK_MyTestTypes=@FK_MyTestTypes, FK_MyTestElements=@FK_MyTestElements";
			PKListItem item = (PKListItem)cb_Reason.SelectedItem;
			nonQuery.Reset(sql);
			nonQuery.AddInputParameter("@FK_MyTestTypes", mTestKey);
			nonQuery.AddInputParameter("@FK_MyTestElements", item.Key);
			nonQuery.Run();

			sql =@"INSERT mytest_defs SET FK_MyTestTypes=@FK_MyTestTypes, FK_MyTestElements=@FK_MyTestElements";
			item = (PKListItem)cb_TimeBar.SelectedItem;
			nonQuery.Reset(sql);
			nonQuery.AddInputParameter("@FK_MyTestTypes", mTestKey);
			nonQuery.AddInputParameter("@FK_MyTestElements", item.Key);
			nonQuery.Run();

			// Reuses the INSERT text from the time-bar step for each checked relationship.
			foreach (PKListItem item2 in lv_Rels.Items)
			{
				if (item2.Checked)
				{
					nonQuery.Reset(sql);
					nonQuery.AddInputParameter("@FK_MyTestTypes", mTestKey);
					nonQuery.AddInputParameter("@FK_MyTestElements", item2.Key);
					nonQuery.Run();
				}
			}
			nonQuery.Close();
			// Setting DialogResult.OK lets the caller tell a save from the Cancel button, which
			// returns DialogResult.Cancel.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Adds a new active element with category code 20 and places it at the top of cb_Reason,
		/// selected. Cancelling or entering only whitespace writes nothing.
		/// </summary>
		private void ll_NewReason_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			GetString getter = new GetString(GetString.EButtonStyle.eOKCancel, "Create New Reason", "Enter the new Reason:", "");
			if (getter.ShowDialog(this) == DialogResult.Cancel)
				return ;

			string reason = getter.String;
			if (string.IsNullOrWhiteSpace(reason))
				return ;

			string sql = @"INSERT mytest_elements SET Name=@Name, Category=@Category, Active=@Active";
			NonQuery nonQuery = new NonQuery(mConnMgr, sql);
			nonQuery.AddInputParameter("@Name", reason);
			nonQuery.AddInputParameter("@Category", 20);
			nonQuery.AddInputParameter("@Active", true);
			PrimaryKey newKey = nonQuery.Run((PrimaryKey)null);
			nonQuery.Close();

			PKListItem item = new PKListItem(newKey, reason);
			// Inserted only into this combo; the element's key comes from the insert rather than
			// from reloading the list.
			cb_Reason.Items.Insert(0, item);
			cb_Reason.SelectedIndex = 0;
		}

		/// <summary>
		/// Same as ll_NewReason_LinkClicked but stores category code 30 and adds the item to
		/// cb_TimeBar.
		/// </summary>
		private void ll_NewTimebar_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			GetString getter = new GetString(GetString.EButtonStyle.eOKCancel, "Create New Time Bar", "Enter the new Time Bar:", "");
			if (getter.ShowDialog(this) == DialogResult.Cancel)
				return ;

			string timebar = getter.String;
			if (string.IsNullOrWhiteSpace(timebar))
				return ;

			string sql = @"INSERT mytest_elements SET Name=@Name, Category=@Category, Active=@Active";
			NonQuery nonQuery = new NonQuery(mConnMgr, sql);
			nonQuery.AddInputParameter("@Name", timebar);
			nonQuery.AddInputParameter("@Category", 30);
			nonQuery.AddInputParameter("@Active", true);
			PrimaryKey newKey = nonQuery.Run((PrimaryKey)null);
			nonQuery.Close();

			PKListItem item = new PKListItem(newKey, timebar);
			cb_TimeBar.Items.Insert(0, item);
			cb_TimeBar.SelectedIndex = 0;
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Managed components are disposed only on an explicit Dispose, not during
			// finalization.
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Builds the controls from resources and wires the handlers. Enter triggers b_Save and
		/// Escape triggers b_Cancel, whose DialogResult closes the dialog without saving.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AllaNor_DefTest));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.cb_Scope = new System.Windows.Forms.ComboBox();
			this.cb_Reason = new System.Windows.Forms.ComboBox();
			this.lv_Rels = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.cb_PolyAuth = new System.Windows.Forms.ComboBox();
			this.c_Active = new System.Windows.Forms.CheckBox();
			this.cb_PolyAuth1 = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cb_TimeBar = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.ll_NewReason = new System.Windows.Forms.LinkLabel();
			this.ll_NewTimebar = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			resources.ApplyResources(this.b_Save, "b_Save");
			this.b_Save.Name = "b_Save";
			this.b_Save.UseVisualStyleBackColor = true;
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			resources.ApplyResources(this.b_Cancel, "b_Cancel");
			this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.b_Cancel.Name = "b_Cancel";
			this.b_Cancel.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.cb_Scope, "cb_Scope");
			this.cb_Scope.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Scope.FormattingEnabled = true;
			this.cb_Scope.Items.AddRange(new object[] {
            resources.GetString("cb_Scope.Items"),
            resources.GetString("cb_Scope.Items1"),
            resources.GetString("cb_Scope.Items2"),
            resources.GetString("cb_Scope.Items3")});
			this.cb_Scope.Name = "cb_Scope";
			resources.ApplyResources(this.cb_Reason, "cb_Reason");
			this.cb_Reason.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_Reason.FormattingEnabled = true;
			this.cb_Reason.Name = "cb_Reason";
			resources.ApplyResources(this.lv_Rels, "lv_Rels");
			this.lv_Rels.CheckBoxes = true;
			this.lv_Rels.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
			this.lv_Rels.FullRowSelect = true;
			this.lv_Rels.Name = "lv_Rels";
			this.lv_Rels.UseCompatibleStateImageBehavior = false;
			this.lv_Rels.View = System.Windows.Forms.View.Details;
			this.lv_Rels.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lv_Rels_ItemChecked);
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			resources.ApplyResources(this.cb_PolyAuth, "cb_PolyAuth");
			this.cb_PolyAuth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_PolyAuth.FormattingEnabled = true;
			this.cb_PolyAuth.Name = "cb_PolyAuth";
			this.cb_PolyAuth.SelectedIndexChanged += new System.EventHandler(this.cb_PolyAuth_SelectedIndexChanged);
			resources.ApplyResources(this.c_Active, "c_Active");
			this.c_Active.Checked = true;
			this.c_Active.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_Active.Name = "c_Active";
			this.c_Active.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.cb_PolyAuth1, "cb_PolyAuth1");
			this.cb_PolyAuth1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_PolyAuth1.FormattingEnabled = true;
			this.cb_PolyAuth1.Name = "cb_PolyAuth1";
			this.cb_PolyAuth1.SelectedIndexChanged += new System.EventHandler(this.cb_PolyAuth1_SelectedIndexChanged);
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			resources.ApplyResources(this.cb_TimeBar, "cb_TimeBar");
			this.cb_TimeBar.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_TimeBar.FormattingEnabled = true;
			this.cb_TimeBar.Name = "cb_TimeBar";
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			resources.ApplyResources(this.ll_NewReason, "ll_NewReason");
			this.ll_NewReason.Name = "ll_NewReason";
			this.ll_NewReason.TabStop = true;
			this.ll_NewReason.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ll_NewReason_LinkClicked);
			resources.ApplyResources(this.ll_NewTimebar, "ll_NewTimebar");
			this.ll_NewTimebar.Name = "ll_NewTimebar";
			this.ll_NewTimebar.TabStop = true;
			this.ll_NewTimebar.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ll_NewTimebar_LinkClicked);
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.ll_NewTimebar);
			this.Controls.Add(this.ll_NewReason);
			this.Controls.Add(this.cb_TimeBar);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.cb_PolyAuth1);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.c_Active);
			this.Controls.Add(this.cb_PolyAuth);
			this.Controls.Add(this.lv_Rels);
			this.Controls.Add(this.cb_Reason);
			this.Controls.Add(this.cb_Scope);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "AllaNor_DefTest";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
