/*
 * Creates or edits one row of the testexports table through a dialog, together with that export's
 * individual tests, aggregate tests and badge-type limits. The constructor shows the option group
 * that matches the test basis. When a key is given, LoadData reads the row, unpacks each integer
 * flag column into checkboxes and loads the three child lists. Deleting child tests and changing
 * limits only marks items in memory until DoSave writes the main row and then applies those marks.
 * Adding a child test saves a new export first, because the child dialogs need its key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace HQ
{
	/// <summary>
	/// Summary description for DefineTestExport.
	/// </summary>
	public class DefineTestExport : Form
	{
		/// <summary>
		/// Connection passed to every Query and NonQuery the dialog runs.
		/// </summary>
		private ConnMgr mConnMgr;
		/// <summary>
		/// Null while the export is unsaved; DoSave replaces it with the key returned by
		/// NonQuery.Run, and null versus non-null chooses INSERT or UPDATE.
		/// </summary>
		private PrimaryKey mExportKey;
		/// <summary>
		/// Set from FK_Clients or from the client picker; DoSave writes it only while c_Client is
		/// checked.
		/// </summary>
		private PrimaryKey mClientKey;
		/// <summary>
		/// Chooses which option group the constructor shows and which limit editor b_LimitTypes
		/// opens; LoadData overwrites it from the stored row.
		/// </summary>
		private PrimaryKey.EOwner mTestBasis;
		/// <summary>
		/// Top-level aggregate name; an empty entry from the name dialog is stored as null.
		/// </summary>
		private string mTLName;
		/// <summary>
		/// True while LoadData fills controls, so c_Client_CheckedChanged does not open the client
		/// picker.
		/// </summary>
		private bool mLoading;
		/// <summary>
		/// Mirrors the rows of lv_IndTests; removed rows stay here flagged Deleted so DoSave can
		/// delete them.
		/// </summary>
		private List<PKListItem> mIndTests;
		private List<PKListItem> mAggTests;
		/// <summary>
		/// Each item's Data is a badge-type key, and its New and Deleted flags tell DoSave whether
		/// to insert, delete or skip it.
		/// </summary>
		private List<PKItem<PrimaryKey>> mLimits;
		/// <summary>
		/// Full badge flag set, including bits set only through the More Options dialog, which have
		/// no checkbox on this form.
		/// </summary>
		private Tests.EBIOptions mBIOptions;

		/// <summary>
		/// Designer controls; each c_ checkbox maps to one flag bit in LoadData and DoSave.
		/// </summary>
		private IContainer components;
		private GroupBox groupBox1;
		private CheckBox c_PIDOB;
		private CheckBox c_PISSN;
		private CheckBox c_PILName;
		private CheckBox c_PIMName;
		private CheckBox c_PIFName;
		private GroupBox gb_Badge;
		private CheckBox c_BIComments;
		private CheckBox c_BIStatus;
		private CheckBox c_BIExpDate;
		private CheckBox c_BIIssueDate;
		private CheckBox c_BINumber;
		private GroupBox groupBox3;
		private CheckBox c_TLResult;
		private CheckBox c_TLComments;
		private CheckBox c_TLFringe;
		private CheckBox c_TLDate;
		private CheckBox c_TLType;
		private GroupBox groupBox4;
		private Button b_IndDel;
		private Button b_IndEdit;
		private Button b_IndAdd;
		private ListView lv_IndTests;
		private GroupBox groupBox5;
		private Button b_AggDel;
		private Button b_AggEdit;
		private Button b_AggAdd;
		private ListView lv_AggTests;
		private GroupBox groupBox6;
		private CheckBox c_Client;
		private Button b_Save;
		private Button b_Cancel;
		private CheckBox c_BIType;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private ColumnHeader columnHeader3;
		private ColumnHeader columnHeader4;
		private ColumnHeader columnHeader5;
		private ColumnHeader columnHeader6;
		private CheckBox c_TLPF;
		private Label l_ClientName;
		private TextBox t_Name;
		private Label l_Name;
		private CheckBox c_BIClientName;
		private CheckBox c_Active;
		private CheckBox c_Header;
		private CheckBox c_TLFoldFringe;
		private CheckBox c_TLAggAll;
		private GroupBox gb_PolyOptions;
		private CheckBox c_PolyClient;
		private CheckBox c_PolyTestType;
		private CheckBox c_PolyComments;
		private CheckBox c_PolyStatus;
		private CheckBox c_PolyScore;
		private CheckBox c_PolyExaminer;
		private CheckBox c_PolyTestDate;
		private GroupBox gb_RandOptions;
		private CheckBox c_RandTestType;
		private CheckBox c_RandComments;
		private CheckBox c_RandStatus;
		private CheckBox c_RandPool;
		private CheckBox c_RandReason;
		private CheckBox c_RandTestDate;
		private Button b_LimitTypes;
		private CheckBox c_LimitTypes;
		private Button b_BIMoreOptions;
		private Button b_TLName;
		private CheckBox c_PIAddr;
		private CheckBox c_Random;
		private TextBox t_Random;
		private Label label1;


		/// <summary>
		/// Runs InitializeComponent first because the switch and LoadData use the controls it
		/// creates.
		/// </summary>
		public DefineTestExport(ConnMgr inConnMgr, PrimaryKey.EOwner inTestBasis, PrimaryKey inExportKey)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mConnMgr = inConnMgr;
			mExportKey = inExportKey;
			mTestBasis = inTestBasis;

			// The polygraph, random-test and badge bases each make their own group visible, and
			// only the badge basis shows the limit controls; any other basis makes nothing visible
			// here.
			switch (mTestBasis)
			{
				case PrimaryKey.EOwner.ePolygraph:
					gb_PolyOptions.Visible = true;
					break;

				case PrimaryKey.EOwner.eRandomTestType:
					gb_RandOptions.Visible = true;
					break;

				case PrimaryKey.EOwner.eBadge:
					gb_Badge.Visible = true;
					c_LimitTypes.Visible = true;
					b_LimitTypes.Visible = true;
					break;
			}

			// The lists must exist before LoadData, which clears and fills them.
			mIndTests = new List<PKListItem>();
			mAggTests = new List<PKListItem>();

			mLimits = new List<PKItem<PrimaryKey>>();

			// With no key the form keeps its designer defaults, with Header and Active checked.
			if (mExportKey != null)
			{
				LoadData();
			}
		}

		/// <summary>
		/// Reads the export by key, with the client name from a left join, so an export with no
		/// client still returns a row.
		/// </summary>
		private void LoadData()
		{
			string sql = "SELECT testexports.*, clients.Name AS ClientName FROM testexports " +
				"LEFT JOIN clients ON testexports.FK_Clients=clients.PK_Index " +
				"WHERE testexports." + PrimaryKey.WhereClause;

			Query qExport = new Query(mConnMgr, sql, "testexports");
			mExportKey.AddWhereParms(qExport);
			DataTable dbt = qExport.Run();
			qExport.Close();
			// On zero or several rows the form stays at its defaults and mLoading is never set.
			if (dbt.Rows.Count != 1)
			{
				return;
			}

			// Must be set before c_Client.Checked changes below, or the handler would open the
			// client picker during loading.
			mLoading = true;

			DataRow dr = dbt.Rows[0];
			// The group made visible in the constructor still follows the basis that was passed
			// in, not this stored value.
			mTestBasis = (PrimaryKey.EOwner) ((int) dr["TestBasis"]);
			mTLName = dr["TLName"] as string;
			t_Name.Text = dr["Name"] as string;
			l_ClientName.Text = dr["ClientName"] as string;
			if (!dr.IsNull("FK_Clients"))
			{
				mClientKey = new PrimaryKey(dr, "FK_Clients");
			}
			// The checkbox reflects only whether FK_Clients was non-null.
			c_Client.Checked = (mClientKey != null);
			c_Active.Checked = Query.ExtractBool(dr,"Active", false);
			if (!dr.IsNull("RandomPct"))
			{
				// RandomPct is stored as a fraction and shown as a percentage; 0.25 displays as
				// "25".
				t_Random.Text = ((float)dr["RandomPct"]*100).ToString();
			}
			// The setter stores every badge bit and ticks the seven badge checkboxes.
			BIOptions = (Tests.EBIOptions) dr["BIOptions"];

			// Each option column holds an int bitmask, and each checkbox takes one bit of it.
			Tests.EExportOptions exportOptions = (Tests.EExportOptions) ((int) dr["Options"]);
			c_Header.Checked = ((exportOptions & Tests.EExportOptions.eHeader) != 0);
			c_LimitTypes.Checked = ((exportOptions & Tests.EExportOptions.eHasLimits) != 0);
			c_Random.Checked = ((exportOptions & Tests.EExportOptions.eRandomSelection) != 0);

			Tests.EPIOptions piOptions = (Tests.EPIOptions) ((int) dr["PIOptions"]);
			c_PIFName.Checked = ((piOptions & Tests.EPIOptions.eFName) != 0);
			c_PIMName.Checked = ((piOptions & Tests.EPIOptions.eMName) != 0);
			c_PILName.Checked = ((piOptions & Tests.EPIOptions.eLName) != 0);
			c_PISSN.Checked = ((piOptions & Tests.EPIOptions.eSSN) != 0);
			c_PIDOB.Checked = ((piOptions & Tests.EPIOptions.eDOB) != 0);
			c_PIAddr.Checked = ((piOptions & Tests.EPIOptions.eAddr) != 0);

			Tests.EPolyIOptions polyOptions = (Tests.EPolyIOptions) ((int) dr["PolyIOptions"]);
			c_PolyClient.Checked = ((polyOptions & Tests.EPolyIOptions.eClientName) != 0);
			c_PolyComments.Checked = ((polyOptions & Tests.EPolyIOptions.eComments) != 0);
			c_PolyExaminer.Checked = ((polyOptions & Tests.EPolyIOptions.eExaminer) != 0);
			c_PolyScore.Checked = ((polyOptions & Tests.EPolyIOptions.eReason) != 0);
			c_PolyStatus.Checked = ((polyOptions & Tests.EPolyIOptions.eStatus) != 0);
			c_PolyTestDate.Checked = ((polyOptions & Tests.EPolyIOptions.eTestDate) != 0);
			c_PolyTestType.Checked = ((polyOptions & Tests.EPolyIOptions.eType) != 0);

			Tests.ERandIOptions randOptions = (Tests.ERandIOptions) ((int) dr["RandIOptions"]);
			c_RandPool.Checked = ((randOptions & Tests.ERandIOptions.ePool) != 0);
			c_RandReason.Checked = ((randOptions & Tests.ERandIOptions.eReason) != 0);
			c_RandStatus.Checked = ((randOptions & Tests.ERandIOptions.eStatus) != 0);
			c_RandTestDate.Checked = ((randOptions & Tests.ERandIOptions.eTestDate) != 0);
			c_RandTestType.Checked = ((randOptions & Tests.ERandIOptions.eType) != 0);
			c_RandComments.Checked = ((randOptions & Tests.ERandIOptions.eComments) != 0);


			Tests.ETestOptions tlOptions = (Tests.ETestOptions) ((int) dr["TLOptions"]);
			c_TLComments.Checked = ((tlOptions & Tests.ETestOptions.eComments) != 0);
			c_TLDate.Checked = ((tlOptions & Tests.ETestOptions.eDate) != 0);
			c_TLFringe.Checked = ((tlOptions & Tests.ETestOptions.eFringe) != 0);
			c_TLFoldFringe.Checked = ((tlOptions & Tests.ETestOptions.eFoldFringe) != 0);
			// Set after the checkbox assignments above, whose CheckedChanged handlers may already
			// have changed it.
			c_TLFoldFringe.Enabled = c_TLFringe.Checked;
			c_TLResult.Checked = ((tlOptions & Tests.ETestOptions.eResult) != 0);
			c_TLType.Checked = ((tlOptions & Tests.ETestOptions.eType) != 0);
			c_TLPF.Checked = ((tlOptions & Tests.ETestOptions.eUsePF) != 0);
			// Pass/fail only applies when the result is included; DoSave enforces the same
			// pairing.
			c_TLPF.Enabled = c_TLResult.Checked;
			c_TLAggAll.Checked = ((tlOptions & Tests.ETestOptions.eTLAggregate) != 0);

			// The child lists load while mLoading is still true.
			LoadIndTests();
			LoadAggTests();
			LoadLimits();
			mLoading = false;

			// Without edit permission the child-test controls and Save are disabled; the option
			// checkboxes stay editable but can no longer be saved.
			if (AccessControl.Deny(mExportKey, PrimaryKey.EOwner.eTestExport, AccessControl.EACLPerms.eEdit))
			{
				lv_AggTests.Enabled = false;
				b_AggAdd.Enabled = false;
				b_AggDel.Enabled = false;
				b_AggEdit.Enabled = false;
				lv_IndTests.Enabled = false;
				b_IndAdd.Enabled = false;
				b_IndDel.Enabled = false;
				b_IndEdit.Enabled = false;

				b_Save.Enabled = false;
			}
		}

		/// <summary>
		/// Rebuilds mLimits from testexports_limits, building each item from its row and taking
		/// Data from OwnerKey, the badge-type key that LimitBadgeTypes compares.
		/// </summary>
		private void LoadLimits()
		{
			// A new export has no stored limits.
			if (mExportKey == null)
			{
				return;
			}

			mLimits.Clear();
			string sql = "SELECT PK_Index, OwnerKey FROM testexports_limits WHERE FK_TestExports=@FK_TestExports";
			Query qLimits = new Query(mConnMgr, sql, "testexports_limits");
			qLimits.AddInputParameter("@FK_TestExports", mExportKey);

			DataTable dbt = qLimits.Run();
			qLimits.Close();
			foreach (DataRow dr in dbt.Rows)
			{
				PKItem<PrimaryKey> limit = new PKItem<PrimaryKey>(dr);
				limit.Data = new PrimaryKey(dr, "OwnerKey");
				mLimits.Add(limit);
			}

		}

		/// <summary>
		/// Clearing and refilling drops any Deleted marks not yet saved, so a removed aggregate
		/// reappears if its row still exists.
		/// </summary>
		private void LoadAggTests()
		{
			if (mExportKey == null)
			{
				return;
			}
			lv_AggTests.Items.Clear();
			mAggTests.Clear();

			string sql = "SELECT PK_Index, Name FROM testexports_agg WHERE FK_TestExports=@FK_TestExports ORDER BY Name";
			Query qIndTests = new Query(mConnMgr, sql, "testexports_agg");
			qIndTests.AddInputParameter("@FK_TestExports", mExportKey);

			DataTable dbt = qIndTests.Run();
			qIndTests.Close();
			foreach (DataRow dr in dbt.Rows)
			{
				PKListItem item = new PKListItem(dr, dr["Name"] as string);
				mAggTests.Add(item);
				lv_AggTests.Items.Add(item);
			}
		}

		/// <summary>
		/// Has no null-key guard; it runs from LoadData and after the add and edit dialogs, when
		/// mExportKey is already set.
		/// </summary>
		private void LoadIndTests()
		{
			lv_IndTests.Items.Clear();
			mIndTests.Clear();

			// The left join leaves Name null for a row whose test type is missing.
			string sql = "SELECT testexports_ind.PK_Index, testtypes.Name, testexports_ind.Options FROM testexports_ind " +
				"LEFT JOIN testtypes ON testexports_ind.FK_TestTypes=testtypes.PK_Index " +
				"WHERE FK_TestExports=@FK_TestExports ORDER BY testtypes.Name";
			Query qIndTests = new Query(mConnMgr, sql, "testexports_ind");
			qIndTests.AddInputParameter("@FK_TestExports", mExportKey);

			DataTable dbt = qIndTests.Run();
			qIndTests.Close();
			foreach (DataRow dr in dbt.Rows)
			{
				string[] subItems = {
						dr["Name"] as string, "No", "No", "No", "No"
					};
				string summary = "No";
				string comparison = "No";
				string point = "No";
				string relative = "No";

				// Four bits of Options fill the Yes/No columns: 16 summary, 32 comparison, 8
				// point, 4 relative; Options 20 (16|4) shows Yes, No, No, Yes.
				int opts = (int) dr["Options"];
				if ((opts & 16) != 0)
				{
					summary = "Yes";
				}
				if ((opts & 32) != 0)
				{
					comparison = "Yes";
				}
				if ((opts & 8) != 0)
				{
					point = "Yes";
				}
				if ((opts & 4) != 0)
				{
					relative = "Yes";
				}
				subItems[1] = summary;
				subItems[2] = comparison;
				subItems[3] = point;
				subItems[4] = relative;

				PKListItem item = new PKListItem(dr, subItems);
				mIndTests.Add(item);
				lv_IndTests.Items.Add(item);
			}
		}

		/// <summary>
		/// Closes with OK only after a successful save; a failed save leaves the dialog open.
		/// </summary>
		private void b_Save_Click(object sender, EventArgs e)
		{
			if (!DoSave())
			{
				return;
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Merges the badge checkboxes with the stored flags, so that bits without a checkbox
		/// survive a save.
		/// </summary>
		private Tests.EBIOptions BIOptions
		{
			get
			{
				// Clears only the seven checkbox bits; if mBIOptions holds eComments plus a More
				// Options bit and c_BIComments is unchecked, only the More Options bit remains.
				Tests.EBIOptions options = mBIOptions & ~(Tests.EBIOptions.eComments | Tests.EBIOptions.eExpDate | Tests.EBIOptions.eIssueDate |
					Tests.EBIOptions.eNumber | Tests.EBIOptions.eStatus | Tests.EBIOptions.eType | Tests.EBIOptions.eClientName);

				if (c_BIComments.Checked)
				{
					options |= Tests.EBIOptions.eComments;
				}
				if (c_BIExpDate.Checked)
				{
					options |= Tests.EBIOptions.eExpDate;
				}
				if (c_BIIssueDate.Checked)
				{
					options |= Tests.EBIOptions.eIssueDate;
				}
				if (c_BINumber.Checked)
				{
					options |= Tests.EBIOptions.eNumber;
				}
				if (c_BIStatus.Checked)
				{
					options |= Tests.EBIOptions.eStatus;
				}
				if (c_BIType.Checked)
				{
					options |= Tests.EBIOptions.eType;
				}
				if (c_BIClientName.Checked)
				{
					options |= Tests.EBIOptions.eClientName;
				}
				mBIOptions = options;
				return mBIOptions;
			}
			// Replaces the whole flag set and syncs all seven checkboxes to it.
			set
			{
				mBIOptions = value;
				Tests.EBIOptions options = mBIOptions;

				c_BIComments.Checked = ((options & Tests.EBIOptions.eComments) != 0);
				c_BIExpDate.Checked = ((options & Tests.EBIOptions.eExpDate) != 0);
				c_BIIssueDate.Checked = ((options & Tests.EBIOptions.eIssueDate) != 0);
				c_BINumber.Checked = ((options & Tests.EBIOptions.eNumber) != 0);
				c_BIStatus.Checked = ((options & Tests.EBIOptions.eStatus) != 0);
				c_BIType.Checked = ((options & Tests.EBIOptions.eType) != 0);
				c_BIClientName.Checked = ((options & Tests.EBIOptions.eClientName) != 0);
			}
		}

		/// <summary>
		/// Returns false only when the name is empty; non-numeric random text makes float.Parse
		/// throw instead.
		/// </summary>
		private bool DoSave()
		{
			// Marks the name label red until a save attempt has a name, then resets it to black.
			if (t_Name.Text.Length == 0)
			{
				MessageBox.Show(this,"Please enter a name for this Export.","Error Saving");
				l_Name.ForeColor = Color.Red;
				return false;
			}
			l_Name.ForeColor = Color.Black;

			Tests.EExportOptions exportOptions = Tests.EExportOptions.eNone;
			Tests.EPIOptions piOptions = Tests.EPIOptions.eNone;
			// Read through the getter so the More Options bits are kept.
			Tests.EBIOptions biOptions = BIOptions;
			Tests.EPolyIOptions polyOptions = Tests.EPolyIOptions.eNone;
			Tests.ETestOptions tlOptions = Tests.ETestOptions.eNone;

			if (c_Header.Checked)
			{
				exportOptions |= Tests.EExportOptions.eHeader;
			}
			if (c_LimitTypes.Checked)
			{
				exportOptions |= Tests.EExportOptions.eHasLimits;
			}
			if (c_Random.Checked)
			{
				exportOptions |= Tests.EExportOptions.eRandomSelection;
			}
			if (c_PIFName.Checked)
			{
				piOptions |= Tests.EPIOptions.eFName;
			}
			if (c_PIMName.Checked)
			{
				piOptions |= Tests.EPIOptions.eMName;
			}
			if (c_PILName.Checked)
			{
				piOptions |= Tests.EPIOptions.eLName;
			}
			if (c_PIDOB.Checked)
			{
				piOptions |= Tests.EPIOptions.eDOB;
			}
			if (c_PISSN.Checked)
			{
				piOptions |= Tests.EPIOptions.eSSN;
			}
			if (c_PIAddr.Checked)
			{
				piOptions |= Tests.EPIOptions.eAddr;
			}

			if (c_PolyClient.Checked)
			{
				polyOptions |= Tests.EPolyIOptions.eClientName;
			}
			if (c_PolyComments.Checked)
			{
				polyOptions |= Tests.EPolyIOptions.eComments;
			}
			if (c_PolyExaminer.Checked)
			{
				polyOptions |= Tests.EPolyIOptions.eExaminer;
			}
			if (c_PolyScore.Checked)
			{
				polyOptions |= Tests.EPolyIOptions.eReason;
			}
			if (c_PolyStatus.Checked)
			{
				polyOptions |= Tests.EPolyIOptions.eStatus;
			}
			if (c_PolyTestDate.Checked)
			{
				polyOptions |= Tests.EPolyIOptions.eTestDate;
			}
			if (c_PolyTestType.Checked)
			{
				polyOptions |= Tests.EPolyIOptions.eType;
			}

			Tests.ERandIOptions randOptions = Tests.ERandIOptions.eNone;
			if (c_RandPool.Checked)
			{
				randOptions |= Tests.ERandIOptions.ePool;
			}
			if (c_RandReason.Checked)
			{
				randOptions |= Tests.ERandIOptions.eReason;
			}
			if (c_RandStatus.Checked)
			{
				randOptions |= Tests.ERandIOptions.eStatus;
			}
			if (c_RandTestDate.Checked)
			{
				randOptions |= Tests.ERandIOptions.eTestDate;
			}
			if (c_RandTestType.Checked)
			{
				randOptions |= Tests.ERandIOptions.eType;
			}
			if (c_RandComments.Checked)
			{
				randOptions |= Tests.ERandIOptions.eComments;
			}

			if (c_TLComments.Checked)
			{
				tlOptions |= Tests.ETestOptions.eComments;
			}
			if (c_TLDate.Checked)
			{
				tlOptions |= Tests.ETestOptions.eDate;
			}
			if (c_TLFringe.Checked)
			{
				tlOptions |= Tests.ETestOptions.eFringe;
			}
			if (c_TLFoldFringe.Checked)
			{
				tlOptions |= Tests.ETestOptions.eFoldFringe;
			}
			if (c_TLResult.Checked)
			{
				tlOptions |= Tests.ETestOptions.eResult;
			}
			if (c_TLType.Checked)
			{
				tlOptions |= Tests.ETestOptions.eType;
			}
			// Pass/fail is saved only with the result, even if c_TLPF stayed checked while
			// disabled.
			if (c_TLPF.Checked && c_TLResult.Checked)
			{
				tlOptions |= Tests.ETestOptions.eUsePF;
			}
			if (c_TLAggAll.Checked)
			{
				tlOptions |= Tests.ETestOptions.eTLAggregate;
			}

			// One SET column list serves both the insert and the update; only the update gets a
			// key filter.
			string sql = (mExportKey == null) ? "INSERT " : "UPDATE ";
			sql += "testexports SET Active=@Active, Options=@Options, TestBasis=@TestBasis, " +
				"RandIOptions=@RandIOptions, TLName=@TLName, RandomPct=@RandomPct," +
				"Name=@Name, FK_Clients=@FK_Clients, " +
				"PIOptions=@PIOptions, BIOptions=@BIOptions, PolyIOptions=@PolyIOptions, TLOptions=@TLOptions";
			if (mExportKey != null)
			{
				sql += " WHERE " + PrimaryKey.WhereClause;
			}
			// This NonQuery is reused through Reset for every later statement and closed once at
			// the end.
			NonQuery nqModel = new NonQuery(mConnMgr, sql);
			if (mExportKey != null)
			{
				mExportKey.AddWhereParms(nqModel);
			}
			nqModel.AddInputParameter("@Name", t_Name.Text);
			nqModel.AddInputParameter("@TLName", mTLName);
			nqModel.AddInputParameter("@TestBasis", (int) mTestBasis);
			nqModel.AddInputParameter("@Active", c_Active.Checked);
			nqModel.AddInputParameter("@Options", (int) exportOptions);
			// An unchecked client saves null even if mClientKey still holds an earlier key.
			nqModel.AddInputParameter("@FK_Clients", c_Client.Checked ? mClientKey : null);
			nqModel.AddInputParameter("@PIOptions", (int) piOptions);
			nqModel.AddInputParameter("@BIOptions", (int) biOptions);
			nqModel.AddInputParameter("@PolyIOptions", (int) polyOptions);
			nqModel.AddInputParameter("@RandIOptions", (int) randOptions);
			nqModel.AddInputParameter("@TLOptions", (int) tlOptions);
			// An empty box stores null; otherwise the percentage becomes a fraction, so "25" is
			// saved as 0.25, parsed with the current culture.
			if (t_Random.Text.Length == 0)
			{
				nqModel.AddInputParameter("@RandomPct", (PrimaryKey) null);
			}
			else
			{
				nqModel.AddInputParameter("@RandomPct", float.Parse(t_Random.Text)/100.0);
			}
			// The returned key is used by the limit inserts below and by the add dialogs.
			mExportKey = nqModel.Run(mExportKey);

			// Individual tests removed in the list view are deleted from testexports_ind only now,
			// so Cancel keeps them.
			foreach (PKListItem item in mIndTests)
			{
				if (item.Deleted)
				{
					sql = "DELETE FROM testexports_ind WHERE " + PrimaryKey.WhereClause;
					nqModel.Reset(sql);
					item.Key.AddWhereParms(nqModel);
					nqModel.Run();
				}
			}

			foreach (PKListItem item in mAggTests)
			{
				if (item.Deleted)
				{
					// Member rows go first so none are left pointing at the aggregate deleted
					// next.
					sql = "DELETE FROM testexports_aggmem WHERE FK_TestExportsAgg=@FK_TestExportsAgg";
					nqModel.Reset(sql);
					item.Key.AddWhereParms(nqModel, "@FK_TestExportsAgg");
					nqModel.Run();

					sql = "DELETE FROM testexports_agg WHERE " + PrimaryKey.WhereClause;
					nqModel.Reset(sql);
					item.Key.AddWhereParms(nqModel);
					nqModel.Run();
				}
			}

			// A limit that is both new and deleted was never stored and is skipped; a stored
			// deleted one is removed; a new one is inserted; any others stay unchanged.
			foreach (PKItem<PrimaryKey> limit in mLimits)
			{
				if (limit.Deleted)
				{
					if (!limit.New)
					{
						sql = "DELETE FROM testexports_limits WHERE " + PrimaryKey.WhereClause;
						nqModel.Reset(sql);
						limit.Key.AddWhereParms(nqModel);
						nqModel.Run();
					}
					continue;
				}
				if (limit.New)
				{
					sql = "INSERT testexports_limits SET OwnerKey=@OwnerKey, FK_TestExports=@FK_TestExports";
					nqModel.Reset(sql);
					nqModel.AddInputParameter("@FK_TestExports", mExportKey);
					nqModel.AddInputParameter("@OwnerKey", limit.Data);
					nqModel.Run();
				}
			}
			nqModel.Close();

			return true;
		}

		/// <summary>
		/// Skipped while loading; checking opens the client picker, and unchecking only resets the
		/// label.
		/// </summary>
		private void c_Client_CheckedChanged(object sender, EventArgs e)
		{
			if (mLoading)
			{
				return;
			}
			if (c_Client.Checked)
			{
				string client;
				List<PrimaryKey> selectList = Tests.SelectClient(mConnMgr, out client, mTestBasis);

				// An empty or cancelled selection keeps the previous mClientKey while the label
				// still shows the returned name.
				if (selectList != null && selectList.Count >= 1)
				{
					mClientKey = selectList[0];
				}
				l_ClientName.Text = client;
			}
			else
			{
				l_ClientName.Text = "No client specified";
			}
		}

		private void c_TLResult_CheckedChanged(object sender, EventArgs e)
		{
			c_TLPF.Enabled = c_TLResult.Checked;
		}

		/// <summary>
		/// A new export is saved first because the child dialog needs its key; an empty name aborts
		/// the add.
		/// </summary>
		private void b_IndAdd_Click(object sender, EventArgs e)
		{
			if (mExportKey == null)
			{
				if (!DoSave())
				{
					return;
				}
			}
			DefineIndTestExport dialog = new DefineIndTestExport(mConnMgr, mExportKey, null);

			if (dialog.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			LoadIndTests();
		}

		/// <summary>
		/// Opens the child dialog for the selected row; MultiSelect is off, so only the first
		/// selection matters.
		/// </summary>
		private void EditIndTest()
		{
			if (lv_IndTests.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem item = (PKListItem) lv_IndTests.SelectedItems[0];
			DefineIndTestExport dialog = new DefineIndTestExport(mConnMgr, mExportKey, item.Key);

			if (dialog.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			LoadIndTests();
		}

		private void b_IndEdit_Click(object sender, EventArgs e)
		{
			EditIndTest();
		}

		private void lv_IndTests_DoubleClick(object sender, EventArgs e)
		{
			EditIndTest();
		}

		/// <summary>
		/// Hides the row and marks it Deleted; DoSave removes it from the database.
		/// </summary>
		private void b_IndDel_Click(object sender, EventArgs e)
		{
			if (lv_IndTests.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem item = (PKListItem) lv_IndTests.SelectedItems[0];
			item.Deleted = true;
			lv_IndTests.Items.Remove(item);
		}

		/// <summary>
		/// Same flow as b_IndAdd_Click, for aggregate tests.
		/// </summary>
		private void b_AggAdd_Click(object sender, EventArgs e)
		{
			if (mExportKey == null)
			{
				if (!DoSave())
				{
					return;
				}
			}
			DefineAggTestExport dialog = new DefineAggTestExport(mConnMgr, mExportKey, null);

			if (dialog.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			LoadAggTests();
		}

		private void EditAggTest()
		{
			if (lv_AggTests.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem item = (PKListItem) lv_AggTests.SelectedItems[0];
			DefineAggTestExport dialog = new DefineAggTestExport(mConnMgr, mExportKey, item.Key);

			if (dialog.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			LoadAggTests();
		}

		private void b_AggEdit_Click(object sender, EventArgs e)
		{
			EditAggTest();
		}

		private void lv_AggTests_DoubleClick(object sender, EventArgs e)
		{
			EditAggTest();
		}

		/// <summary>
		/// Only marks the aggregate; DoSave deletes its members and the aggregate row.
		/// </summary>
		private void b_AggDel_Click(object sender, EventArgs e)
		{
			if (lv_AggTests.SelectedItems.Count == 0)
			{
				return;
			}
			PKListItem item = (PKListItem) lv_AggTests.SelectedItems[0];
			item.Deleted = true;
			lv_AggTests.Items.Remove(item);
		}

		/// <summary>
		/// Fold fringe can be set only when both the top-level aggregate and the fringe are
		/// included.
		/// </summary>
		private void c_AggTL_CheckedChanged(object sender, EventArgs e)
		{
			c_TLFoldFringe.Enabled = (c_TLAggAll.Checked && c_TLFringe.Checked);
		}

		private void c_TLFringe_CheckedChanged(object sender, EventArgs e)
		{
			c_TLFoldFringe.Enabled = (c_TLAggAll.Checked && c_TLFringe.Checked);
		}

		/// <summary>
		/// The limit editor button follows the limit checkbox.
		/// </summary>
		private void rb_LimitTypes_CheckedChanged(object sender, EventArgs e)
		{
			b_LimitTypes.Enabled = c_LimitTypes.Checked;
		}

		/// <summary>
		/// Only the badge basis has a limit editor.
		/// </summary>
		private void b_LimitTypes_Click(object sender, EventArgs e)
		{
			if (mTestBasis == PrimaryKey.EOwner.eBadge)
			{
				LimitBadgeTypes();
			}
		}

		/// <summary>
		/// Lists active badge types and checks those with an undeleted limit; on OK, mLimits is
		/// rebuilt to match the checked types.
		/// </summary>
		private void LimitBadgeTypes()
		{
			string sql = "SELECT PK_Index, Descr FROM badgetypes WHERE Active=@Active ORDER BY Descr";
			Query qTypes = new Query(mConnMgr, sql, "badgetypes");
			qTypes.AddInputParameter("@Active", true);
			DataTable dbt = qTypes.Run();
			qTypes.Close();

			PKListDialog dialog = new PKListDialog("Reported Badge Types","Select the badge types that should be reported:",true, true);
			dialog.Checkboxes = true;
			dialog.AddColumn("Badge Type");

			foreach (DataRow dr in dbt.Rows)
			{
				bool selected = false;
				foreach (PKItem<PrimaryKey> limit in mLimits)
				{
					// Matches a limit to this badge type by its Data key against the row's
					// PK_Index.
					if (limit.Data == (long)dr["PK_Index"])
					{
						selected = !limit.Deleted;
						break;
					}
				}
				dialog.AddRow(dr, dr["Descr"] as string, selected);
			}

			// Cancel leaves mLimits untouched.
			if (dialog.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			// Marks every limit deleted and then restores the selected ones; with limits A and B
			// and selection B and C, A stays deleted, B is restored and C is added.
			foreach (PKItem<PrimaryKey> limit in mLimits)
			{
				limit.Deleted = true;
			}

			List<PKListItem> list = dialog.GetSelection();
			foreach (PKListItem item in list)
			{
				bool found = false;
				foreach (PKItem<PrimaryKey> limit in mLimits)
				{
					if (limit.Data == item.Key)
					{
						limit.Deleted = false;
						found = true;
						break;
					}
				}
				if (!found)
				{
					// A newly chosen badge type gets an item with no row key, to be inserted on
					// save.
					PKItem<PrimaryKey> limit = new PKItem<PrimaryKey>((PrimaryKey) null);
					limit.Data = item.Key;
					mLimits.Add(limit);
				}
			}


		}

		/// <summary>
		/// The dialog edits the full badge flag set; on OK the setter stores it and updates the
		/// checkboxes.
		/// </summary>
		private void b_BIMoreOptions_Click(object sender, EventArgs e)
		{
			TestExportMoreOptions_Badge dialog = new TestExportMoreOptions_Badge(BIOptions);

			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				BIOptions = dialog.Options;
			}
		}

		/// <summary>
		/// Cancel keeps the current name; an empty entry becomes null, so TLName is saved as null.
		/// </summary>
		private void b_TLName_Click(object sender, EventArgs e)
		{
			GetString dialog = new GetString(GetString.EButtonStyle.eOKCancel,"Top Level Name","Enter the name to use for the top level aggregate test",mTLName);
			if (dialog.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			mTLName = dialog.String;
			if (mTLName.Length == 0)
			{
				mTLName = null;
			}
		}

		/// <summary>
		/// The percentage box is editable only while random selection is checked.
		/// </summary>
		private void c_Random_CheckedChanged(object sender, EventArgs e)
		{
			t_Random.Enabled = c_Random.Checked;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes the designer container only on explicit disposal, then the base form.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Builds the controls from the form's resources and wires the event handlers; c_Header and
		/// c_Active start checked, and b_Save and b_Cancel serve as the Accept and Cancel buttons.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DefineTestExport));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.c_PIAddr = new System.Windows.Forms.CheckBox();
			this.c_PIDOB = new System.Windows.Forms.CheckBox();
			this.c_PISSN = new System.Windows.Forms.CheckBox();
			this.c_PILName = new System.Windows.Forms.CheckBox();
			this.c_PIMName = new System.Windows.Forms.CheckBox();
			this.c_PIFName = new System.Windows.Forms.CheckBox();
			this.gb_Badge = new System.Windows.Forms.GroupBox();
			this.b_BIMoreOptions = new System.Windows.Forms.Button();
			this.c_BIClientName = new System.Windows.Forms.CheckBox();
			this.c_BIType = new System.Windows.Forms.CheckBox();
			this.c_BIComments = new System.Windows.Forms.CheckBox();
			this.c_BIStatus = new System.Windows.Forms.CheckBox();
			this.c_BIExpDate = new System.Windows.Forms.CheckBox();
			this.c_BIIssueDate = new System.Windows.Forms.CheckBox();
			this.c_BINumber = new System.Windows.Forms.CheckBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.b_TLName = new System.Windows.Forms.Button();
			this.c_TLAggAll = new System.Windows.Forms.CheckBox();
			this.c_TLPF = new System.Windows.Forms.CheckBox();
			this.c_TLResult = new System.Windows.Forms.CheckBox();
			this.c_TLComments = new System.Windows.Forms.CheckBox();
			this.c_TLFringe = new System.Windows.Forms.CheckBox();
			this.c_TLDate = new System.Windows.Forms.CheckBox();
			this.c_TLType = new System.Windows.Forms.CheckBox();
			this.c_TLFoldFringe = new System.Windows.Forms.CheckBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.b_IndDel = new System.Windows.Forms.Button();
			this.b_IndEdit = new System.Windows.Forms.Button();
			this.b_IndAdd = new System.Windows.Forms.Button();
			this.lv_IndTests = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.b_AggDel = new System.Windows.Forms.Button();
			this.b_AggEdit = new System.Windows.Forms.Button();
			this.b_AggAdd = new System.Windows.Forms.Button();
			this.lv_AggTests = new System.Windows.Forms.ListView();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.c_Header = new System.Windows.Forms.CheckBox();
			this.c_Active = new System.Windows.Forms.CheckBox();
			this.t_Name = new System.Windows.Forms.TextBox();
			this.l_Name = new System.Windows.Forms.Label();
			this.l_ClientName = new System.Windows.Forms.Label();
			this.c_Client = new System.Windows.Forms.CheckBox();
			this.b_Save = new System.Windows.Forms.Button();
			this.b_Cancel = new System.Windows.Forms.Button();
			this.gb_PolyOptions = new System.Windows.Forms.GroupBox();
			this.c_PolyClient = new System.Windows.Forms.CheckBox();
			this.c_PolyTestType = new System.Windows.Forms.CheckBox();
			this.c_PolyComments = new System.Windows.Forms.CheckBox();
			this.c_PolyStatus = new System.Windows.Forms.CheckBox();
			this.c_PolyScore = new System.Windows.Forms.CheckBox();
			this.c_PolyExaminer = new System.Windows.Forms.CheckBox();
			this.c_PolyTestDate = new System.Windows.Forms.CheckBox();
			this.gb_RandOptions = new System.Windows.Forms.GroupBox();
			this.c_RandTestType = new System.Windows.Forms.CheckBox();
			this.c_RandComments = new System.Windows.Forms.CheckBox();
			this.c_RandStatus = new System.Windows.Forms.CheckBox();
			this.c_RandPool = new System.Windows.Forms.CheckBox();
			this.c_RandReason = new System.Windows.Forms.CheckBox();
			this.c_RandTestDate = new System.Windows.Forms.CheckBox();
			this.b_LimitTypes = new System.Windows.Forms.Button();
			this.c_LimitTypes = new System.Windows.Forms.CheckBox();
			this.c_Random = new System.Windows.Forms.CheckBox();
			this.t_Random = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.gb_Badge.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.gb_PolyOptions.SuspendLayout();
			this.gb_RandOptions.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.c_PIAddr);
			this.groupBox1.Controls.Add(this.c_PIDOB);
			this.groupBox1.Controls.Add(this.c_PISSN);
			this.groupBox1.Controls.Add(this.c_PILName);
			this.groupBox1.Controls.Add(this.c_PIMName);
			this.groupBox1.Controls.Add(this.c_PIFName);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// c_PIAddr
			// 
			resources.ApplyResources(this.c_PIAddr, "c_PIAddr");
			this.c_PIAddr.Name = "c_PIAddr";
			this.c_PIAddr.UseVisualStyleBackColor = true;
			// 
			// c_PIDOB
			// 
			resources.ApplyResources(this.c_PIDOB, "c_PIDOB");
			this.c_PIDOB.Name = "c_PIDOB";
			this.c_PIDOB.UseVisualStyleBackColor = true;
			// 
			// c_PISSN
			// 
			resources.ApplyResources(this.c_PISSN, "c_PISSN");
			this.c_PISSN.Name = "c_PISSN";
			this.c_PISSN.UseVisualStyleBackColor = true;
			// 
			// c_PILName
			// 
			resources.ApplyResources(this.c_PILName, "c_PILName");
			this.c_PILName.Name = "c_PILName";
			this.c_PILName.UseVisualStyleBackColor = true;
			// 
			// c_PIMName
			// 
			resources.ApplyResources(this.c_PIMName, "c_PIMName");
			this.c_PIMName.Name = "c_PIMName";
			this.c_PIMName.UseVisualStyleBackColor = true;
			// 
			// c_PIFName
			// 
			resources.ApplyResources(this.c_PIFName, "c_PIFName");
			this.c_PIFName.Name = "c_PIFName";
			this.c_PIFName.UseVisualStyleBackColor = true;
			// 
			// gb_Badge
			// 
			resources.ApplyResources(this.gb_Badge, "gb_Badge");
			this.gb_Badge.Controls.Add(this.b_BIMoreOptions);
			this.gb_Badge.Controls.Add(this.c_BIClientName);
			this.gb_Badge.Controls.Add(this.c_BIType);
			this.gb_Badge.Controls.Add(this.c_BIComments);
			this.gb_Badge.Controls.Add(this.c_BIStatus);
			this.gb_Badge.Controls.Add(this.c_BIExpDate);
			this.gb_Badge.Controls.Add(this.c_BIIssueDate);
			this.gb_Badge.Controls.Add(this.c_BINumber);
			this.gb_Badge.Name = "gb_Badge";
			this.gb_Badge.TabStop = false;
			// 
			// b_BIMoreOptions
			// 
			resources.ApplyResources(this.b_BIMoreOptions, "b_BIMoreOptions");
			this.b_BIMoreOptions.Name = "b_BIMoreOptions";
			this.b_BIMoreOptions.UseVisualStyleBackColor = true;
			this.b_BIMoreOptions.Click += new System.EventHandler(this.b_BIMoreOptions_Click);
			// 
			// c_BIClientName
			// 
			resources.ApplyResources(this.c_BIClientName, "c_BIClientName");
			this.c_BIClientName.Name = "c_BIClientName";
			this.c_BIClientName.UseVisualStyleBackColor = true;
			// 
			// c_BIType
			// 
			resources.ApplyResources(this.c_BIType, "c_BIType");
			this.c_BIType.Name = "c_BIType";
			this.c_BIType.UseVisualStyleBackColor = true;
			// 
			// c_BIComments
			// 
			resources.ApplyResources(this.c_BIComments, "c_BIComments");
			this.c_BIComments.Name = "c_BIComments";
			this.c_BIComments.UseVisualStyleBackColor = true;
			// 
			// c_BIStatus
			// 
			resources.ApplyResources(this.c_BIStatus, "c_BIStatus");
			this.c_BIStatus.Name = "c_BIStatus";
			this.c_BIStatus.UseVisualStyleBackColor = true;
			// 
			// c_BIExpDate
			// 
			resources.ApplyResources(this.c_BIExpDate, "c_BIExpDate");
			this.c_BIExpDate.Name = "c_BIExpDate";
			this.c_BIExpDate.UseVisualStyleBackColor = true;
			// 
			// c_BIIssueDate
			// 
			resources.ApplyResources(this.c_BIIssueDate, "c_BIIssueDate");
			this.c_BIIssueDate.Name = "c_BIIssueDate";
			this.c_BIIssueDate.UseVisualStyleBackColor = true;
			// 
			// c_BINumber
			// 
			resources.ApplyResources(this.c_BINumber, "c_BINumber");
			this.c_BINumber.Name = "c_BINumber";
			this.c_BINumber.UseVisualStyleBackColor = true;
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.b_TLName);
			this.groupBox3.Controls.Add(this.c_TLAggAll);
			this.groupBox3.Controls.Add(this.c_TLPF);
			this.groupBox3.Controls.Add(this.c_TLResult);
			this.groupBox3.Controls.Add(this.c_TLComments);
			this.groupBox3.Controls.Add(this.c_TLFringe);
			this.groupBox3.Controls.Add(this.c_TLDate);
			this.groupBox3.Controls.Add(this.c_TLType);
			this.groupBox3.Controls.Add(this.c_TLFoldFringe);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// b_TLName
			// 
			resources.ApplyResources(this.b_TLName, "b_TLName");
			this.b_TLName.Name = "b_TLName";
			this.b_TLName.UseVisualStyleBackColor = true;
			this.b_TLName.Click += new System.EventHandler(this.b_TLName_Click);
			// 
			// c_TLAggAll
			// 
			resources.ApplyResources(this.c_TLAggAll, "c_TLAggAll");
			this.c_TLAggAll.Name = "c_TLAggAll";
			this.c_TLAggAll.UseVisualStyleBackColor = true;
			this.c_TLAggAll.CheckedChanged += new System.EventHandler(this.c_AggTL_CheckedChanged);
			// 
			// c_TLPF
			// 
			resources.ApplyResources(this.c_TLPF, "c_TLPF");
			this.c_TLPF.Name = "c_TLPF";
			this.c_TLPF.UseVisualStyleBackColor = true;
			// 
			// c_TLResult
			// 
			resources.ApplyResources(this.c_TLResult, "c_TLResult");
			this.c_TLResult.Name = "c_TLResult";
			this.c_TLResult.UseVisualStyleBackColor = true;
			this.c_TLResult.CheckedChanged += new System.EventHandler(this.c_TLResult_CheckedChanged);
			// 
			// c_TLComments
			// 
			resources.ApplyResources(this.c_TLComments, "c_TLComments");
			this.c_TLComments.Name = "c_TLComments";
			this.c_TLComments.UseVisualStyleBackColor = true;
			// 
			// c_TLFringe
			// 
			resources.ApplyResources(this.c_TLFringe, "c_TLFringe");
			this.c_TLFringe.Name = "c_TLFringe";
			this.c_TLFringe.UseVisualStyleBackColor = true;
			this.c_TLFringe.CheckedChanged += new System.EventHandler(this.c_TLFringe_CheckedChanged);
			// 
			// c_TLDate
			// 
			resources.ApplyResources(this.c_TLDate, "c_TLDate");
			this.c_TLDate.Name = "c_TLDate";
			this.c_TLDate.UseVisualStyleBackColor = true;
			// 
			// c_TLType
			// 
			resources.ApplyResources(this.c_TLType, "c_TLType");
			this.c_TLType.Name = "c_TLType";
			this.c_TLType.UseVisualStyleBackColor = true;
			// 
			// c_TLFoldFringe
			// 
			resources.ApplyResources(this.c_TLFoldFringe, "c_TLFoldFringe");
			this.c_TLFoldFringe.Name = "c_TLFoldFringe";
			this.c_TLFoldFringe.UseVisualStyleBackColor = true;
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.b_IndDel);
			this.groupBox4.Controls.Add(this.b_IndEdit);
			this.groupBox4.Controls.Add(this.b_IndAdd);
			this.groupBox4.Controls.Add(this.lv_IndTests);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// b_IndDel
			// 
			resources.ApplyResources(this.b_IndDel, "b_IndDel");
			this.b_IndDel.Name = "b_IndDel";
			this.b_IndDel.UseVisualStyleBackColor = true;
			this.b_IndDel.Click += new System.EventHandler(this.b_IndDel_Click);
			// 
			// b_IndEdit
			// 
			resources.ApplyResources(this.b_IndEdit, "b_IndEdit");
			this.b_IndEdit.Name = "b_IndEdit";
			this.b_IndEdit.UseVisualStyleBackColor = true;
			this.b_IndEdit.Click += new System.EventHandler(this.b_IndEdit_Click);
			// 
			// b_IndAdd
			// 
			resources.ApplyResources(this.b_IndAdd, "b_IndAdd");
			this.b_IndAdd.Name = "b_IndAdd";
			this.b_IndAdd.UseVisualStyleBackColor = true;
			this.b_IndAdd.Click += new System.EventHandler(this.b_IndAdd_Click);
			// 
			// lv_IndTests
			// 
			resources.ApplyResources(this.lv_IndTests, "lv_IndTests");
			this.lv_IndTests.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5});
			this.lv_IndTests.FullRowSelect = true;
			this.lv_IndTests.MultiSelect = false;
			this.lv_IndTests.Name = "lv_IndTests";
			this.lv_IndTests.UseCompatibleStateImageBehavior = false;
			this.lv_IndTests.View = System.Windows.Forms.View.Details;
			this.lv_IndTests.DoubleClick += new System.EventHandler(this.lv_IndTests_DoubleClick);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// columnHeader3
			// 
			resources.ApplyResources(this.columnHeader3, "columnHeader3");
			// 
			// columnHeader4
			// 
			resources.ApplyResources(this.columnHeader4, "columnHeader4");
			// 
			// columnHeader5
			// 
			resources.ApplyResources(this.columnHeader5, "columnHeader5");
			// 
			// groupBox5
			// 
			resources.ApplyResources(this.groupBox5, "groupBox5");
			this.groupBox5.Controls.Add(this.b_AggDel);
			this.groupBox5.Controls.Add(this.b_AggEdit);
			this.groupBox5.Controls.Add(this.b_AggAdd);
			this.groupBox5.Controls.Add(this.lv_AggTests);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.TabStop = false;
			// 
			// b_AggDel
			// 
			resources.ApplyResources(this.b_AggDel, "b_AggDel");
			this.b_AggDel.Name = "b_AggDel";
			this.b_AggDel.UseVisualStyleBackColor = true;
			this.b_AggDel.Click += new System.EventHandler(this.b_AggDel_Click);
			// 
			// b_AggEdit
			// 
			resources.ApplyResources(this.b_AggEdit, "b_AggEdit");
			this.b_AggEdit.Name = "b_AggEdit";
			this.b_AggEdit.UseVisualStyleBackColor = true;
			this.b_AggEdit.Click += new System.EventHandler(this.b_AggEdit_Click);
			// 
			// b_AggAdd
			// 
			resources.ApplyResources(this.b_AggAdd, "b_AggAdd");
			this.b_AggAdd.Name = "b_AggAdd";
			this.b_AggAdd.UseVisualStyleBackColor = true;
			this.b_AggAdd.Click += new System.EventHandler(this.b_AggAdd_Click);
			// 
			// lv_AggTests
			// 
			resources.ApplyResources(this.lv_AggTests, "lv_AggTests");
			this.lv_AggTests.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader6});
			this.lv_AggTests.FullRowSelect = true;
			this.lv_AggTests.MultiSelect = false;
			this.lv_AggTests.Name = "lv_AggTests";
			this.lv_AggTests.UseCompatibleStateImageBehavior = false;
			this.lv_AggTests.View = System.Windows.Forms.View.Details;
			this.lv_AggTests.DoubleClick += new System.EventHandler(this.lv_AggTests_DoubleClick);
			// 
			// columnHeader6
			// 
			resources.ApplyResources(this.columnHeader6, "columnHeader6");
			// 
			// groupBox6
			// 
			resources.ApplyResources(this.groupBox6, "groupBox6");
			this.groupBox6.Controls.Add(this.c_Header);
			this.groupBox6.Controls.Add(this.c_Active);
			this.groupBox6.Controls.Add(this.t_Name);
			this.groupBox6.Controls.Add(this.l_Name);
			this.groupBox6.Controls.Add(this.l_ClientName);
			this.groupBox6.Controls.Add(this.c_Client);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.TabStop = false;
			// 
			// c_Header
			// 
			resources.ApplyResources(this.c_Header, "c_Header");
			this.c_Header.Checked = true;
			this.c_Header.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_Header.Name = "c_Header";
			this.c_Header.UseVisualStyleBackColor = true;
			// 
			// c_Active
			// 
			resources.ApplyResources(this.c_Active, "c_Active");
			this.c_Active.Checked = true;
			this.c_Active.CheckState = System.Windows.Forms.CheckState.Checked;
			this.c_Active.Name = "c_Active";
			this.c_Active.UseVisualStyleBackColor = true;
			// 
			// t_Name
			// 
			resources.ApplyResources(this.t_Name, "t_Name");
			this.t_Name.Name = "t_Name";
			// 
			// l_Name
			// 
			resources.ApplyResources(this.l_Name, "l_Name");
			this.l_Name.Name = "l_Name";
			// 
			// l_ClientName
			// 
			resources.ApplyResources(this.l_ClientName, "l_ClientName");
			this.l_ClientName.Name = "l_ClientName";
			// 
			// c_Client
			// 
			resources.ApplyResources(this.c_Client, "c_Client");
			this.c_Client.Name = "c_Client";
			this.c_Client.UseVisualStyleBackColor = true;
			this.c_Client.CheckedChanged += new System.EventHandler(this.c_Client_CheckedChanged);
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
			// gb_PolyOptions
			// 
			resources.ApplyResources(this.gb_PolyOptions, "gb_PolyOptions");
			this.gb_PolyOptions.Controls.Add(this.c_PolyClient);
			this.gb_PolyOptions.Controls.Add(this.c_PolyTestType);
			this.gb_PolyOptions.Controls.Add(this.c_PolyComments);
			this.gb_PolyOptions.Controls.Add(this.c_PolyStatus);
			this.gb_PolyOptions.Controls.Add(this.c_PolyScore);
			this.gb_PolyOptions.Controls.Add(this.c_PolyExaminer);
			this.gb_PolyOptions.Controls.Add(this.c_PolyTestDate);
			this.gb_PolyOptions.Name = "gb_PolyOptions";
			this.gb_PolyOptions.TabStop = false;
			// 
			// c_PolyClient
			// 
			resources.ApplyResources(this.c_PolyClient, "c_PolyClient");
			this.c_PolyClient.Name = "c_PolyClient";
			this.c_PolyClient.UseVisualStyleBackColor = true;
			// 
			// c_PolyTestType
			// 
			resources.ApplyResources(this.c_PolyTestType, "c_PolyTestType");
			this.c_PolyTestType.Name = "c_PolyTestType";
			this.c_PolyTestType.UseVisualStyleBackColor = true;
			// 
			// c_PolyComments
			// 
			resources.ApplyResources(this.c_PolyComments, "c_PolyComments");
			this.c_PolyComments.Name = "c_PolyComments";
			this.c_PolyComments.UseVisualStyleBackColor = true;
			// 
			// c_PolyStatus
			// 
			resources.ApplyResources(this.c_PolyStatus, "c_PolyStatus");
			this.c_PolyStatus.Name = "c_PolyStatus";
			this.c_PolyStatus.UseVisualStyleBackColor = true;
			// 
			// c_PolyScore
			// 
			resources.ApplyResources(this.c_PolyScore, "c_PolyScore");
			this.c_PolyScore.Name = "c_PolyScore";
			this.c_PolyScore.UseVisualStyleBackColor = true;
			// 
			// c_PolyExaminer
			// 
			resources.ApplyResources(this.c_PolyExaminer, "c_PolyExaminer");
			this.c_PolyExaminer.Name = "c_PolyExaminer";
			this.c_PolyExaminer.UseVisualStyleBackColor = true;
			// 
			// c_PolyTestDate
			// 
			resources.ApplyResources(this.c_PolyTestDate, "c_PolyTestDate");
			this.c_PolyTestDate.Name = "c_PolyTestDate";
			this.c_PolyTestDate.UseVisualStyleBackColor = true;
			// 
			// gb_RandOptions
			// 
			resources.ApplyResources(this.gb_RandOptions, "gb_RandOptions");
			this.gb_RandOptions.Controls.Add(this.c_RandTestType);
			this.gb_RandOptions.Controls.Add(this.c_RandComments);
			this.gb_RandOptions.Controls.Add(this.c_RandStatus);
			this.gb_RandOptions.Controls.Add(this.c_RandPool);
			this.gb_RandOptions.Controls.Add(this.c_RandReason);
			this.gb_RandOptions.Controls.Add(this.c_RandTestDate);
			this.gb_RandOptions.Name = "gb_RandOptions";
			this.gb_RandOptions.TabStop = false;
			// 
			// c_RandTestType
			// 
			resources.ApplyResources(this.c_RandTestType, "c_RandTestType");
			this.c_RandTestType.Name = "c_RandTestType";
			this.c_RandTestType.UseVisualStyleBackColor = true;
			// 
			// c_RandComments
			// 
			resources.ApplyResources(this.c_RandComments, "c_RandComments");
			this.c_RandComments.Name = "c_RandComments";
			this.c_RandComments.UseVisualStyleBackColor = true;
			// 
			// c_RandStatus
			// 
			resources.ApplyResources(this.c_RandStatus, "c_RandStatus");
			this.c_RandStatus.Name = "c_RandStatus";
			this.c_RandStatus.UseVisualStyleBackColor = true;
			// 
			// c_RandPool
			// 
			resources.ApplyResources(this.c_RandPool, "c_RandPool");
			this.c_RandPool.Name = "c_RandPool";
			this.c_RandPool.UseVisualStyleBackColor = true;
			// 
			// c_RandReason
			// 
			resources.ApplyResources(this.c_RandReason, "c_RandReason");
			this.c_RandReason.Name = "c_RandReason";
			this.c_RandReason.UseVisualStyleBackColor = true;
			// 
			// c_RandTestDate
			// 
			resources.ApplyResources(this.c_RandTestDate, "c_RandTestDate");
			this.c_RandTestDate.Name = "c_RandTestDate";
			this.c_RandTestDate.UseVisualStyleBackColor = true;
			// 
			// b_LimitTypes
			// 
			resources.ApplyResources(this.b_LimitTypes, "b_LimitTypes");
			this.b_LimitTypes.Name = "b_LimitTypes";
			this.b_LimitTypes.UseVisualStyleBackColor = true;
			this.b_LimitTypes.Click += new System.EventHandler(this.b_LimitTypes_Click);
			// 
			// c_LimitTypes
			// 
			resources.ApplyResources(this.c_LimitTypes, "c_LimitTypes");
			this.c_LimitTypes.Name = "c_LimitTypes";
			this.c_LimitTypes.UseVisualStyleBackColor = true;
			this.c_LimitTypes.CheckedChanged += new System.EventHandler(this.rb_LimitTypes_CheckedChanged);
			// 
			// c_Random
			// 
			resources.ApplyResources(this.c_Random, "c_Random");
			this.c_Random.Name = "c_Random";
			this.c_Random.UseVisualStyleBackColor = true;
			this.c_Random.CheckedChanged += new System.EventHandler(this.c_Random_CheckedChanged);
			// 
			// t_Random
			// 
			resources.ApplyResources(this.t_Random, "t_Random");
			this.t_Random.Name = "t_Random";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// DefineTestExport
			// 
			this.AcceptButton = this.b_Save;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.b_Cancel;
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.t_Random);
			this.Controls.Add(this.c_Random);
			this.Controls.Add(this.c_LimitTypes);
			this.Controls.Add(this.b_LimitTypes);
			this.Controls.Add(this.gb_PolyOptions);
			this.Controls.Add(this.gb_RandOptions);
			this.Controls.Add(this.b_Cancel);
			this.Controls.Add(this.b_Save);
			this.Controls.Add(this.groupBox6);
			this.Controls.Add(this.groupBox5);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.gb_Badge);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "DefineTestExport";
			this.ShowInTaskbar = false;
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.gb_Badge.ResumeLayout(false);
			this.gb_Badge.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.groupBox6.ResumeLayout(false);
			this.groupBox6.PerformLayout();
			this.gb_PolyOptions.ResumeLayout(false);
			this.gb_PolyOptions.PerformLayout();
			this.gb_RandOptions.ResumeLayout(false);
			this.gb_RandOptions.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
