/*
 * A user control hosted inside a GeneralContract window that edits a contract's polygraph
 * settings: option flags, report language and license type, release form, exam authorizations
 * (poly_auths rows) and office sites. It keeps no contract state of its own; connection, keys,
 * option bits and report language are read and written through the host window's fields. The host
 * drives saving through four events subscribed in the constructors. AddForSave appends column
 * assignments to the host's contract statement, SetupParmsForSave binds their values, DoSave
 * writes the exam list, and Update refreshes the site list. Exam items live in both lv_Exams and
 * mExams, and DoSave walks mExams. CreateEAC and ShouldBill are static database helpers usable
 * without a control instance.
 */
namespace HQ
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class PolygraphContract : UserControl
	{
		/// <summary>
		/// These properties forward to the host window. Setting mContractOptions or mReportLang
		/// changes the host's value, so the checkbox handlers below write straight into what the
		/// host saves.
		/// </summary>
		protected ConnMgr mConnMgr { get { return (mWindow.mConnMgr); } }
		/// <summary>
		/// Null means the contract has not been stored yet; SaveOne, EditRequirements, DoEditExam
		/// and b_AddSite_Click first try to get a key before touching dependent rows.
		/// </summary>
		protected PrimaryKey mContractKey { get { return (mWindow.mContractKey); } }
		protected PrimaryKey mClientKey { get { return (mWindow.mClientKey); } }
		protected Contract.EContractType mContractType { get { return (mWindow.mContractType); } }
		protected Contract.EContractOptions mContractOptions { get { return (mWindow.mContractOptions); } set { mWindow.mContractOptions = value; } }
		protected CLang mReportLang
		{
			get { return (mWindow.mReportLang); }
			set { mWindow.mReportLang = value; }
		}

		/// <summary>
		/// Internal constructor just used for graphics editing
		/// DO NOT USE
		/// </summary>
		protected PolygraphContract()
		{
		}

		/// <summary>
		/// Used for an existing contract. Controls are set from the host's option bits and stored
		/// values, then license types, release form, exams and sites are loaded. LoadExams reads
		/// mContractKey.Index, so the host must already hold a key here.
		/// </summary>
		public PolygraphContract(GeneralContract inWindow, PrimaryKey inContractKey) : this()
		{
			InitializeComponent();

			mWindow = inWindow;

			// These subscriptions place this control in the host's save sequence. Without them the
			// polygraph columns, exams and site refreshes would never run.
			mWindow.ClientAddForSave += new GeneralContract.ClientAddForSaveDelegate(AddForSave);
			mWindow.ClientSetupParmsForSave += new GeneralContract.SetupParmsForSaveDelegate(SetupParmsForSave);
			mWindow.ClientDoSave += new GeneralContract.DoSaveDelegate(DoSave);
			mWindow.ClientUpdate += new GeneralContract.UpdateDelegate(this.Update);

			// This constructor hides and disables the remove button. The new-contract constructor
			// leaves it as the designer set it.
			b_RemoveExam.Visible = false;
			b_RemoveExam.Enabled = false;

			SetupMenus();

			// These objects are created only for their effect on the control passed in; no
			// reference is kept here.
			new DigitFilter(t_RestrictPriorExaminer);
			new DigitFilter(t_RestrictedRescheduleDays);

			new PKItemComparer(0, (ListView)lv_Exams);
			new StringSorter(lv_Exams, 0, true);
			new StringSorter(lv_Sites, 0, true);

			// Payment combo mapping: eMustPrepay gives index 1 and takes precedence over
			// eCanPrepay (index 2); neither bit gives 0. Setting SelectedIndex fires
			// cb_Payment_SelectedIndexChanged, which clears both bits and sets only the chosen
			// one. If both bits were set, only eMustPrepay remains.
			if ((mContractOptions & Contract.EContractOptions.eMustPrepay) != 0)
			{
				cb_Payment.SelectedIndex = 1;
			}
			else if ((mContractOptions & Contract.EContractOptions.eCanPrepay) != 0)
			{
				cb_Payment.SelectedIndex = 2;
			}
			else
			{
				cb_Payment.SelectedIndex = 0;
			}
			// The billing boxes are inverted: they are checked when the "do not bill" bit is
			// clear. Their CheckedChanged handlers rewrite the same bit, so this round trip leaves
			// the options unchanged.
			c_BillNoShows.Checked = ((mContractOptions & Contract.EContractOptions.eDoNotBillNoShows) == 0);
			c_BillCancellations.Checked = ((mContractOptions & Contract.EContractOptions.eDoNotBillCancellations) == 0);

			c_HideSSNs.Checked = ((mContractOptions & Contract.EContractOptions.eHideSSNs) != 0);
			c_RestrictSelfScheduling.Checked = ((mContractOptions & Contract.EContractOptions.eRestrictSelfScheduling) != 0);


			t_RestrictedRescheduleDays.Enabled = c_RestrictSelfScheduling.Checked;
			// A null or zero value shows as empty text. SetupParmsForSave turns empty text into a
			// null parameter, so a stored 0 is saved back as null.
			t_RestrictedRescheduleDays.Text = ((mWindow.mReSelfScheduleDays == null) || (mWindow.mReSelfScheduleDays == 0)) ? "" : mWindow.mReSelfScheduleDays.ToString();

			c_RestrictNotifications.Checked = ((mContractOptions & Contract.EContractOptions.eRestrictNotifications) != 0);
			c_RestrictSMSNotifications.Checked = ((mContractOptions & Contract.EContractOptions.eRestrictSMSNotifications) != 0);
			c_RestrictPriorExaminer.Checked = ((mContractOptions & Contract.EContractOptions.eRestrictPriorExaminer) != 0);

			c_LimitDailyExams.Checked = ((mContractOptions & Contract.EContractOptions.eLimitDailyExams) != 0);

			c_AllowPPT.Checked = ((mContractOptions & Contract.EContractOptions.eCanUsePPT) != 0);

			// Also inverted: checked means eNoTSExpiration is clear.
			c_TSExpiration.Checked = ((mContractOptions & Contract.EContractOptions.eNoTSExpiration) == 0);
			t_TSExpiration.Enabled = c_TSExpiration.Checked;
			t_TSExpiration.Text = ((mWindow.mTSExpirationPeriod == null) || (mWindow.mTSExpirationPeriod == 0)) ? "" : mWindow.mTSExpirationPeriod.ToString();

			LoadLanguages();
			LoadLicenseTypes();
			LoadReleaseForm();
			LoadExams();
			mWindow.LoadSites((ListView)lv_Sites);
		}

		/// <summary>
		/// Used for a new contract. Every checkbox gets a default, and mExams starts empty so
		/// b_AddExam_Click and DoSave can use it. LoadExams and site loading are not called, and
		/// cb_Payment is not set, so its index stays unselected and the prepay bits are untouched.
		/// </summary>
		public PolygraphContract(GeneralContract inWindow, PrimaryKey inClientKey, Contract.EContractType inContractType) : this()
		{
			InitializeComponent();

			mWindow = inWindow;

			mWindow.ClientAddForSave += new GeneralContract.ClientAddForSaveDelegate(AddForSave);
			mWindow.ClientSetupParmsForSave += new GeneralContract.SetupParmsForSaveDelegate(SetupParmsForSave);
			mWindow.ClientDoSave += new GeneralContract.DoSaveDelegate(DoSave);
			mWindow.ClientUpdate += new GeneralContract.UpdateDelegate(this.Update);

			SetupMenus();

			new DigitFilter(t_RestrictPriorExaminer);
			new DigitFilter(t_RestrictedRescheduleDays);

			new PKItemComparer(0, (ListView)lv_Exams);
			new StringSorter(lv_Exams, 0, true);
			mExams = new System.Collections.Generic.List<PolyExamLVI>();

			// Changing Checked from its designer value fires the handler. Setting these to true
			// clears the two "do not bill" bits; setting a box that is already unchecked to false
			// fires nothing.
			c_BillNoShows.Checked = true;
			c_BillCancellations.Checked = true;

			c_HideSSNs.Checked = false;
			c_RestrictSelfScheduling.Checked = false;

			t_RestrictedRescheduleDays.Enabled = false;

			c_RestrictNotifications.Checked = false;
			c_RestrictSMSNotifications.Checked = false;
			c_RestrictPriorExaminer.Checked = false;

			c_LimitDailyExams.Checked = false;

			c_AllowPPT.Checked = false;
			// Going from unchecked to checked fires c_TSExpiration_CheckedChanged, which clears
			// eNoTSExpiration and enables t_TSExpiration.
			c_TSExpiration.Checked = true;
			LoadLanguages();
			LoadLicenseTypes();
			LoadReleaseForm();
		}

		/// <summary>
		/// Fills the language combo from LangItem.GetLanguages and selects the item equal to the
		/// host's current mReportLang. That selection fires cb_ReportLang_SelectedIndexChanged,
		/// which writes the same language back. With no languages returned, the combo keeps its
		/// designer items. With no match, nothing is selected.
		/// </summary>
		private void LoadLanguages()
		{
			var langs = LangItem.GetLanguages(mConnMgr);
			if ((langs == null) || (langs.Count == 0)) return;

			cb_ReportLang.Items.Clear();
			foreach (var langitem in langs)
			{
				cb_ReportLang.Items.Add(langitem);
				if (langitem.Lang == this.mReportLang) cb_ReportLang.SelectedItem = langitem;
			}
		}

		/// <summary>
		/// Builds the license combo: a leading "&lt;No Reported License&gt;" entry, then every
		/// non-deprecated type ordered by Descr. For a stored contract, its ReportLicenseType
		/// becomes the selection when an item's key equals it. If the stored key matches no listed
		/// type, nothing is selected, and SetupParmsForSave then sends a null key.
		/// </summary>
		private void LoadLicenseTypes()
		{
			System.Data.DataTable dt;
			string sql;
			PrimaryKey key = null;

			sql = "SELECT PK_Index, Descr " +
				  "FROM licensetypes " +
				  "WHERE Deprecated=@Deprecated " +
				  "ORDER BY Descr";
			var q = new Query(mConnMgr, sql, "licensetypes", false);
			q.AddInputParameter("@Deprecated", false);
			dt = q.Run();

			if (mContractKey != null)
			{
				sql = "SELECT ReportLicenseType " +
					  "FROM contracts " +
					  "WHERE " + PrimaryKey.WhereClause;
				// One Query object is reused through Reset for the second statement and closed
				// once at the end.
				q.Reset(sql);
				mContractKey.AddWhereParms(q);
				System.Data.DataTable dt2 = q.Run();
				if (dt2.Rows.Count == 1)
				{
					if (dt2.Rows[0].IsNull("ReportLicenseType") == false)
					{
						key = new PrimaryKey(dt2.Rows[0]["ReportLicenseType"], PrimaryKey.EOwner.eUnknown);
					}
				}
			}

			// Add the defaults
			cb_LicenseType.Items.Add(new PKListItem("<No Reported License>"));
			// Key is null for a new contract or a NULL column, so the placeholder entry is
			// selected.
			if (key == null)
			{
				// This will also be the default for "no rows?"
				cb_LicenseType.SelectedIndex = 0;
			}

			// Add all the others
			foreach (System.Data.DataRow row in dt.Rows)
			{
				var mi = new PKListItem(row, row["Descr"] as string);
				cb_LicenseType.Items.Add(mi);
				if (mi.Key == key)
				{
					cb_LicenseType.SelectedItem = mi;
				}
			}
			q.Close();
		}

		/// <summary>
		/// The INNER JOIN returns no row when the contract has no release form or the document row
		/// is missing. In that case the label keeps its text and mReleaseForm stays null.
		/// </summary>
		private void LoadReleaseForm()
		{
			if (mContractKey == null) return;

			string sql;
			sql = "SELECT ReleaseForm, documents.Filename " +
					  "FROM contracts " +
					  "INNER JOIN documents ON documents.PK_Index=ReleaseForm " +
					  "WHERE " + PrimaryKey.WhereClauseForTable("contracts");
			var q = new Query(mConnMgr, sql, "contracts", false);
			this.mContractKey.AddWhereParms(q);
			System.Data.DataTable dt = q.Run();
			q.Close();
			if (dt.Rows.Count != 1) return;

			System.Data.DataRow row = dt.Rows[0];
			l_ReleaseForm.Text = row["Filename"] as string;
			this.mReleaseForm = new PrimaryKey(row, "ReleaseForm", PrimaryKey.EOwner.eUnknown);

		}

		protected void SetupMenus()
		{
		}

		/// <summary>
		/// Rebuilds mExams and lv_Exams from the contract's poly_auths rows, ordered by test name
		/// then version. Each PolyExamLVI object is shared by both collections, so edits made
		/// through the list are seen by DoSave.
		/// </summary>
		protected void LoadExams()
		{
			mExams = new System.Collections.Generic.List<PolyExamLVI>();
			lv_Exams.Items.Clear();

			string sql = "SELECT poly_auths.PK_Index, poly_auths.Status, poly_auths.Options, poly_auths.FK_TestTypes, poly_auths.EAC," +
										   "testtypes.Name, testtypes.Version " +
										   "FROM poly_auths " +
										   "INNER JOIN testtypes ON poly_auths.FK_TestTypes=testtypes.PK_Index " +
										   "WHERE poly_auths.FK_Contracts=@FK_Contracts " +
										   "ORDER BY testtypes.Name, testtypes.Version";
			Query q = new Query(mConnMgr, sql, "poly_auths", false);

			q.AddInputParameter("@FK_Contracts", mContractKey.Index);
			System.Data.DataTable dt = q.Run();
			q.Close();

			foreach (System.Data.DataRow row in dt.Rows)
			{
				PolyExamLVI lvi = new PolyExamLVI(row);
				mExams.Add(lvi);
				lv_Exams.Items.Add(lvi);
			}
		}

		/// <summary>
		/// Inserts or updates one poly_auths row for the item, then replaces its testcodes row when
		/// the EAC was assigned. With no contract key, it asks the host to save the contract and,
		/// on success, returns without writing this item. It throws when the host save fails.
		/// </summary>
		protected void SaveOne(PolyExamLVI lvi)
		{
			if (mContractKey == null)
			{
				if (mWindow.DoSave() == true)
				{
					return;
				}
				throw new System.Exception("Poly Auth cannot be saved; Please save the contract first.");
			}

			string sql;
			// Insert and update share one SET-style statement; only the WHERE clause differs.
			if (lvi.Key == null)
			{
				sql = "INSERT ";
			}
			else
			{
				sql = "UPDATE ";
			}
			sql += "poly_auths SET FK_Contracts=@FK_Contracts, FK_TestTypes=@FK_TestTypes, Status=@Status, Options=@Options, EAC=@EAC";

			if (lvi.Key != null)
			{
				sql += " WHERE " + PrimaryKey.WhereClause;
			}

			NonQuery q = new NonQuery(mConnMgr, sql);
			if (lvi.Key != null)
			{
				lvi.Key.AddWhereParms(q);
			}

			q.AddInputParameter("@FK_Contracts", this.mContractKey);
			q.AddInputParameter("@FK_TestTypes", lvi.TestTypeKey);
			q.AddInputParameter("@Status", (int)lvi.Status);
			q.AddInputParameter("@Options", (int)lvi.Options);
			q.AddInputParameter("@EAC", lvi.EAC);
			// Run's return value becomes the item's key, so once it holds a key, later saves take
			// the UPDATE branch.
			lvi.Key = q.Run(lvi.Key);

			// EACChanged is only ever set to true, including when a loaded row assigns its EAC.
			// Every save of an item whose EAC was ever assigned therefore rewrites its testcodes
			// rows.
			if (lvi.EACChanged)
			{
				// Old codes for this authorization are deleted before the new one is inserted. A
				// null or empty EAC leaves no testcodes row.
				sql = "DELETE FROM testcodes ";
				sql += "WHERE FK_PolyAuth=@FK_PolyAuth";
				q.Reset(sql);
				q.AddInputParameter("@FK_PolyAuth", lvi.Key);
				q.Exec();
				if ((lvi.EAC != null) && (lvi.EAC.Length > 0))
				{
					sql = "INSERT testcodes ";
					sql += "SET Code=@EAC, FK_PolyAuth=@FK_PolyAuth";
					q.Reset(sql);
					q.AddInputParameter("@EAC", lvi.EAC);
					q.AddInputParameter("@FK_PolyAuth", lvi.Key);
					q.Run();
				}
			}

			q.Close();
		}

		/// <summary>
		/// Appends six column assignments to the host's contract statement. Each parameter name
		/// here must match one bound in SetupParmsForSave, which the host calls on the same
		/// NonQuery.
		/// </summary>
		protected string AddForSave(string sql)
		{
			sql += ", ReportLicenseType=@ReportLicenseType" +
				", ReleaseForm=@ReleaseForm" +
				", RestrictExaminerLevel=@RestrictExaminerLevel" +
				",LimitDailyExams=@LimitDailyExams" +
				", MinRescheduleDays=@MinRescheduleDays" +
				", TSExpirationPeriod=@TSExpirationPeriod" +
				"";

			return (sql);
		}

		/// <summary>
		/// Binds values from the controls as strings or keys. RestrictExaminerLevel falls back to
		/// "1" when its box is empty, even if the restriction is unchecked. LimitDailyExams,
		/// MinRescheduleDays and TSExpirationPeriod become null when empty. For example, an empty
		/// reschedule box sends null rather than "".
		/// </summary>
		protected void SetupParmsForSave(NonQuery q)
		{
			PrimaryKey key = null;

			if (cb_LicenseType.SelectedItem != null)
			{
				key = ((PKListItem)(cb_LicenseType.SelectedItem)).Key;
			}
			q.AddInputParameter("@ReportLicenseType", key);
			q.AddInputParameter("@ReleaseForm", this.mReleaseForm);

			string level = "1";
			if (t_RestrictPriorExaminer.Text.Length > 0)
			{
				level = t_RestrictPriorExaminer.Text;
			}
			q.AddInputParameter("@RestrictExaminerLevel", level);


			level = null;
			if (t_LimitDailyExams.Text.Length > 0)
			{
				level = t_LimitDailyExams.Text;
			}
			q.AddInputParameter("@LimitDailyExams", level);

			var restrictSelfSchedule = t_RestrictedRescheduleDays.Text;
			q.AddInputParameter("@MinRescheduleDays", restrictSelfSchedule.Length == 0 ? (string)null : restrictSelfSchedule);

			var tsExpiration = t_TSExpiration.Text;
			q.AddInputParameter("@TSExpirationPeriod", tsExpiration.Length == 0 ? (string)null : tsExpiration);

		}

		/// <summary>
		/// Draws a random code and checks poly_auths for an existing use, repeating until one is
		/// unused. GetInt32's upper bound is exclusive, so codes fall in 100..9998. The counter
		/// starts at 1000 and is decremented before each draw; when it reaches zero the method
		/// returns null.
		/// </summary>
		public static string CreateEAC(ConnMgr inConnMgr)
		{
			// Arbitrary limit of 1000 tries
			int count = 1000;
			bool found = false;
			string eac = null;

			string sql = "SELECT COUNT(*) FROM poly_auths WHERE EAC=@EAC";

			Query q = new Query(inConnMgr, sql, "poly_auths", false);
			while (found == false)
			{
				count--;
				if (count == 0)
				{
					q.Close();
					return (null);
				}
				eac = System.Security.Cryptography.RandomNumberGenerator.GetInt32(100, 9999).ToString();
				q.Reset(sql);
				q.AddInputParameter("@EAC", eac);
				found = q.ExecScalar() == 0;
			}
			q.Close();

			return (eac);
		}

		/// <summary>
		/// Saves the exam list and always returns true, so exceptions from SaveOne are the only
		/// failure signal. A null mExams means nothing was loaded. A live item without an EAC gets
		/// one and is marked Changed. The EAC setter also sets EACChanged, so SaveOne writes the
		/// testcodes row. Deleted items are skipped; new or changed ones go through SaveOne.
		/// </summary>
		protected bool DoSave()
		{
			if (mExams == null) return (true);

			foreach (PolyExamLVI lvi in mExams)
			{
				if (lvi.Deleted == false)
				{
					if (lvi.EAC == null)
					{
						lvi.EAC = PolygraphContract.CreateEAC(mConnMgr);
						lvi.Changed = true;
					}
				}

				if (lvi.Deleted == true)
				{
					if (lvi.New == true)
					{
						continue;
					}

					continue;
				}

				if (lvi.New == true)
				{
					SaveOne(lvi);
					continue;
				}
				if (lvi.Changed == true)
				{
					SaveOne(lvi);
					continue;
				}
			}
			return (true);
		}


		/// <summary>
		/// List item for one poly_auths row. Column 0 shows the test name with the test type's key
		/// index, followed by EAC, status text and options text. The item's own Key comes from
		/// PKListItem and stays null until the first insert.
		/// </summary>
		public class PolyExamLVI : PKListItem
		{
			private string mEAC;

			public PrimaryKey TestTypeKey { get; set; }
			public string TestTypeName { get; private set; }

			public Contract.EPolyExamStatus Status { get; set; }
			public Contract.EPolyExamOptions Options { get; set; }
			/// <summary>
			/// Every assignment, even of an equal value, flags the code for rewriting by SaveOne.
			/// </summary>
			public string EAC
			{
				get { return (mEAC); }
				set
				{
					mEAC = value;
					EACChanged = true;
				}
			}
			public bool EACChanged { get; private set; }

			/// <summary>
			/// Builds the item from a LoadExams row. Name and Version combine as "Name vX", or just
			/// Name when Version is NULL. The unboxing casts need Status stored as a byte and
			/// Options as an int; any other column type throws InvalidCastException.
			/// </summary>
			public PolyExamLVI(System.Data.DataRow inRow) : base(inRow, "")
			{
				TestTypeKey = new PrimaryKey(inRow, "FK_TestTypes", PrimaryKey.EOwner.eUnknown);
				if (inRow.IsNull("Version") == true)
				{
					TestTypeName = inRow["Name"] as string;
				}
				else
				{
					TestTypeName = (inRow["Name"] as string) + $" v{inRow["Version"]}";
				}

				if (inRow.IsNull("EAC") == false)
				{
					EAC = inRow["EAC"] as string;
				}

				Status = (Contract.EPolyExamStatus)((byte)inRow["Status"]);
				Options = (Contract.EPolyExamOptions)((int)inRow["Options"]);

				UpdateItems();
			}

			/// <summary>
			/// Used for exams picked in b_AddExam_Click. There is no key or EAC yet; DoSave later
			/// assigns a code and SaveOne inserts the row.
			/// </summary>
			public PolyExamLVI(Contract.EPolyExamStatus inStatus, Contract.EPolyExamOptions inOptions, PrimaryKey inTestTypeKey, string inTestTypeName) : base(inTestTypeName)
			{
				TestTypeKey = inTestTypeKey;
				TestTypeName = inTestTypeName;
				Status = inStatus;
				Options = inOptions;

				UpdateItems();
			}

			/// <summary>
			/// Refreshes the columns from the properties. It only turns an inactive item gray and
			/// never sets the color back, which is why DoEditExam sets ForeColor itself before
			/// calling this.
			/// </summary>
			public override void UpdateItems()
			{
				string[] items = { EAC == null ? "" : EAC, Contract.Status(this.Status), Contract.Options(this.Options) };
				string item0;

				// Example: TestTypeName "Exam v2" with a test-type index of 17 gives "Exam v2
				// (17)".
				item0 = $"{TestTypeName} ({TestTypeKey.Index})";
				SetItems(item0, items);
				if (Status == Contract.EPolyExamStatus.eInactive)
				{
					this.ForeColor = Color.Gray;
				}
			}
		}

		/// <summary>
		/// Edits the contract's scheduling requirements. Without a contract key the exam list is
		/// saved first, and the method returns if there is still no key. Rows are loaded with
		/// joined display names, shown in SiteAuths, and on OK each returned requirement is saved
		/// with the contract as owner.
		/// </summary>
		private void EditRequirements()
		{
			if (mContractKey == null)
			{
				DoSave();
			}
			if (mContractKey == null) return;

			string sql = "SELECT sch_requirements.*, authtypes.Descr AS AuthName, licensetypes.Descr AS LicenseName," +
				"empgroups.Name AS GroupName, skilltypes.Descr AS SkillName, criteria.Name AS CriteriaName " +
				"FROM sch_requirements " +
				"LEFT JOIN authtypes ON sch_requirements.FK_Authorizations=authtypes.PK_Index " +
				"LEFT JOIN licensetypes ON sch_requirements.FK_Licenses=licensetypes.PK_Index " +
				"LEFT JOIN skilltypes ON sch_requirements.FK_Skills=skilltypes.PK_Index " +
				"LEFT JOIN empgroups ON sch_requirements.FK_Groups=empgroups.PK_Index " +
				"LEFT JOIN criteria ON sch_requirements.FK_Criteria=criteria.PK_Index " +
				"WHERE FK_Contracts=@FK_Contracts";

			var q = new Query(mConnMgr, sql, "sch_requirements", false);
			mContractKey.AddWhereParms(q, "@FK_Contracts");
			var dt = q.Run();
			q.Close();

			var list = new System.Collections.ArrayList(dt.Rows.Count);
			foreach (System.Data.DataRow row in dt.Rows)
			{
				var lvi = new HQ.Scheduling.LVI_Requirement(row);
				list.Add(lvi);
			}
			// Cancel discards every change made in the dialog, since nothing is saved before this
			// point.
			var dlg = new SiteAuths(mConnMgr, list, this.mContractKey);
			if (dlg.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			foreach (HQ.Scheduling.LVI_Requirement r in dlg.Requirements)
			{
				r.Save(mConnMgr, PrimaryKey.EOwner.eContract, this.mContractKey);
			}
		}

		private void c_Reqs_Clicked(object sender, EventArgs e)
		{
			EditRequirements();
		}

		private void b_NewExam_Click(object sender, EventArgs e)
		{
			// Opens the test-suite definition dialog for this contract. The exam list is not
			// reloaded afterwards.
			var win = new Define_TestSuites(this.mConnMgr, this.mContractKey);
			win.ShowDialog(this);
		}

		private PKListDialog mAddExamDialog;

		/// <summary>
		/// Fills the open add-exam dialog with non-deprecated test types that match the type mask.
		/// These are either owned by this contract or, when inShowAll is true, also unowned
		/// (FK_Contracts NULL). Types already present in lv_Exams are left out, so the same exam
		/// cannot be added twice.
		/// </summary>
		private void PopulateDialog(bool inShowAll)
		{
			string extra = inShowAll ? "(FK_Contracts=@FK_Contracts OR FK_Contracts IS NULL)" : "FK_Contracts=@FK_Contracts";
			string sql = "SELECT PK_Index, Name, Descr, Version FROM testtypes " +
						 "WHERE Deprecated=@Deprecated" +
						 "   AND (Type & @Type <> 0) AND " + extra;
			sql += " ORDER BY Name";
			Query q = new Query(mConnMgr, sql, "testtypes", false);
			q.AddInputParameter("@Deprecated", false);
			q.AddInputParameter("@Type", 182);
			q.AddInputParameter("@FK_Contracts", mContractKey);
			System.Data.DataTable dt = q.Run();
			q.Close();

			mAddExamDialog.ClearRows();
			foreach (System.Data.DataRow row in dt.Rows)
			{
				// The unboxing cast requires PK_Index to come back as a 64-bit integer.
				var idx = (long)row["PK_Index"];
				bool found = false;

				// A linear scan per returned row, so the cost is rows times listed exams.
				foreach (PolyExamLVI lvi in lv_Exams.Items)
				{
					if (lvi.TestTypeKey == idx)
					{
						found = true;
						break;
					}
				}

				if (found == false)
				{
					// A NULL version still prints as "Name (v)".
					string[] SubItems = {$"{row["Name"]} (v{row["Version"]})",
										 row["Descr"] as string};
					mAddExamDialog.AddRow(row, SubItems);
				}
			}
		}

		/// <summary>
		/// The dialog is kept in a field so ShowAllHandler can repopulate it while it is open, and
		/// the field is cleared on both exits. Each selected type becomes an active item with
		/// eSendReviewed. It is added to both lv_Exams and mExams, and nothing is stored until
		/// DoSave runs.
		/// </summary>
		private void b_AddExam_Click(object sender, EventArgs e)
		{
			mAddExamDialog = new PKListDialog("Select Exam",
							 "Select the general exam(s) to add to this contract",
							 true);
			mAddExamDialog.AddColumn("Exam", 150);
			mAddExamDialog.AddColumn("Description", 250);
			mAddExamDialog.SetOtherButton("Show All", ShowAllHandler);
			PopulateDialog(false);

			if (mAddExamDialog.ShowDialog(this) == DialogResult.Cancel)
			{
				mAddExamDialog = null;
				return;
			}
			System.Collections.Generic.List<PKListItem> list = mAddExamDialog.GetSelection();
			if (list == null) return;
			foreach (var row in list)
			{
				if (row != null)
				{
					PolyExamLVI lvi = new PolyExamLVI(Contract.EPolyExamStatus.eActive,
													  Contract.EPolyExamOptions.eSendReviewed,
													  row.Key,
													  row.Text);
					lv_Exams.Items.Add(lvi);
					mExams.Add(lvi);
				}
			}
			mAddExamDialog = null;

		}

		private void ShowAllHandler(object sender, EventArgs e)
		{
			PopulateDialog(true);
		}

		private void b_EditExam_Click(object sender, EventArgs e)
		{
			DoEditExam();
		}

		/// <summary>
		/// Opens PolyOptions for the single selected exam. PolyOptions works from the item's key,
		/// so an unsaved item is inserted first. On OK, status and options are copied back, and the
		/// color is set explicitly because UpdateItems only ever turns items gray.
		/// </summary>
		protected void DoEditExam()
		{
			if (lv_Exams.SelectedItems.Count != 1)
			{
				return;
			}

			var lvi = lv_Exams.SelectedItems[0] as PolyExamLVI;

			if ((mContractKey == null) & (!DoSave()))
			{
				return;
			}

			if (lvi.Key == null)
			{
				SaveOne(lvi);
			}

			var win = new PolyOptions(mConnMgr, lvi.Key);
			if (win.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			lvi.Status = win.Status;
			lvi.Options = win.Options;

			lvi.ForeColor = (lvi.Status == Contract.EPolyExamStatus.eInactive) ? Color.Gray : Color.Black;
			lvi.UpdateItems();
		}
		private void lv_Exams_DoubleClick(object sender, EventArgs e)
		{
			DoEditExam();
		}

		/// <summary>
		/// Both prepay bits are cleared first, so at most one is set afterwards. Index 0 or no
		/// selection (-1) leaves both clear, and index 1 or 2 sets eMustPrepay or eCanPrepay
		/// respectively.
		/// </summary>
		private void cb_Payment_SelectedIndexChanged(object sender, EventArgs e)
		{
			mContractOptions &= ~(Contract.EContractOptions.eCanPrepay | Contract.EContractOptions.eMustPrepay);
			switch (cb_Payment.SelectedIndex)
			{
				case 0:     // Normal - Can't prepay or must prepay
					break;
				case 1:
					mContractOptions |= Contract.EContractOptions.eMustPrepay;
					break;
				case 2:
					mContractOptions |= Contract.EContractOptions.eCanPrepay;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Inverted flag: a checked box clears eDoNotBillCancellations, an unchecked one sets it.
		/// The no-show handler below follows the same pattern.
		/// </summary>
		private void c_BillCancellations_CheckedChanged(object sender, EventArgs e)
		{
			if (c_BillCancellations.Checked == true)
			{
				mContractOptions &= ~Contract.EContractOptions.eDoNotBillCancellations;
			}
			else
			{
				mContractOptions |= Contract.EContractOptions.eDoNotBillCancellations;
			}
		}

		private void c_BillNoShows_CheckedChanged(object sender, EventArgs e)
		{
			if (c_BillNoShows.Checked == true)
			{
				mContractOptions &= ~Contract.EContractOptions.eDoNotBillNoShows;
			}
			else
			{
				mContractOptions |= Contract.EContractOptions.eDoNotBillNoShows;
			}
		}

		/// <summary>
		/// Decides whether a test series or scheduled polygraph is billable; any other owner
		/// returns false. An attached payment always bills. Otherwise a cancellation under
		/// eDoNotBillCancellations, or a no-show under eDoNotBillNoShows, returns false. Everything
		/// else bills, including rows whose contract join is NULL, because options then default to
		/// eNone.
		/// </summary>
		public static bool ShouldBill(ConnMgr inConnMgr, PrimaryKey inKey, PrimaryKey.EOwner inOwner)
		{
			string sql;
			System.Data.DataRow row;
			Tests.ELockStatus locked = Tests.ELockStatus.eOpen;
			Tests.EInstCode instCode = Tests.EInstCode.eNoResponse;

			if (inOwner == PrimaryKey.EOwner.eTestSeries)
			{
				sql = "SELECT ContractOptions, InstCode, FK_Payments, Locked " +
								 "FROM testseries " +
								 "LEFT JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index " +
								 "LEFT JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index " +
								 "LEFT JOIN testanswers ON testresults.FK_TestAnswers=testanswers.PK_Index " +
								 "LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
								 "WHERE testseries.PK_Index=@PK_Index AND ParentTest IS NULL";
				var q = new Query(inConnMgr, sql, "testseries", false);
				q.AddInputParameter("@PK_Index", inKey);
				System.Data.DataTable dt = q.Run();
				q.Close();

				// Exactly one row is required; zero rows or several joined result rows throw.
				if (dt.Rows.Count != 1)
				{
					throw new System.Exception("Could not find test series");
				}
				row = dt.Rows[0];

				if (row.IsNull("Locked") == false)
				{
					// Locked must unbox as a 64-bit integer and InstCode as a 32-bit one, or the
					// casts throw.
					locked = (Tests.ELockStatus)(int)(long)row["Locked"];
				}

				if (row.IsNull("InstCode") == false)
				{
					instCode = (Tests.EInstCode)(int)row["InstCode"];
				}
			}
			else if (inOwner == PrimaryKey.EOwner.eSchPolygraph)
			{
				sql = "SELECT ContractOptions, FK_Payments, sch_polygraph.Status " +
								 "FROM sch_polygraph " +
								 "LEFT JOIN poly_auths ON sch_polygraph.FK_PolyAuths=poly_auths.PK_Index " +
								 "LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
								 "WHERE sch_polygraph.PK_Index=@PK_Index";
				var q = new Query(inConnMgr, sql, "testseries", false);
				q.AddInputParameter("@PK_Index", inKey);
				System.Data.DataTable dt = q.Run();
				q.Close();

				if (dt.Rows.Count != 1)
				{
					throw new System.Exception("Could not find test series");
				}
				row = dt.Rows[0];

				// Scheduled statuses map onto the same variables the test-series branch fills;
				// unlisted statuses keep the open and no-response defaults. Example: status
				// eNoShow, no payment, options containing eDoNotBillNoShows sets instCode to
				// eNoShow, which returns false below.
				Tests.ESchPolyStatus status = (Tests.ESchPolyStatus)(int)row["Status"];
				switch (status)
				{
					case Tests.ESchPolyStatus.eCancelled:
						locked = Tests.ELockStatus.eCancelled;
						break;
					case Tests.ESchPolyStatus.eNoShow:
						instCode = Tests.EInstCode.eNoShow;
						break;
					case Tests.ESchPolyStatus.eVoided:
						locked = Tests.ELockStatus.eVoided;
						break;
				}
			}
			else
			{
				return (false);
			}

			if (row.IsNull("FK_Payments") == false)
			{
				return (true);
			}

			Contract.EContractOptions options = Contract.EContractOptions.eNone;
			if (row.IsNull("ContractOptions") == false)
			{
				options = (Contract.EContractOptions)(int)(long)row["ContractOptions"];
			}

			if (((locked & Tests.ELockStatus.eCancelled) != 0) &&
				((options & Contract.EContractOptions.eDoNotBillCancellations) != 0))
			{
				return (false);
			}
			if ((instCode == Tests.EInstCode.eNoShow) || ((locked & Tests.ELockStatus.eNoShow) != 0))
			{
				if ((options & Contract.EContractOptions.eDoNotBillNoShows) != 0)
				{
					return (false);
				}
			}
			return (true);
		}
		private void b_RemoveExam_Click(object sender, EventArgs e)
		{

		}

		private void b_PAChecklistEditor_Click(object sender, EventArgs e)
		{
			if (lv_Exams.SelectedItems.Count != 1)
			{
				return;
			}

			var exam = lv_Exams.SelectedItems[0] as PolyExamLVI;

			var win = new ChecklistEditor(mConnMgr, HQ.PrimaryKey.EOwner.ePolyAuth,
										  exam.Key);
			win.ShowDialog(this);
		}

		/// <summary>
		/// Builds a monthly statistics report for the selected exam over dates the user picks.
		/// endDate steps back Today.Day days, landing on the last day of the previous month. The
		/// default startDate is one month before that plus one day.
		/// </summary>
		private void b_Report_Click(object sender, EventArgs e)
		{
			if (lv_Exams.SelectedItems.Count != 1)
			{
				return;
			}

			var exam = lv_Exams.SelectedItems[0] as PolyExamLVI;

			DateTime endDateTemp = DateTime.Today;
			DateTime endDate = endDateTemp.AddDays(-1 * DateTime.Today.Day);
			DateTime startDate = endDate.AddMonths(-1).AddDays(1);

			var win = new HQ.GetTwoDates("Select the start and end dates for the report:",
										 "Start Date", startDate,
										 "End Date", endDate, "");
			if (win.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			startDate = win.Date1;
			endDate = win.Date2;

			string sql = "SELECT MONTHNAME(TestDate) AS TestMonth, MONTH(TestDate) AS MonthIndex, InstCode, Locked, COUNT(*) AS TestCount," +
						 "clients.Name AS ClientName, testtypes.Name " +
						 "FROM testseries " +
						 "LEFT JOIN sch_polygraph ON sch_polygraph.FK_TestSeries=testseries.PK_Index " +
						 "LEFT JOIN testresults ON testresults.FK_TestSeries=testseries.PK_Index " +
						 "LEFT JOIN testtypes ON testresults.FK_TestTypes=testtypes.PK_Index " +
						 "LEFT JOIN testanswers ON testresults.FK_TestAnswers=testanswers.PK_Index " +
						 "LEFT JOIN poly_auths ON testseries.FK_PolyAuths=poly_auths.PK_Index " +
						 "LEFT JOIN contracts ON poly_auths.FK_Contracts=contracts.PK_Index " +
						 "LEFT JOIN clients ON contracts.FK_Clients=clients.PK_Index " +
						 "WHERE testseries.FK_PolyAuths=@FK_PolyAuths AND ParentTest IS NULL " +
						 " AND ((sch_polygraph.PK_Index IS NOT NULL AND sch_polygraph.DateTime>=@StartDate AND sch_polygraph.DateTime<=@EndDate)" +
						 "    OR (sch_polygraph.PK_Index IS NULL AND TestDate>=@StartDate AND TestDate<@EndDate)) " +
						 " AND (sch_polygraph.Status <> @Rescheduled) " +
						 "  AND (Locked & @Voided = 0) " +
						 "GROUP BY MonthIndex, InstCode, (Locked & @Voided)<>0, (Locked & @Cancelled)<>0, (Locked=0)";
			Query q = new Query(mConnMgr, sql, "testseries", false);
			q.AddInputParameter("@FK_PolyAuths", exam.Key);
			q.AddInputParameter("@StartDate", startDate);
			// One day is added so the TestDate < @EndDate comparison still includes the whole
			// chosen end day.
			q.AddInputParameter("@EndDate", endDate.AddDays(1));
			q.AddInputParameter("@Voided", 4);
			q.AddInputParameter("@Cancelled", 2);
			q.AddInputParameter("@Rescheduled", 5);

			System.Data.DataTable dt = q.Run();
			q.Close();

			// Three columns are added for the report. InstCodeText is taken from the lock bits
			// when InstCode is NULL, checked in the order voided, cancelled, open (0), then other.
			dt.Columns.Add("InstCodeText");
			dt.Columns.Add("StartDate", typeof(DateTime));
			dt.Columns.Add("EndDate", typeof(DateTime));

			foreach (System.Data.DataRow row in dt.Rows)
			{
				if (row.IsNull("InstCode"))
				{
					Tests.ELockStatus locked = (Tests.ELockStatus)(int)(long)row["Locked"];
					if ((locked & Tests.ELockStatus.eVoided) != 0)
					{
						row["InstCodeText"] = "• Voided";
					}
					else if ((locked & Tests.ELockStatus.eCancelled) != 0)
					{
						row["InstCodeText"] = "• Cancelled";
					}
					else if (locked == 0)
					{
						row["InstCodeText"] = "• Open";
					}
					else
					{
						row["InstCodeText"] = "• Other/Unknown";
					}
				}
				else
				{
					Tests.EInstCode instCode = (Tests.EInstCode)(int)row["InstCode"];
					row["InstCodeText"] = Tests.InstCodeForTestType(mConnMgr, exam.TestTypeKey, instCode, null);
				}

				row["StartDate"] = startDate;
				row["EndDate"] = endDate;

				// Turns the month into a sortable label; for example, MonthIndex 3 with "March"
				// becomes "03-Mar".
				row["TestMonth"] = $"{row["MonthIndex"]:D2}-{(row["TestMonth"] as string).Substring(0, 3)}";
			}

			var proxy = new HQ.Reports.ReportProxy("Contracts.PolyStats", dt, mConnMgr, true, null, null);

			proxy.UseHeader = true;
			proxy.DisplayReport("Polygraph Examination Statistics Report");
		}

		private void lv_Sites_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		private void lv_Sites_DoubleClick(object sender, EventArgs e)
		{
			DoEditSite();
		}

		/// <summary>
		/// A site needs a contract key, so the host saves the contract first when there is none.
		/// The site window opens non-modally as an MDI child of the host's parent. The list changes
		/// only when Update is later called.
		/// </summary>
		private void b_AddSite_Click(object sender, EventArgs e)
		{
			if ((mContractKey == null) && (mWindow.DoSave() == false))
			{
				return;
			}

			var win = new EditOfficeSite(this.mConnMgr, null, this.mContractKey);
			win.MdiParent = mWindow.MdiParent;
			win.Show();
		}

		private void b_EditSite_Click(object sender, EventArgs e)
		{
			DoEditSite();
		}

		/// <summary>
		/// Reuses an already open site window for the selected key; otherwise it opens a new one.
		/// </summary>
		private void DoEditSite()
		{
			if (lv_Sites.SelectedItems.Count == 0)
			{
				return;
			}

			var lvi = lv_Sites.SelectedItems[0] as PKListItem;
			var win = EditOfficeSite.GetWindow(lvi.Key);
			if (win == null)
			{
				win = new EditOfficeSite(mConnMgr, lvi.Key, mContractKey);
				win.MdiParent = mWindow.MdiParent;
				win.Show();
			}
			else
			{
				win.BringToFront();
			}
		}

		/// <summary>
		/// Called through the host's ClientUpdate event. A listed site with the same key gets its
		/// name refreshed, and its color is set for active or inactive; other statuses leave the
		/// color unchanged. An unknown key is appended as a new item, gray when inactive.
		/// </summary>
		public void Update(EditSite inSiteWindow)
		{
			foreach (PKListItem lvi in lv_Sites.Items)
			{
				if (lvi.Key == inSiteWindow.SiteKey)
				{
					lvi.SubItems[0].Text = inSiteWindow.SiteName;
					switch (inSiteWindow.SiteStatus)
					{
						case HQ.Site.EStatus.eInactive:
							lvi.ForeColor = Color.Gray;
							break;
						case HQ.Site.EStatus.eActive:
							lvi.ForeColor = Color.Black;
							break;
					}
					return;
				}
			}

			string[] items = { inSiteWindow.SiteName };
			var newlvi = new PKListItem(inSiteWindow.SiteKey, items);
			if (inSiteWindow.SiteStatus == HQ.Site.EStatus.eInactive)
			{
				newlvi.ForeColor = Color.Gray;
			}

			lv_Sites.Items.Add(newlvi);
		}

		/// <summary>
		/// Same pattern as the other flag handlers: the checkbox mirrors one bit of the host's
		/// mContractOptions.
		/// </summary>
		private void c_HideSSNs_CheckedChanged(object sender, EventArgs e)
		{
			if (c_HideSSNs.Checked == false)
			{
				mContractOptions &= ~Contract.EContractOptions.eHideSSNs;
			}
			else
			{
				mContractOptions |= Contract.EContractOptions.eHideSSNs;
			}
		}

		private void c_RestrictSelfScheduling_CheckedChanged(object sender, EventArgs e)
		{
			if (c_RestrictSelfScheduling.Checked == false)
			{
				mContractOptions &= ~Contract.EContractOptions.eRestrictSelfScheduling;
			}
			else
			{
				mContractOptions |= Contract.EContractOptions.eRestrictSelfScheduling;
			}
			// The reschedule-days box is editable only while the restriction is checked, matching
			// the constructor's initial state.
			t_RestrictedRescheduleDays.Enabled = c_RestrictSelfScheduling.Checked;

		}

		private void cb_ReportLang_SelectedIndexChanged(object sender, EventArgs e)
		{
			LangItem mi = cb_ReportLang.SelectedItem as LangItem;
			// Writes straight through to the host's report language, which the host saves.
			mReportLang = mi.Lang;
		}

		private void c_RestrictNotifications_CheckedChanged(object sender, EventArgs e)
		{
			if (c_RestrictNotifications.Checked == false)
			{
				mContractOptions &= ~Contract.EContractOptions.eRestrictNotifications;
			}
			else
			{
				mContractOptions |= Contract.EContractOptions.eRestrictNotifications;
			}
		}

		private void c_RestrictSMSNotifications_CheckedChanged(object sender, EventArgs e)
		{
			if (c_RestrictSMSNotifications.Checked == false)
			{
				mContractOptions &= ~Contract.EContractOptions.eRestrictSMSNotifications;
			}
			else
			{
				mContractOptions |= Contract.EContractOptions.eRestrictSMSNotifications;
			}
		}

		/// <summary>
		/// Checking the box enables the level field. If the field is empty, it is filled with "1"
		/// for a new contract or with the stored RestrictExaminerLevel, which must unbox as an int.
		/// </summary>
		private void c_RestrictPriorExaminer_CheckedChanged(object sender, EventArgs e)
		{
			if (c_RestrictPriorExaminer.Checked == false)
			{
				mContractOptions &= ~Contract.EContractOptions.eRestrictPriorExaminer;
				t_RestrictPriorExaminer.Enabled = false;
			}
			else
			{
				mContractOptions |= Contract.EContractOptions.eRestrictPriorExaminer;
				t_RestrictPriorExaminer.Enabled = true;

				if (t_RestrictPriorExaminer.Text.Length == 0)
				{
					if (mContractKey == null)
					{
						t_RestrictPriorExaminer.Text = "1";
					}
					else
					{
						string sql = "SELECT RestrictExaminerLevel FROM contracts WHERE " + PrimaryKey.WhereClause;

						Query q = new Query(mConnMgr, sql, "contracts", false);
						mContractKey.AddWhereParms(q);
						System.Data.DataTable dt = q.Run();
						q.Close();
						if (dt.Rows.Count != 0)
						{
							t_RestrictPriorExaminer.Text = ((int)dt.Rows[0]["RestrictExaminerLevel"]).ToString();
						}
					}
				}
			}
		}

		private void b_SelectReleaseForm_Click(object sender, EventArgs e)
		{
			var win = new HQ.Documents(mConnMgr);
			win.AllowSelect = true;
			if (win.ShowDialog(this) == DialogResult.Cancel)
			{
				return;    // User cancel
			}
			mReleaseForm = win.SelectedDocumentKey;
			l_ReleaseForm.Text = win.SelectedDocument.Text;
		}

		/// <summary>
		/// Checking the box enables the daily limit. An empty field is filled with the stored
		/// LimitDailyExams, or with 10 when there is no contract key or the stored value is NULL.
		/// </summary>
		private void c_LimitDailyExams_CheckedChanged(object sender, EventArgs e)
		{
			if (c_LimitDailyExams.Checked == false)
			{
				mContractOptions &= ~Contract.EContractOptions.eLimitDailyExams;
				t_LimitDailyExams.Enabled = false;
			}
			else
			{
				mContractOptions |= Contract.EContractOptions.eLimitDailyExams;
				t_LimitDailyExams.Enabled = true;

				if (t_LimitDailyExams.Text.Length == 0)
				{
					if (mContractKey == null)
					{
						t_LimitDailyExams.Text = "10";
					}
					else
					{
						string sql = "SELECT LimitDailyExams FROM contracts WHERE " + PrimaryKey.WhereClause;

						Query q = new Query(mConnMgr, sql, "contracts", false);
						mContractKey.AddWhereParms(q);
						System.Data.DataTable dt = q.Run();
						q.Close();
						if ((dt.Rows.Count != 0) && (dt.Rows[0].IsNull("LimitDailyExams") == false))
						{
							t_LimitDailyExams.Text = ((int)dt.Rows[0]["LimitDailyExams"]).ToString();
						}
						else
						{
							t_LimitDailyExams.Text = "10";
						}
					}
				}
			}

		}

		private void c_AllowPPT_CheckedChanged(object sender, EventArgs e)
		{
			if (c_AllowPPT.Checked == false)
			{
				mContractOptions &= ~Contract.EContractOptions.eCanUsePPT;
			}
			else
			{
				mContractOptions |= Contract.EContractOptions.eCanUsePPT;
			}
		}

		/// <summary>
		/// Checked clears eNoTSExpiration; the expiration period box is enabled only while checked.
		/// </summary>
		private void c_TSExpiration_CheckedChanged(object sender, EventArgs e)
		{
			if (c_TSExpiration.Checked)
			{
				mContractOptions &= ~Contract.EContractOptions.eNoTSExpiration;
			}
			else
			{
				mContractOptions |= Contract.EContractOptions.eNoTSExpiration;
				t_TSExpiration.Enabled = c_TSExpiration.Checked;
			}

			t_TSExpiration.Enabled = c_TSExpiration.Checked;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolygraphContract));
			lv_Exams = new ListView();
			ch_Name = new ColumnHeader();
			ch_EAC = new ColumnHeader();
			ch_Status = new ColumnHeader();
			ch_Options = new ColumnHeader();
			b_AddExam = new Button();
			b_NewExam = new Button();
			b_EditExam = new Button();
			label1 = new Label();
			cb_Payment = new ComboBox();
			c_BillCancellations = new CheckBox();
			c_BillNoShows = new CheckBox();
			b_Reqs = new Button();
			b_RemoveExam = new Button();
			b_Report = new Button();
			b_PAChecklistEditor = new Button();
			p_Content = new Panel();
			t_TSExpiration = new TextBox();
			c_TSExpiration = new CheckBox();
			t_RestrictedRescheduleDays = new TextBox();
			c_AllowPPT = new CheckBox();
			t_LimitDailyExams = new TextBox();
			c_LimitDailyExams = new CheckBox();
			t_RestrictPriorExaminer = new TextBox();
			c_RestrictSMSNotifications = new CheckBox();
			l_ReleaseForm = new Label();
			b_SelectReleaseForm = new Button();
			c_RestrictPriorExaminer = new CheckBox();
			c_RestrictNotifications = new CheckBox();
			cb_ReportLang = new ComboBox();
			label2 = new Label();
			l_LicenseType = new Label();
			cb_LicenseType = new ComboBox();
			c_HideSSNs = new CheckBox();
			c_RestrictSelfScheduling = new CheckBox();
			b_AddSite = new Button();
			b_EditSite = new Button();
			lv_Sites = new ListView();
			columnHeader1 = new ColumnHeader();
			p_Content.SuspendLayout();
			SuspendLayout();
			// 
			// lv_Exams
			// 
			resources.ApplyResources(lv_Exams, "lv_Exams");
			lv_Exams.Columns.AddRange(new ColumnHeader[] { ch_Name, ch_EAC, ch_Status, ch_Options });
			lv_Exams.FullRowSelect = true;
			lv_Exams.MultiSelect = false;
			lv_Exams.Name = "lv_Exams";
			lv_Exams.UseCompatibleStateImageBehavior = false;
			lv_Exams.View = View.Details;
			lv_Exams.DoubleClick += new EventHandler(lv_Exams_DoubleClick);
			// 
			// ch_Name
			// 
			resources.ApplyResources(ch_Name, "ch_Name");
			// 
			// ch_EAC
			// 
			resources.ApplyResources(ch_EAC, "ch_EAC");
			// 
			// ch_Status
			// 
			resources.ApplyResources(ch_Status, "ch_Status");
			// 
			// ch_Options
			// 
			resources.ApplyResources(ch_Options, "ch_Options");
			// 
			// b_AddExam
			// 
			resources.ApplyResources(b_AddExam, "b_AddExam");
			b_AddExam.Name = "b_AddExam";
			b_AddExam.Click += new EventHandler(b_AddExam_Click);
			// 
			// b_NewExam
			// 
			resources.ApplyResources(b_NewExam, "b_NewExam");
			b_NewExam.Name = "b_NewExam";
			b_NewExam.Click += new EventHandler(b_NewExam_Click);
			// 
			// b_EditExam
			// 
			resources.ApplyResources(b_EditExam, "b_EditExam");
			b_EditExam.Name = "b_EditExam";
			b_EditExam.Click += new EventHandler(b_EditExam_Click);
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// cb_Payment
			// 
			resources.ApplyResources(cb_Payment, "cb_Payment");
			cb_Payment.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_Payment.FormattingEnabled = true;
			cb_Payment.Items.AddRange(new object[] { resources.GetString("cb_Payment.Items"), resources.GetString("cb_Payment.Items1"), resources.GetString("cb_Payment.Items2") });
			cb_Payment.Name = "cb_Payment";
			cb_Payment.SelectedIndexChanged += new EventHandler(cb_Payment_SelectedIndexChanged);
			// 
			// c_BillCancellations
			// 
			resources.ApplyResources(c_BillCancellations, "c_BillCancellations");
			c_BillCancellations.Name = "c_BillCancellations";
			c_BillCancellations.UseVisualStyleBackColor = true;
			c_BillCancellations.CheckedChanged += new EventHandler(c_BillCancellations_CheckedChanged);
			// 
			// c_BillNoShows
			// 
			resources.ApplyResources(c_BillNoShows, "c_BillNoShows");
			c_BillNoShows.Name = "c_BillNoShows";
			c_BillNoShows.UseVisualStyleBackColor = true;
			c_BillNoShows.CheckedChanged += new EventHandler(c_BillNoShows_CheckedChanged);
			// 
			// b_Reqs
			// 
			resources.ApplyResources(b_Reqs, "b_Reqs");
			b_Reqs.Name = "b_Reqs";
			b_Reqs.Click += new EventHandler(c_Reqs_Clicked);
			// 
			// b_RemoveExam
			// 
			resources.ApplyResources(b_RemoveExam, "b_RemoveExam");
			b_RemoveExam.Name = "b_RemoveExam";
			b_RemoveExam.Click += new EventHandler(b_RemoveExam_Click);
			// 
			// b_Report
			// 
			resources.ApplyResources(b_Report, "b_Report");
			b_Report.Name = "b_Report";
			b_Report.Click += new EventHandler(b_Report_Click);
			// 
			// b_PAChecklistEditor
			// 
			resources.ApplyResources(b_PAChecklistEditor, "b_PAChecklistEditor");
			b_PAChecklistEditor.Name = "b_PAChecklistEditor";
			b_PAChecklistEditor.Click += new EventHandler(b_PAChecklistEditor_Click);
			// 
			// p_Content
			// 
			resources.ApplyResources(p_Content, "p_Content");
			p_Content.Controls.Add(t_TSExpiration);
			p_Content.Controls.Add(c_TSExpiration);
			p_Content.Controls.Add(t_RestrictedRescheduleDays);
			p_Content.Controls.Add(c_AllowPPT);
			p_Content.Controls.Add(t_LimitDailyExams);
			p_Content.Controls.Add(c_LimitDailyExams);
			p_Content.Controls.Add(t_RestrictPriorExaminer);
			p_Content.Controls.Add(c_RestrictSMSNotifications);
			p_Content.Controls.Add(l_ReleaseForm);
			p_Content.Controls.Add(b_SelectReleaseForm);
			p_Content.Controls.Add(c_RestrictPriorExaminer);
			p_Content.Controls.Add(c_RestrictNotifications);
			p_Content.Controls.Add(cb_ReportLang);
			p_Content.Controls.Add(label2);
			p_Content.Controls.Add(l_LicenseType);
			p_Content.Controls.Add(cb_LicenseType);
			p_Content.Controls.Add(c_HideSSNs);
			p_Content.Controls.Add(c_RestrictSelfScheduling);
			p_Content.Controls.Add(b_AddSite);
			p_Content.Controls.Add(b_EditSite);
			p_Content.Controls.Add(lv_Sites);
			p_Content.Controls.Add(lv_Exams);
			p_Content.Controls.Add(b_Report);
			p_Content.Controls.Add(b_PAChecklistEditor);
			p_Content.Controls.Add(b_AddExam);
			p_Content.Controls.Add(b_RemoveExam);
			p_Content.Controls.Add(b_NewExam);
			p_Content.Controls.Add(c_BillNoShows);
			p_Content.Controls.Add(b_EditExam);
			p_Content.Controls.Add(c_BillCancellations);
			p_Content.Controls.Add(label1);
			p_Content.Controls.Add(cb_Payment);
			p_Content.Controls.Add(b_Reqs);
			p_Content.Name = "p_Content";
			// 
			// t_TSExpiration
			// 
			resources.ApplyResources(t_TSExpiration, "t_TSExpiration");
			t_TSExpiration.Name = "t_TSExpiration";
			// 
			// c_TSExpiration
			// 
			resources.ApplyResources(c_TSExpiration, "c_TSExpiration");
			c_TSExpiration.Name = "c_TSExpiration";
			c_TSExpiration.UseVisualStyleBackColor = true;
			c_TSExpiration.CheckedChanged += new EventHandler(c_TSExpiration_CheckedChanged);
			// 
			// t_RestrictedRescheduleDays
			// 
			resources.ApplyResources(t_RestrictedRescheduleDays, "t_RestrictedRescheduleDays");
			t_RestrictedRescheduleDays.Name = "t_RestrictedRescheduleDays";
			// 
			// c_AllowPPT
			// 
			resources.ApplyResources(c_AllowPPT, "c_AllowPPT");
			c_AllowPPT.Name = "c_AllowPPT";
			c_AllowPPT.UseVisualStyleBackColor = true;
			c_AllowPPT.CheckedChanged += new EventHandler(c_AllowPPT_CheckedChanged);
			// 
			// t_LimitDailyExams
			// 
			resources.ApplyResources(t_LimitDailyExams, "t_LimitDailyExams");
			t_LimitDailyExams.Name = "t_LimitDailyExams";
			// 
			// c_LimitDailyExams
			// 
			resources.ApplyResources(c_LimitDailyExams, "c_LimitDailyExams");
			c_LimitDailyExams.Name = "c_LimitDailyExams";
			c_LimitDailyExams.UseVisualStyleBackColor = true;
			c_LimitDailyExams.CheckedChanged += new EventHandler(c_LimitDailyExams_CheckedChanged);
			// 
			// t_RestrictPriorExaminer
			// 
			resources.ApplyResources(t_RestrictPriorExaminer, "t_RestrictPriorExaminer");
			t_RestrictPriorExaminer.Name = "t_RestrictPriorExaminer";
			// 
			// c_RestrictSMSNotifications
			// 
			resources.ApplyResources(c_RestrictSMSNotifications, "c_RestrictSMSNotifications");
			c_RestrictSMSNotifications.Name = "c_RestrictSMSNotifications";
			c_RestrictSMSNotifications.UseVisualStyleBackColor = true;
			c_RestrictSMSNotifications.CheckedChanged += new EventHandler(c_RestrictSMSNotifications_CheckedChanged);
			// 
			// l_ReleaseForm
			// 
			resources.ApplyResources(l_ReleaseForm, "l_ReleaseForm");
			l_ReleaseForm.Name = "l_ReleaseForm";
			// 
			// b_SelectReleaseForm
			// 
			resources.ApplyResources(b_SelectReleaseForm, "b_SelectReleaseForm");
			b_SelectReleaseForm.Name = "b_SelectReleaseForm";
			b_SelectReleaseForm.Click += new EventHandler(b_SelectReleaseForm_Click);
			// 
			// c_RestrictPriorExaminer
			// 
			resources.ApplyResources(c_RestrictPriorExaminer, "c_RestrictPriorExaminer");
			c_RestrictPriorExaminer.Name = "c_RestrictPriorExaminer";
			c_RestrictPriorExaminer.UseVisualStyleBackColor = true;
			c_RestrictPriorExaminer.CheckedChanged += new EventHandler(c_RestrictPriorExaminer_CheckedChanged);
			// 
			// c_RestrictNotifications
			// 
			resources.ApplyResources(c_RestrictNotifications, "c_RestrictNotifications");
			c_RestrictNotifications.Name = "c_RestrictNotifications";
			c_RestrictNotifications.UseVisualStyleBackColor = true;
			c_RestrictNotifications.CheckedChanged += new EventHandler(c_RestrictNotifications_CheckedChanged);
			// 
			// cb_ReportLang
			// 
			resources.ApplyResources(cb_ReportLang, "cb_ReportLang");
			cb_ReportLang.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_ReportLang.FormattingEnabled = true;
			cb_ReportLang.Items.AddRange(new object[] { resources.GetString("cb_ReportLang.Items"), resources.GetString("cb_ReportLang.Items1") });
			cb_ReportLang.Name = "cb_ReportLang";
			cb_ReportLang.SelectedIndexChanged += new EventHandler(cb_ReportLang_SelectedIndexChanged);
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// l_LicenseType
			// 
			resources.ApplyResources(l_LicenseType, "l_LicenseType");
			l_LicenseType.Name = "l_LicenseType";
			// 
			// cb_LicenseType
			// 
			resources.ApplyResources(cb_LicenseType, "cb_LicenseType");
			cb_LicenseType.DropDownStyle = ComboBoxStyle.DropDownList;
			cb_LicenseType.FormattingEnabled = true;
			cb_LicenseType.Name = "cb_LicenseType";
			// 
			// c_HideSSNs
			// 
			resources.ApplyResources(c_HideSSNs, "c_HideSSNs");
			c_HideSSNs.Name = "c_HideSSNs";
			c_HideSSNs.UseVisualStyleBackColor = true;
			c_HideSSNs.CheckedChanged += new EventHandler(c_HideSSNs_CheckedChanged);
			// 
			// c_RestrictSelfScheduling
			// 
			resources.ApplyResources(c_RestrictSelfScheduling, "c_RestrictSelfScheduling");
			c_RestrictSelfScheduling.Name = "c_RestrictSelfScheduling";
			c_RestrictSelfScheduling.UseVisualStyleBackColor = true;
			c_RestrictSelfScheduling.CheckedChanged += new EventHandler(c_RestrictSelfScheduling_CheckedChanged);
			// 
			// b_AddSite
			// 
			resources.ApplyResources(b_AddSite, "b_AddSite");
			b_AddSite.Name = "b_AddSite";
			b_AddSite.Click += new EventHandler(b_AddSite_Click);
			// 
			// b_EditSite
			// 
			resources.ApplyResources(b_EditSite, "b_EditSite");
			b_EditSite.Name = "b_EditSite";
			b_EditSite.Click += new EventHandler(b_EditSite_Click);
			// 
			// lv_Sites
			// 
			resources.ApplyResources(lv_Sites, "lv_Sites");
			lv_Sites.Columns.AddRange(new ColumnHeader[] { columnHeader1 });
			lv_Sites.FullRowSelect = true;
			lv_Sites.Name = "lv_Sites";
			lv_Sites.UseCompatibleStateImageBehavior = false;
			lv_Sites.View = View.Details;
			lv_Sites.SelectedIndexChanged += new EventHandler(lv_Sites_SelectedIndexChanged);
			lv_Sites.DoubleClick += new EventHandler(lv_Sites_DoubleClick);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(columnHeader1, "columnHeader1");
			// 
			// PolygraphContract
			// 
			Controls.Add(p_Content);
			Name = "PolygraphContract";
			resources.ApplyResources(this, "$this");
			p_Content.ResumeLayout(false);
			p_Content.PerformLayout();
			ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// The host window that supplies all shared state. It is set by both public constructors
		/// and stays null in the designer-only one, where the forwarding properties would throw.
		/// </summary>
		private GeneralContract mWindow;
		private PrimaryKey mReleaseForm = null;
		/// <summary>
		/// Working list of exam items that DoSave walks. It is null until a public constructor or
		/// LoadExams creates it.
		/// </summary>
		private System.Collections.Generic.List<PolyExamLVI> mExams;
		private ColumnHeader ch_Name;
		private ColumnHeader ch_Status;
		private ListView lv_Exams;
		private Button b_AddExam;
		private Button b_NewExam;
		private ColumnHeader ch_Options;
		private Label label1;
		private ComboBox cb_Payment;
		private CheckBox c_BillCancellations;
		private CheckBox c_BillNoShows;
		private Button b_RemoveExam;
		private ColumnHeader ch_EAC;
		private Button b_Report;
		private Button b_PAChecklistEditor;
		protected Panel p_Content;
		private ListView lv_Sites;
		private ColumnHeader columnHeader1;
		private Button b_AddSite;
		private Button b_EditSite;
		private CheckBox c_HideSSNs;
		private CheckBox c_RestrictSelfScheduling;
		private Label l_LicenseType;
		private ComboBox cb_LicenseType;
		private Button b_EditExam;
		private ComboBox cb_ReportLang;
		private Label label2;
		private CheckBox c_RestrictNotifications;
		private CheckBox c_RestrictPriorExaminer;
		private Label l_ReleaseForm;
		private Button b_SelectReleaseForm;
		private CheckBox c_RestrictSMSNotifications;
		private TextBox t_RestrictPriorExaminer;
		private TextBox t_LimitDailyExams;
		private CheckBox c_LimitDailyExams;
		private CheckBox c_AllowPPT;
		private TextBox t_RestrictedRescheduleDays;
		private TextBox t_TSExpiration;
		private CheckBox c_TSExpiration;
		private Button b_Reqs;
	}
}
